/*
 * Animator state behaviour for an enemy's death: entry plays the EnemyTakeDamage death clip and
 * turns off a collider, and exiting the state destroys the enemy object.
 */
using UnityEngine;

public class Death : StateMachineBehaviour
{
    private AudioClip death_clip;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        death_clip = animator.GetComponent<EnemyTakeDamage>().death;
        animator.GetComponent<EnemyTakeDamage>().PlaySound(death_clip);

        // Enemy-tagged bodies lose gravity and stay in place; any other tag needs an EnemyMoving,
        // which is stopped before the body falls with gravity 2.
        if (animator.CompareTag("Enemy"))
            animator.GetComponent<Rigidbody2D>().gravityScale = 0;
        else
        {
            animator.GetComponent<EnemyMoving>().speed = 0;
            animator.GetComponent<Rigidbody2D>().gravityScale = 2;

        }
        CapsuleCollider2D capsule = animator.GetComponent<CapsuleCollider2D>();
        CircleCollider2D circle = animator.GetComponent<CircleCollider2D>();

        // When both colliders exist, only the capsule is disabled.
        if (capsule)
            capsule.enabled = false;
        else if (circle)
            circle.enabled = false;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateinfo, int layerindex)
    {
        Destroy(animator.gameObject);
    }
}
