/*
 * Controls the Player: reads input each frame, sets velocity, flips facing, jumps, and spawns and
 * throws a Mini companion from the miniObject prefab. blastSpeed is a temporary horizontal push,
 * set to 15 by the V shout or 55 by ShoutMovement, that overrides walking speed while nonzero and
 * steps toward zero by 1 per frame. miniState allows spawning; spawning clears it and
 * RespawnPlayer restores it. Other scripts call isGrounded, RespawnPlayer and ShoutMovement and
 * write checkPointPos and miniState.
 */
using UnityEngine;

public class PlayerScript : MonoBehaviour
{
    public Rigidbody2D rb;
    public Animator anim;
    
    [SerializeField] private float dirX;
    [SerializeField] private float dirY;
    [SerializeField] private float speed;
    [SerializeField] private int direction;
    [SerializeField] private BoxCollider2D boxcollider;
    [SerializeField] private LayerMask groundLayer;
    [SerializeField] private LayerMask wallLayer;
    [SerializeField] private LayerMask slopeLayer;
    [SerializeField] private float JumpForce;
    [SerializeField] private float blastSpeed;


    public bool miniState = false;
    public bool ShoutReady;
    public GameObject miniObject;
    public GameObject mini;
    public Vector2 checkPointPos;

    
    void Start()
    {
        ShoutReady = true;
        rb = gameObject.GetComponent<Rigidbody2D>();
        boxcollider = gameObject.GetComponent<BoxCollider2D>();

        checkPointPos = transform.position;
    }

    void Update()
    {
        //Check grounded
        isGrounded();

        //Player movement speed
        if (mini == null)
        {
            mini = GameObject.FindWithTag("Mini");
            if (blastSpeed == 0)
            {
                rb.velocity = new Vector2((speed * dirX) + (blastSpeed * transform.localScale.x * 1 * -1), rb.velocity.y);
            }
            if (blastSpeed != 0)
            {
                // The push runs against facing: localScale.x 2 with blastSpeed 15 gives -30.
                rb.velocity = new Vector2((blastSpeed * transform.localScale.x * 1 * -1), rb.velocity.y);
            }

        }


        
        // calls mini
        if (Input.GetKeyDown(KeyCode.W) && miniState == true)
        {
            
            miniState = false;
            if (isGrounded() == true)
            {
                Instantiate(miniObject, new Vector3(transform.position.x, transform.position.y + 2, 0), Quaternion.identity);
            }
            
            if (isGrounded() == false)
            {
                // Airborne with no input, the companion drops below at 10 extra downward speed
                // while the Player's vertical speed is zeroed, then set to 12.
                if (dirX == 0)
                {
                    Instantiate(miniObject, new Vector3(transform.position.x, transform.position.y - 1, 0), Quaternion.identity);
                    // Instantiate's result is not kept, so the new companion is found by its tag.
                    if (mini == null)
                    {
                        mini = GameObject.FindWithTag("Mini");
                    }
                    Rigidbody2D rbForce = mini.GetComponent<Rigidbody2D>();
                    rbForce.velocity = new Vector2(rbForce.velocity.x, rbForce.velocity.y - 10);
                    rb.velocity = new Vector2(rb.velocity.x, 0);
                    rb.velocity = new Vector2(rb.velocity.x, (Mathf.Abs(rb.velocity.y) + 12));
                }
                if (dirX != 0)
                {
                    // Airborne with input, it spawns half a unit ahead in facing: localScale.x 2
                    // gives +1, -2 gives -1.
                    Instantiate(miniObject, new Vector3(transform.position.x + (0.5f * transform.localScale.x * 1), transform.position.y + 2, 0), Quaternion.identity);
                }
            }
            if (mini == null)
            {
                mini = GameObject.FindWithTag("Mini");
            }
            // Each spawn adds 5 upward speed, and when moving a horizontal throw of 5 times
            // localScale.x, e.g. 10 facing right.
            Rigidbody2D rb2 = mini.GetComponent<Rigidbody2D>();
            if (dirX != 0)
            {
                rb2.velocity = new Vector2((5 * transform.localScale.x * 1), (rb2.velocity.y + 5));
            }
            if (dirX == 0)
            {
                rb2.velocity = new Vector2(0, (rb2.velocity.y + 5));
            }
            mini.transform.localScale = new Vector2(1, 1);
        }
        

        

        

        // movement
        dirX = Input.GetAxisRaw("Horizontal");
        dirY = Input.GetAxisRaw("Vertical");
        // With a companion present, a blast follows the companion's facing, e.g. scale 1 and
        // blastSpeed 55 give 27.5; otherwise walking uses this frame's dirX.
        if (mini != null)
        {
            if (blastSpeed != 0)
            {
                rb.velocity = new Vector2(blastSpeed * (mini.transform.localScale.x * 0.5f), rb.velocity.y);
            }
            if (blastSpeed == 0)
            {
                rb.velocity = new Vector2(speed * dirX, rb.velocity.y);
            }
        }
        
        // Decays one unit per frame, so a 15 blast ends after 15 frames.
        if (blastSpeed < 0)
        {
            blastSpeed += 1;
        }
        if (blastSpeed > 0)
        {
            blastSpeed -= 1;
        }

        if (dirX != 0)
        {
            direction = 1;
        }
        if (dirX == 0)
        {
            direction = 0;
        }

        


        //playerRotation
        anim.SetBool("MiniState", miniState);
        anim.SetBool("isGrounded", isGrounded());
        anim.SetInteger("Horizontal", direction);
        anim.SetFloat("BlastSpeed", blastSpeed);

        // Facing only changes on the ground, so turning midair keeps the old facing and blast
        // direction.
        if (dirX > 0 && isGrounded() == true)
        {
            transform.localScale = new Vector2(2, 2);
        }

        if (dirX < 0 && isGrounded() == true)
        {
            transform.localScale = new Vector2(-2, 2);
        }

        if (Input.GetKeyDown(KeyCode.V) && miniState == true && ShoutReady == true)
        {
            ShoutReady = false;
            rb.velocity = new Vector2(rb.velocity.x, (Mathf.Abs(rb.velocity.y) + JumpForce * 0.75f));
            blastSpeed = 15;
            Invoke("ResetCoolDown", 1f);
        }

        


        //jump
        if (Input.GetKeyDown(KeyCode.Space) && isGrounded() == true)
        {
                // Adds JumpForce to the size of vertical speed, so falling at -3 with JumpForce 10
                // becomes 13.
                rb.velocity = new Vector2(rb.velocity.x, (Mathf.Abs(rb.velocity.y) + JumpForce));
                Debug.Log((Mathf.Abs(rb.velocity.y) + JumpForce));
        }
    }

    /// <summary>
    /// Box-casts the collider 0.1 units down against groundLayer; any hit counts as grounded, and
    /// each call casts anew.
    /// </summary>
    public bool isGrounded()
    {
        RaycastHit2D hit = Physics2D.BoxCast(boxcollider.bounds.center, boxcollider.bounds.size, 0, Vector2.down, 0.1f, groundLayer);
        return hit.collider != null;
    }

    /// <summary>
    /// Called by MiniShoutScript; it checks neither miniState nor ShoutReady.
    /// </summary>
    public void ShoutMovement()
    {
        blastSpeed = 55;
        rb.velocity = new Vector2(rb.velocity.x, (Mathf.Abs(rb.velocity.y) + JumpForce));

    }

    public void ResetCoolDown()
    {
        ShoutReady = true;
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag == "DeathPlane")
        {
            RespawnPlayer();
        }
    }

    /// <summary>
    /// Stops motion, destroys a Mini-tagged object, restores miniState and moves to checkPointPos.
    /// </summary>
    public void RespawnPlayer()
    {
        rb.velocity = new Vector2(0, 0);
        mini = GameObject.FindWithTag("Mini");
        Destroy(mini);
        miniState = true;
        transform.position = checkPointPos;
    }
    
}
