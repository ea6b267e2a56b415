/*
 * Moves a Mini-tagged object toward the Player when E is pressed and the Player stands on ground.
 * Start caches its own Rigidbody2D and the Player's PlayerScript, so a Player-tagged object must
 * already exist. StompReady blocks repeat hops until StompReset runs half a second later through
 * Invoke.
 */
using UnityEngine;

public class MiniScript : MonoBehaviour
{
    Rigidbody2D rb;
    GameObject player;
    bool StompReady;
    PlayerScript playerScript;
    
    void Start()
    {
        rb = gameObject.GetComponent<Rigidbody2D>();
        player = GameObject.FindWithTag("Player");
        StompReady = true;
        playerScript = player.GetComponent<PlayerScript>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.E))
        {
            // Equal x positions match neither branch, so no hop happens.
            if (transform.position.x < player.transform.position.x && StompReady && playerScript.isGrounded() == true)
            {
                StompReady = false;
                rb.velocity = new Vector2(2, 2);
                Invoke("StompReset", 0.5f);
            }
            if (transform.position.x > player.transform.position.x && StompReady && playerScript.isGrounded() == true)
            {
                StompReady = false;
                rb.velocity = new Vector2(-2, 2);
                Invoke("StompReset", 0.5f);
            }
        }
        if (rb.velocity.y > 20)
        {
            rb.velocity = new Vector2(rb.velocity.x, 20);
        }

    }

    void StompReset()
    {
        StompReady = true;
    }

    /// <summary>
    /// A DeathPlane hit respawns the Player, which also destroys a Mini-tagged object.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag == "DeathPlane")
        {
            playerScript.RespawnPlayer();
        }
    }
}
