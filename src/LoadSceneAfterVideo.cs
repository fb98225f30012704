using UnityEngine;
using UnityEngine.Video;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the named scene once the video reaches its end point.
/// </summary>
public class LoadSceneAfterVideo : MonoBehaviour
{
    public VideoPlayer VideoPlayer;
    public string SceneName;

    // Start is called before the first frame update
    void Start()
    {
        VideoPlayer.loopPointReached += LoadScene;
    }

    void LoadScene(VideoPlayer vp)
    {
        SceneManager.LoadScene(SceneName);
    }
}
