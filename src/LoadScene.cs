/*
 * Loads the scene named SampleScene when called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadScene : MonoBehaviour
{
    public void LoadLevelOnGameOver()
    {
        SceneManager.LoadScene("SampleScene");
    }


}
