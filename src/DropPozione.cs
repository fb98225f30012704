using UnityEngine;

/// <summary>
/// Spawns the potion prefab at this object's position.
/// </summary>
public class DropPozione : MonoBehaviour
{
    public GameObject pozione;

    public void Drop()
    {
        GameObject Temp = Instantiate(pozione);
        Temp.transform.position = transform.position;
    }
}
