/*
 * Handles the player's touch gun: each shot raycasts from the fire point toward the touched world
 * position, damages a zombie, doubling it on head hits, spends ammo and updates the ammo text. A
 * fireRate of 0 makes it a tap-to-fire pistol, while any higher value fires continuously on a
 * cooldown while held. Running out of ammo starts a timer that Update counts down before Reload
 * refills the magazine, and nothing runs while paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class weapon_script : MonoBehaviour
{

    public LayerMask watTeRaken;
    public Transform firepoint;
    public GameObject bulletTrail;
    public Text bulletText;
    public float bulletSpawnRate;
    public float fireRate;

    public int ammo;
    public int maxAmmo;
    public int reloadTijd;

    public int damage = 10;

    /// <summary>
    /// Starting below zero with reload true means no refill is pending at start.
    /// </summary>
    float timer = -1;
    /// <summary>
    /// True when no reload is running; false while waiting for the timer to reach zero.
    /// </summary>
    bool reload = true;

    float timeToFire = 0f;
    float timeToSpawnBE;
    private AudioSource audioGun;

    void Start()
    {
        audioGun = GetComponent<AudioSource>();
        ammo = maxAmmo;
        bulletText.text = ammo.ToString();
    }

    // Update is called once per frame
    void Update()
    {
        if (playPause_script.pauze == false)
        {
            // The timer only decreases while unpaused, so pausing also pauses reloading.
            timer -= Time.deltaTime;
            Reload();

            if (ammo <= 0)
            {
                bulletText.text = ammo.ToString();
                // The reload flag keeps the timer from restarting every frame while ammo stays at
                // zero.
                if (reload == true)
                {
                    reload = false;
                    timer = reloadTijd;
                }
            }

            //touch input for shooting
            if (Input.touchCount == 1)
            {
                //for pistol
                if (fireRate == 0)
                {
                    // The pistol fires once per tap, when the finger lifts, and ignores touches in
                    // the bottom 12% of the screen.
                    if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        if ((Input.GetTouch(0).position.y) > (Screen.height * 0.12))
                        {
                            if (ammo > 0)
                            {
                                audioGun.PlayOneShot(audioGun.clip);
                            }
                            schiet();
                        }
                    }
                }
                //for other weapons
                else if (fireRate > 0)
                {
                    // Beginning or moving touches count above 10% of screen height, a stationary
                    // one only above 12%; any other phase or a lower touch stops the sound.
                    if ((Input.GetTouch(0).phase == TouchPhase.Began && (Input.GetTouch(0).position.y) > (Screen.height * 0.1)) ||
                        ((Input.GetTouch(0).phase == TouchPhase.Moved && (Input.GetTouch(0).position.y) > (Screen.height * 0.1)) ||
                        ((Input.GetTouch(0).phase == TouchPhase.Stationary && (Input.GetTouch(0).position.y) > (Screen.height * 0.12)))))
                    {
                        if (Time.time > timeToFire)
                        {
                            // With fireRate 10, shots are at least 0.1 seconds apart.
                            timeToFire = Time.time + 1 / fireRate;
                            schiet();
                        }
                    }
                    else
                    {
                        audioGun.Stop();
                    }
                }
            }
            //end of touch input
        }
    }

    //shooting the gun
    private void schiet()
    {
        if (ammo > 0)
        {
            if (!(audioGun.isPlaying))
            {
                gameObject.GetComponent<AudioSource>().Play();
            }
            ammo = ammo - 1;
            bulletText.text = ammo.ToString();


            // This reads touch 0, so schiet is only called while a touch exists.
            Vector2 volgPositie = new Vector2(Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position).x, Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position).y);
            Vector2 schietPositie = new Vector2(firepoint.position.x, firepoint.position.y);
            // Ray length 100 reaches anything on screen.
            RaycastHit2D hit = Physics2D.Raycast(schietPositie, volgPositie - schietPositie, 100f, watTeRaken);
            //check if raycast hits something
            if (hit.collider != null)
            {
                //damage the zombie depending on if it's a head or body shot
                if (hit.collider.gameObject.tag == "hoofd")
                {
                    // Head hits deal double damage: damage 10 gives 20.
                    int damageHoofd = damage * 2;
                    hit.collider.GetComponentInParent<zombie_script>().DamageZombie(damageHoofd);
                }
                else
                {
                    hit.collider.GetComponent<zombie_script>().DamageZombie(damage);
                }
            }
            // Trails are throttled apart from the fire rate: with bulletSpawnRate 4, at most one
            // trail spawns every 0.25 seconds.
            if (Time.time >= timeToSpawnBE)
            {
                bulletEffect();
                timeToSpawnBE = Time.time + 1 / bulletSpawnRate;
            }
        }
        //reload when out of ammo
        else if (ammo <= 0)
        {
            if (!(fireRate == 0))
            {
                audioGun.Stop();
            }
            bulletText.text = ammo.ToString();
            if (reload == true)
            {
                reload = false;
                timer = reloadTijd;
            }
        }
    }
    //end shooting method

    //called in shooting method
    void bulletEffect()
    {
        Instantiate(bulletTrail, firepoint.position, firepoint.rotation);
    }

    //reload
    void Reload()
    {
        // Refills only after a reload has started and its timer has run out; setting reload back
        // to true ends that reload.
        if (timer <= 0 && reload == false)
        {
            ammo = maxAmmo;
            bulletText.text = ammo.ToString();
            reload = true;
        }
    }
}
