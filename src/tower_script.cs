/*
 * Drives an automatic turret: while a zombie body or head collider stays in this object's trigger,
 * it turns the figure and arm toward it, raycasts from the fire point and deals damage on a
 * cooldown set by fireRate. Update clears a flag so only one target is handled per frame, and the
 * gun sound loops while a target is in range and stops looping when any collider leaves.
 */
using UnityEngine;
using UnityEngine.UI;

public class tower_script : MonoBehaviour
{
    //update
    public LayerMask watTeRaken;
    public int damage;
    private Vector3 verschil;
    private bool colliding;
    private float timeToFire;
    //Gun
    public GameObject persoon;
    public GameObject arm;
    public GameObject bulletTrail;
    public GameObject firePoint;
    public float fireRate = 5f;


    /// <summary>
    /// Cleared every frame so OnTriggerStay2D acts on only one zombie collider per physics step,
    /// even with several zombies in range.
    /// </summary>
    private void Update()
    {
        colliding = false;
    }

    void OnTriggerStay2D(Collider2D col)
    {
        if (colliding)
        {
            return;
        }
        //check if collide with zombie or zombie's head
        if (col.tag == "Zombie" || col.tag == "hoofd")
        {
            colliding = true;
            //body and arm tracking
            GetComponent<AudioSource>().loop = true;
            // Turns the figure 180 degrees around y when the target is left of the tower, so it
            // faces the target.
            if (col.transform.position.x < transform.position.x)
            {
                persoon.transform.rotation = Quaternion.Euler(0, 180, 0);
            }
            else
            {
                persoon.transform.rotation = Quaternion.Euler(0, 0, 0);
            }

            //rotating the arm
            verschil = col.transform.position - firePoint.transform.position;
            verschil.Normalize();
            float rotatieZ = Mathf.Atan2(verschil.y, verschil.x) * Mathf.Rad2Deg;
            // This reads the quaternion y component, which is 0 for the unturned figure and 1
            // after the 180 degree turn; the turned case mirrors the arm by rotating 180 on x and
            // negating the angle. Example: a target up and to the right gives rotatieZ 45.
            if (persoon.transform.rotation.y == 0)
            {
                arm.transform.rotation = Quaternion.Euler(0, arm.transform.rotation.y, rotatieZ);
            }
            else
            {
                arm.transform.rotation = Quaternion.Euler(180f, arm.transform.rotation.y, -rotatieZ);
            }

            //raycast
            Vector2 positieZombie = new Vector2(col.transform.position.x, col.transform.position.y);
            Vector2 positieSchot = new Vector2(firePoint.transform.position.x, firePoint.transform.position.y);
            // The ray is 100 long and limited to the watTeRaken layers, so anything closer on
            // those layers takes the hit instead of the target.
            RaycastHit2D hit = Physics2D.Raycast(positieSchot, positieZombie - positieSchot, 100, watTeRaken);
            //if raycast hits something
            if (hit.collider != null)
            {
                if (!(GetComponent<AudioSource>().isPlaying))
                {
                    gameObject.GetComponent<AudioSource>().Play();
                }
                //damage zombie headshot
                if (hit.collider.gameObject.tag == "hoofd")
                {
                    if (Time.time > timeToFire)
                    {
                        // With fireRate 5 the next shot is allowed 0.2 seconds later.
                        timeToFire = Time.time + 1 / fireRate;
                        // Head hits find zombie_script through the collider's parents; body hits
                        // look on the hit collider itself.
                        hit.collider.GetComponentInParent<zombie_script>().DamageZombie(damage);
                        Instantiate(bulletTrail, firePoint.transform.position, firePoint.transform.rotation);
                    }
                }
                else
                {
                    if (Time.time > timeToFire)
                    {
                        timeToFire = Time.time + 1 / fireRate;
                        hit.collider.GetComponent<zombie_script>().DamageZombie(damage);
                        Instantiate(bulletTrail, firePoint.transform.position, firePoint.transform.rotation);
                    }
                }
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        // With looping off, the current clip finishes and then stops instead of repeating.
        GetComponent<AudioSource>().loop = false;
    }
}
