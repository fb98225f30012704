using UnityEngine;

/// <summary>
/// Moves a background layer by a fraction of the camera's x position, smoothed toward that target.
/// </summary>
public class Parallax : MonoBehaviour
{
    private float length;
    private float startpos;
    public GameObject cam;
    public float parallaxEffect;

    // Start is called before the first frame update
    void Start()
    {
        startpos = transform.position.x;
        length = GetComponent<SpriteRenderer>().bounds.size.x; 
    }

    // Update is called once per frame
    void Update()
    {
        float dist = (cam.transform.position.x * parallaxEffect);

        // Covers half the remaining distance each frame, so it lags depending on frame rate.
        transform.position = Vector3.Lerp(transform.position, new Vector3(startpos + dist, transform.position.y, transform.position.z), 0.5f);
    }
}
