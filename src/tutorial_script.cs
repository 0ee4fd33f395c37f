/*
 * Shows tutorial panels one at a time, advancing on each nextButton press, and stores "showtut" as
 * 1 in PlayerPrefs so later runs don't open the first panel.
 */
using UnityEngine;

public class tutorial_script : MonoBehaviour
{
    public GameObject[] tutorialLijst;
    int tutCount = 0;
    bool next = false;
    int showTUT;
    // Start is called before the first frame update
    void Start()
    {
        showTUT = PlayerPrefs.GetInt("showtut");
        if(showTUT != 1)
        {
            tutorialLijst[0].SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        nextTUT();
    }
    void nextTUT()
    {
        
        // Advancing from index 3 activates index 4, so the list needs at least five panels; a
        // press on that last one hides it.
        if (next == true && tutCount <= 3)
        {
            next = false;
            tutorialLijst[tutCount].SetActive(false);
            tutCount++;
            tutorialLijst[tutCount].SetActive(true);
        }
        else if (next == true)
        {
            tutorialLijst[tutCount].SetActive(false);
            PlayerPrefs.SetInt("showtut", 1);
        }
    }
    public void nextButton()
    {
        next = true;
    }
}
