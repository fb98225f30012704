/*
 * While the Player is inside this trigger, the TextMeshPro label shows consiglio; when the Player
 * leaves, the label is cleared and hidden.
 */
using TMPro;
using UnityEngine;

public class Guida : MonoBehaviour
{

    public string consiglio;
    public TextMeshProUGUI testo;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            testo.text = consiglio;
            testo.enabled = true;


        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            testo.text = "";
            testo.enabled = false;
        }
    }

}
