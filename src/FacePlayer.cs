using UnityEngine;

/// <summary>
/// Flips the sprite to face the player horizontally every frame.
/// </summary>
public class FacePlayer : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Looks up the player by tag each frame; a scene with no "Player" object throws here.
        if(transform.position.x > GameObject.FindGameObjectWithTag("Player").transform.position.x)
            GetComponent<SpriteRenderer>().flipX = true;
        else
            GetComponent<SpriteRenderer>().flipX = false;
    }
}
