using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Makes a zombie stop on touching a tower, play the break animation and destroy the tower after
/// destroyTijd seconds.
/// </summary>
public class sloopToren_script : MonoBehaviour
{
    GameObject toren;
    public float destroyTijd = 5;
    Animator A;
    bool beweeg;
    float stap = 0.001f;

    void Start()
    {
        A = GetComponent<Animator>();
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        //destroy tower timer
        if (coll.gameObject.tag == "tower")
        {
            // Coroutine starts before toren is set, but the assignment still happens before the
            // wait ends.
            StartCoroutine(vernietigToren());
            toren = coll.gameObject;
        }
    }
    //destroy tower timer stuff
    IEnumerator vernietigToren()
    {
        // Movement is disabled for the whole wait so the zombie stays at the tower.
        GetComponent<moveZombie_script>().enabled = false;
        beweeg = true;
        A.SetBool("sloop", true);
        yield return new WaitForSeconds(destroyTijd);
        Destroy(toren);
        A.SetBool("sloop", false);
        beweeg = false;
        GetComponent<moveZombie_script>().enabled = true;
    }

    void Update()
    {
        //move up and then down again to create the effect of damaging the tower
        if (beweeg == true)
        {
            // Up one frame, down the next.
            transform.position = new Vector3(transform.position.x, transform.position.y + stap);
            stap = -stap;
        }
    }
}
