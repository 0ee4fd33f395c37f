using UnityEngine;

/// <summary>
/// Zombie health: towers and the player's gun take damage off it, and at 0 or less the zombie is
/// destroyed.
/// </summary>
public class zombie_script : MonoBehaviour
{
    public int health = 100;

    public void DamageZombie(int damage)
    {
        health -= damage;
        if (health <= 0)
        {
            Destroy(gameObject);
        }
    }
}
