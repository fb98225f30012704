/*
 * Animator state behaviour for a shooting enemy's attack: entry caches its EnemyShooting,
 * Rigidbody2D and the Player transform, each update turns it toward the player, and leaving the
 * state stops its AudioSource.
 */
using UnityEngine;

public class Attacking : StateMachineBehaviour
{
    Transform player;
    Rigidbody2D rb;
    EnemyShooting look_player_script;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        look_player_script = animator.GetComponent<EnemyShooting>();
        player = GameObject.FindGameObjectWithTag("Player").transform;
        rb = animator.GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        look_player_script.LookAtPlayer();
        // Patrol sets inside_range below 8 units and this clears it above 8, so the two states
        // hand control back and forth at that distance.
        if(Vector2.Distance(player.position, rb.position) > 8)
            animator.SetBool("inside_range", false);

    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<AudioSource>().Stop();
    }
}
