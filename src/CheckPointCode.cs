/*
 * Sets the entering Player's respawn point to this trigger's position.
 */
using UnityEngine;

public class CheckPointCode : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            other.GetComponent<PlayerScript>().checkPointPos = transform.position;
        }
    }
}
