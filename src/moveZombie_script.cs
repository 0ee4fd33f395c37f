using UnityEngine;

/// <summary>
/// Walks the zombie sideways at snelheid world units per second; a negative snelheid walks left.
/// </summary>
public class moveZombie_script : MonoBehaviour
{
    public float snelheid = -0.5f;

    void Update()
    {
        transform.position = new Vector3(transform.position.x + snelheid * Time.deltaTime, transform.position.y);
    }
}
