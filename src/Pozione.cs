/*
 * Potion pickup: a Player below max_health is restored to full and the potion is destroyed, while
 * at full health it stays.
 */
using UnityEngine;

public class Pozione : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            if (collision.GetComponent<Vita>().health < collision.GetComponent<Vita>().max_health)
            {
                Destroy(gameObject);
                collision.GetComponent<Vita>().RestoreHealth();
            }
        }
    }

}
