/*
 * Spawns a copy of the pozione prefab at this object's current position.
 */
using UnityEngine;

public class DropPozione : MonoBehaviour
{
    public GameObject pozione;

    public void Drop()
    {
        GameObject potion = Instantiate(pozione);
        potion.transform.position = transform.position;
    }
}
