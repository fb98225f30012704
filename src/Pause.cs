using UnityEngine;

public class Pause : MonoBehaviour
{
    public GameObject pauseUI;
    private bool game_pause = false;

    // Update is called once per frame
    void Update()
    {
        // Escape is ignored while other code has frozen time, but still resumes this pause.
        if (Input.GetKeyDown(KeyCode.Escape) && (game_pause || Time.timeScale != 0))
        {
            game_pause = !game_pause;
            pauseUI.SetActive(game_pause);
        }

        // timeScale is enforced every frame, so anything else that changes it is overwritten while
        // this component runs.
        if (game_pause)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// For the resume button; clearing the flag stops Update from setting timeScale back to 0.
    /// </summary>
    public void SetGameResume()
    {
        Time.timeScale = 1;
        pauseUI.SetActive(false);
        game_pause = false;
    }
}
