/*
 * Projectile that aims at the player when it starts and is driven each physics step;
 * ChangeDirection retargets it and lets it damage enemies, and it is destroyed on Ground, on a
 * hit, or once no camera sees it.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    Transform player;
    Rigidbody2D rb;
    Vector2 travel_vector;
    float speed = 100;
    bool can_hit_enemy = false;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        // The vector is not normalized, so a shot fired from farther away travels faster.
        travel_vector = player.position - transform.position;

        rb = GetComponent<Rigidbody2D>();
        float angle = Mathf.Atan2(travel_vector.y, travel_vector.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // Velocity is travel_vector times speed times the fixed step, e.g. a (4,0) vector with
        // speed 100 and a 0.02 s step moves at 8 units per second.
        rb.velocity = new Vector2(travel_vector.x * speed * Time.fixedDeltaTime,
            travel_vector.y * speed * Time.fixedDeltaTime);
    }

    public void ChangeDirection(Vector2 direction, float speed)
    {
        can_hit_enemy = true;
        // The speed argument shadows the field, so it only scales the new vector while the field's
        // 100 still applies in FixedUpdate.
        travel_vector = direction * speed;
        float angle = Mathf.Atan2(travel_vector.y, travel_vector.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.transform.CompareTag("Ground"))
            Destroy(gameObject);
        else if(collision.transform.CompareTag("Enemy") || collision.transform.CompareTag("EnemyB"))
        {
            if (can_hit_enemy)
            {
                collision.transform.GetComponent<EnemyTakeDamage>().TakeDamage(1);
                Destroy(gameObject);
            }
        }
    }

    private void OnBecameInvisible()
    {
        Destroy(gameObject);
    }



}
