/*
 * Gives a shooting enemy its two actions: Shoot spawns the bullet prefab at shoot_pos, and
 * LookAtPlayer sets the x scale so the enemy faces the Player transform cached in Start.
 */
using UnityEngine;

public class EnemyShooting : MonoBehaviour
{
    public Transform shoot_pos;
    Transform player;

    public GameObject bullet;
    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    public void Shoot()
    {
        Instantiate(bullet, shoot_pos.position, Quaternion.identity);
    }

    public void LookAtPlayer()
    {
        Vector3 scale = transform.localScale;
        if (transform.position.x > player.position.x)
            scale.x = 1;
        else
            scale.x = -1;
     
        transform.localScale = scale;
    }
}
