/*
 * Chases target using A* Pathfinding: a path is requested every half second, OnPathComplete stores
 * it, and FixedUpdate pushes the rigidbody toward the current waypoint, moving on once within
 * next_waypoint_dist.
 */
using UnityEngine;
using Pathfinding;

public class EnemyMoving : MonoBehaviour
{
    public Transform target;
    public LayerMask player;

    public float speed;
    public float next_waypoint_dist = 3f;

    Path path;
    int current_waypoint = 0;
    bool reached_path_end = false;

    Seeker seeker;
    Rigidbody2D rb;

    // Start is called before the first frame update
    void Start()
    {
        seeker = GetComponent<Seeker>();

        rb = GetComponent<Rigidbody2D>();

        InvokeRepeating("UpdatePath", 0f, 0.5f);
    }

    void UpdatePath()
    {
        // Skips the request while the Seeker is still computing the previous path.
        if (seeker.IsDone())
            seeker.StartPath(rb.position, target.position, OnPathComplete);
    }

    void OnPathComplete(Path p)
    {

        // Failed paths are dropped, so the enemy keeps following the last good one.
        if (!p.error)
        {
            path = p;
            current_waypoint = 0;
        }
    }

    void FixedUpdate()
    {
        if (path == null)
            return;

        if (current_waypoint >= path.vectorPath.Count)
        {
            reached_path_end = true;
          
        }
        else
        {
            reached_path_end = false;

            Vector2 direction = ((Vector2)path.vectorPath[current_waypoint] - rb.position).normalized;
            Vector2 force = direction * speed * Time.deltaTime;

            // Force is applied only while a collider on the player layer lies within 16 units, the
            // radius the gizmo draws.
            if (Physics2D.OverlapCircle(rb.position, 16, player))
                rb.AddForce(force);

            float distance = Vector2.Distance(rb.position, path.vectorPath[current_waypoint]);

            if (distance < next_waypoint_dist)
            {
                current_waypoint++;
            }

            // Facing is worked out against the Player-tagged object, which need not be target.
            if (transform.position.x < GameObject.FindGameObjectWithTag("Player").transform.position.x)
                transform.localScale = new Vector3(-1, 1, 1);
            else
                transform.localScale = new Vector3(1, 1, 1);
        }

    }


    private void OnDrawGizmosSelected()
    {
        rb = GetComponent<Rigidbody2D>();

        Gizmos.DrawWireSphere(rb.position, 16);
    }
}
