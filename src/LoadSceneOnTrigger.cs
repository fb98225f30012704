/*
 * Loads the scene named name_ when the Player enters this trigger; LoadSceneMenu offers the same
 * load, by name, to other callers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneOnTrigger : MonoBehaviour
{
    public string name_;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
            LoadScene(name_);
    }

    void LoadScene(string name)
    {
        SceneManager.LoadScene(name);
    }

    public void LoadSceneMenu(string name)
    {
        SceneManager.LoadScene(name);
    }


}
