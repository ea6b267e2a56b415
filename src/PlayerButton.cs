/*
 * Activates a linked door object when the Player enters this trigger.
 */
using UnityEngine;

public class PlayerButton : MonoBehaviour
{
    public GameObject relatedDoor;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            relatedDoor.SetActive(true);
        }
    }
}
