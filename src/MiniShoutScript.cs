/*
 * Lets Left Ctrl call the Player's ShoutMovement while the Player is inside this trigger, then
 * starts a four-second cooldown. playerState follows trigger enter and exit, and the cooldown goes
 * to the Animator each frame.
 */
using UnityEngine;

public class MiniShoutScript : MonoBehaviour
{
    GameObject player;
    [SerializeField] private PlayerScript playerScript;
    public bool playerState;
    public float cooldown;
    [SerializeField] Animator anim;

    void Start()
    {
        player = GameObject.FindWithTag("Player");
        playerScript = player.GetComponent<PlayerScript>();
    }

    void Update()
    {
        // The exact zero test works because the clamp below snaps a negative remainder to 0, e.g.
        // 0.01 minus a 0.02 frame gives -0.01, then 0.
        if (Input.GetKeyDown(KeyCode.LeftControl) && playerState == true && cooldown == 0)
        {
            cooldown = 4;
            playerScript.ShoutMovement();
        }
        if (cooldown > 0)
        {
            cooldown -= Time.deltaTime;
        }
        if (cooldown < 0)
        {
            cooldown = 0;
        }
        anim.SetFloat("Cooldown", cooldown);
    }

    void MiniShout()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            playerState = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            playerState = false;
        }
    }
}
