/*
 * Player controller: Update casts wall rays, checks ground and picks the attack point; FixedUpdate
 * reads horizontal input, jumps and moves unless a wall ray hit; LateUpdate attacks on Z once the
 * cooldown ends. Attack damages enemies and reflects bullets in a circle, Checkpoint triggers set
 * the respawn point and Spina triggers cost one Vita health.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Cinemachine;

public class Movement : MonoBehaviour
{
    public CinemachineImpulseSource source;
    public float speed;
    private bool is_right = true;
    public float check_ground_radius;
    bool is_ground;
    public float offset;
    public float attack_radius;
    public Vector2 push_strenght;
    public int dmg;
    /// <summary>
    /// Respawn point from the last Checkpoint; it stays at the world origin until one is touched.
    /// </summary>
    private Vector2 last_pos = Vector2.zero;
    public float jumpforce;
    public Transform ground_check;
    public Transform attack_position_hor;
    public Transform attack_position_up;
    public Transform attack_position_down;
    /// <summary>
    /// Filled each Update; FixedUpdate blocks horizontal movement while any of the three has a
    /// collider.
    /// </summary>
    RaycastHit2D[] wall_hit = new RaycastHit2D[3];
    public LayerMask ground;
    public LayerMask enemy_layer;
    public Animator animator;
    Vector2 keyboard_direction;
    Vector2 final_position;

    public AudioClip attacco_spada;
    public AudioClip attacco_vuoto;
    public AudioClip morte;
    public AudioSource audio_source;

    Vector3 RayHeadPosition;

    /// <summary>
    /// Cooldown drained by 0.5 per second in Update, so an initial_atk_rate of 1 means two seconds
    /// between attacks.
    /// </summary>
    public float attack_rate;
    public float initial_atk_rate;

    float moveInput;
    public Rigidbody2D rb;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {



        attack_rate -= 0.5f * Time.deltaTime;

        for (int i = 0; i < wall_hit.Length; i++)
        {
            float tempOffset = offset;
            // The last ray uses a fixed -0.07 offset, e.g. offset 0.5 puts the rays at heights
            // +0.5, +1.0 and -0.21 from the pivot.
            if (i == wall_hit.Length - 1)
                tempOffset = -0.07f;

            // Ray direction is scaled by localScale.x, so the rays turn with Flip.
            RayHeadPosition = new Vector2(transform.position.x, transform.position.y + tempOffset * (i + 1));
            //creo raggi per capire se è presente il muro di fianco
            wall_hit[i] = Physics2D.Raycast(RayHeadPosition, transform.right * transform.localScale.x, 1f, ground);
            Debug.DrawRay(RayHeadPosition, transform.right * transform.localScale.x, Color.green);
        }

        //creo raggi per capire se sto a terra
        is_ground = Physics2D.OverlapCircle(ground_check.position, check_ground_radius, ground);

        // prendo l'input da tastiera
        keyboard_direction = new Vector2(moveInput, Input.GetAxisRaw("Vertical")).normalized;
        animator.SetBool("is_falling", !is_ground);

        // moveInput comes from FixedUpdate, so facing follows the latest physics step's input.
        if ((is_right && moveInput < 0) || (!is_right && moveInput > 0))
        {
            Flip();
        }

        if (attack_rate > 0)
            animator.SetBool("attack", false);

        // No input, sideways input and diagonals (normalized x about 0.707) all use the horizontal
        // point; straight up and down use their own points.
        if (keyboard_direction.y == 0 || keyboard_direction.y == 0.7)
            final_position = new Vector2(attack_position_hor.position.x, attack_position_hor.position.y);

        else if (keyboard_direction.x == 0 && keyboard_direction.y == 1)
        {
            final_position = new Vector2(attack_position_up.position.x, attack_position_up.position.y);
        }
        else if (keyboard_direction.x == 0 && keyboard_direction.y == -1)
        {
            final_position = new Vector2(attack_position_down.position.x, attack_position_down.position.y);
        }
        else if (Mathf.Abs(keyboard_direction.x) < 0.8f && Mathf.Abs(keyboard_direction.x) > 0.65f)
        {
            final_position = new Vector2(attack_position_hor.position.x, attack_position_hor.position.y);
        }


    }


    private void LateUpdate()
    {
        // Running after Update means the attack uses this frame's final_position; holding Z
        // repeats it each time the cooldown ends.
        if (Input.GetKey(KeyCode.Z) && attack_rate <= 0)
            Attack();
    }

    void Flip()
    {
        is_right = !is_right;
        Vector3 scale = transform.localScale;
        scale.x *= -1;
        transform.localScale = scale;
    }

    private void FixedUpdate()
    {
        moveInput = Input.GetAxisRaw("Horizontal");

        animator.SetFloat("Speed", Mathf.Abs(rb.velocity.x));
        // Holding Jump keeps setting the vertical velocity while is_ground is still true.
        if (is_ground && Input.GetButton("Jump"))
        {
            animator.SetBool("attack", false);
            animator.SetBool("is_jumping", true);
            rb.velocity = new Vector2(rb.velocity.x, jumpforce);
            
        }
        else if (is_ground)
            animator.SetBool("is_jumping", false);

      

        // When a ray touches ground-layer geometry, velocity.x is left as it was.
        if (wall_hit[0].collider == null && wall_hit[1].collider == null && wall_hit[2].collider == null)
            rb.velocity = new Vector2(moveInput * speed, rb.velocity.y);
    }


    void Attack()
    {
        // The trigger chosen follows the same direction mapping Update uses for final_position.
        if (keyboard_direction.y == 0 || keyboard_direction.y == 0.7)
        {
          
            animator.SetTrigger("is_attacking_hor");
  

        }
        else if (keyboard_direction.x == 0 && keyboard_direction.y == 1)
        {
           
            animator.SetTrigger("is_attacking_up");
        }
        else if (keyboard_direction.x == 0 && keyboard_direction.y == -1)
        {
            animator.SetTrigger("is_attacking_down");
        }
        else if (Mathf.Abs(keyboard_direction.x) < 0.8f && Mathf.Abs(keyboard_direction.x) > 0.65f) // diagonali
        {

            animator.SetTrigger("is_attacking_hor");

        }

        // Every collider in the circle is handled, so one swing can hit several targets and play a
        // sound for each.
        Collider2D[] hit = Physics2D.OverlapCircleAll(final_position, attack_radius);

        foreach (var h in hit)
        {
            if (h.CompareTag("Enemy"))
            {

                audio_source.PlayOneShot(attacco_spada);
                h.GetComponent<EnemyTakeDamage>().TakeDamage(dmg);
                source.GenerateImpulse(Camera.main.transform.forward);
            }
            else if (h.CompareTag("Bullet"))
            {
                audio_source.PlayOneShot(attacco_vuoto);
                // The bullet is sent along the vector from the player to it, times 3, and can now
                // damage enemies.
                h.GetComponent<Bullet>().ChangeDirection((h.transform.position - transform.position), 3);
                source.GenerateImpulse(Camera.main.transform.forward);
            }
            else if (h.CompareTag("EnemyB"))
            {
                audio_source.PlayOneShot(attacco_spada);
                Vector2 direction = (final_position - (Vector2)transform.position).normalized;
                // EnemyB targets are also knocked back along the attack direction, e.g. 25000
                // times a 0.02 s step is a force of 500.
                h.GetComponent<Rigidbody2D>().AddForce(direction * 25000 * Time.fixedDeltaTime);
                h.GetComponent<EnemyTakeDamage>().TakeDamage(dmg);
                source.GenerateImpulse(Camera.main.transform.forward);
            }
            else
            {
                audio_source.PlayOneShot(attacco_vuoto);
            }


        }
        animator.SetBool("attack", true);
        // The cooldown restarts after every swing, hit or miss.
        attack_rate = initial_atk_rate;

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Checkpoint"))
            last_pos = collision.transform.position;
        else if (collision.CompareTag("Spina"))
        {
            // Health is read before the decrement: any nonzero value respawns the player at
            // last_pos, while 0 drops to -1, which Vita turns into the game-over scene.
            int health = GetComponent<Vita>().health;
            if (health != 0)
            {
                audio_source.PlayOneShot(morte);
                transform.position = last_pos;
            }
            GetComponent<Vita>().health -= 1;
        }
    }
    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(final_position, attack_radius);
    }
}
