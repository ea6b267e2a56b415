/*
 * Turns a linked door object back on when something tagged Mini enters this trigger.
 */
using UnityEngine;

public class EnableDoorCode : MonoBehaviour
{
    public GameObject relatedDoor;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Mini")
        {
            relatedDoor.SetActive(true);
        }
    }
}
