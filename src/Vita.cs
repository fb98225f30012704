/*
 * Player health: enemy and bullet contact removes one point behind a cooldown, Update maps health
 * 0 to 2 onto health-bar triggers, and negative health resets to max and loads Scene_GameOver.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Vita : MonoBehaviour
{
    public int health;
    public int max_health;
    public float damage_rate = 0;
    public float damage_seconds;
    public Animator animator;
    AudioSource audio_source;
    public AudioClip colpo;

    // Start is called before the first frame update
    void Start()
    {
        // max_health is taken from health's starting value, so RestoreHealth returns to that.
        max_health = health;
        audio_source = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        switch (health)
        {
            case 0:
                animator.SetTrigger("vita_vuota");
                break;
            case 1:
                animator.SetTrigger("vita_mezza");
                break;
            case 2:
                animator.SetTrigger("vita_piena");
                break;
        }
        // The cooldown drains at 0.1 per second, e.g. damage_seconds 0.2 blocks further hits for
        // two seconds.
        if (damage_rate > 0)
            damage_rate -= 0.1f * Time.deltaTime;

        if (health < 0)
        {
            health = max_health;
            SceneManager.LoadScene("Scene_GameOver");
        }
        
    }

    private void OnTriggerStay2D(Collider2D collider)
    {
        // A bullet touching the player during the cooldown is still destroyed, but causes no
        // damage.
        if ((collider.tag == "Enemy" && damage_rate <= 0) || (collider.tag == "EnemyB" && damage_rate <= 0))
        {
            health -= 1;
            audio_source.PlayOneShot(colpo);
            damage_rate = damage_seconds;
        }
        else if(collider.tag == "Bullet" && damage_rate <= 0)
        {
            health -= 1;
            damage_rate = damage_seconds;
            Destroy(collider.gameObject);
        }
        else if(collider.tag == "Bullet")
            Destroy(collider.gameObject);
        
    }

    public void RestoreHealth()
    {
        health = max_health;
    }
}
