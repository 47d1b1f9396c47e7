/*
 * Spins the object five degrees around its Y axis each frame.
 */
using UnityEngine;

public class PickUp : MonoBehaviour
{
    void Update()
    {
        transform.Rotate(0, 5, 0);
    }
}
