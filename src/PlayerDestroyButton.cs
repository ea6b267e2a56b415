/*
 * Removes a linked door object from the scene when the Player enters this trigger.
 */
using UnityEngine;

public class PlayerDestroyButton : MonoBehaviour
{
    public GameObject relatedDoor;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            Destroy(relatedDoor);
        }
    }
}
