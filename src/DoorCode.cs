/*
 * Receives 2D trigger entries but takes no action on them.
 */
using UnityEngine;

public class DoorCode : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        
    }
}
