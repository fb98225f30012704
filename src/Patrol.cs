/*
 * Animator state behaviour for patrolling: each update moves the enemy at 2 units per second,
 * turns it at ledges found by a ray from its first child, and sets inside_range once the player is
 * within 8 units.
 */
using UnityEngine;

public class Patrol : StateMachineBehaviour
{
    int direction = -1;
    int speed = 2;
    Transform player;
    Rigidbody2D rb;
    public LayerMask ground;
    Transform ledge_check;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        rb = animator.GetComponent<Rigidbody2D>();
        ledge_check = animator.transform.GetChild(0);

    }

    // Update is called once per frame
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        RaycastHit2D hit = Physics2D.Raycast(ledge_check.position, Vector2.down, 1, ground);
        rb.velocity = new Vector2(direction * speed, rb.velocity.y);


        Vector3 scale = animator.transform.localScale;
        // No ground within 1 unit below the ledge check counts as an edge, so direction reverses.
        if (!hit)
        {
            scale.x *= -1;
            direction *= -1;
        }

        // Scale x ends opposite in sign to direction whatever the flip above did: moving right (1)
        // gives -1 and moving left gives 1.
        if (direction == 1 && scale.x == 1)
            scale.x *= -1;
        else if (direction == -1 && scale.x == -1)
            scale.x *= -1;

       
        animator.transform.localScale = scale;

        if (Vector2.Distance(player.position ,rb.position) < 8)
            animator.SetBool("inside_range", true);

    }


    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        
    }

    
}
