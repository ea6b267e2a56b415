/*
 * Removes a linked door object from the scene when something tagged Mini enters this trigger.
 */
using UnityEngine;

public class ButtonCode : MonoBehaviour
{
    public GameObject relatedDoor;
    
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Mini")
        {
            Destroy(relatedDoor);
        }
    }
}
