using UnityEngine;

/// <summary>
/// Pause button: switches pauze on and off and freezes or resumes game time.
/// </summary>
public class playPause_script : MonoBehaviour
{
    public static bool pauze = false;

    public void pauzeButton()
    {
        pauze = !pauze;
        Time.timeScale = pauze ? 0 : 1;
    }
}
