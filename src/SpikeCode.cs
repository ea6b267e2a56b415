/*
 * Trigger that bounces Mini-tagged objects upward and respawns the Player.
 */
using UnityEngine;

public class SpikeCode : MonoBehaviour
{
    
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Mini")
        {
            Rigidbody2D rb = other.GetComponent<Rigidbody2D>();
            // The absolute value turns a fall into a rise, so -6 becomes 16.
            rb.velocity = new Vector2(rb.velocity.x, (Mathf.Abs(rb.velocity.y) + 10));
        }
        if (other.tag == "Player")
        {
            other.GetComponent<PlayerScript>().RespawnPlayer();
        }
    }

}
