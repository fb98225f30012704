/*
 * Holds an enemy's health and death clip.
 */
using UnityEngine;

public class EnemyTakeDamage : MonoBehaviour
{
    public int health;
    public AudioSource audio_source;
    public AudioClip death;

    public void TakeDamage(int dmg)
    {
        // Health only drops while above 1; at 1 or less a hit fires the death trigger instead, and
        // Enemy-tagged ones drop a potion, e.g. health 3 with dmg 1 dies on the third hit.
        if(health > 1)
            health -= dmg;
        else
        {
            GetComponent<Animator>().SetTrigger("death");
            if(transform.CompareTag("Enemy"))
                GetComponent<DropPozione>().Drop();
        }
    }

    public void PlaySound(AudioClip audio)
    {
        audio_source.PlayOneShot(audio);
    }

}
