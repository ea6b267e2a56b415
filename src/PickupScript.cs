/*
 * Lets Left Shift pick up a Mini-tagged object while one is inside this trigger, setting the
 * Player's miniState and destroying one object found by the Mini tag. The player field must be
 * assigned before Start reads its PlayerScript.
 */
using UnityEngine;

public class PickupScript : MonoBehaviour
{
    public bool canPick;
    public GameObject player;
    PlayerScript playerScript;
    // Start is called before the first frame update
    void Start()
    {
        playerScript = player.GetComponent<PlayerScript>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftShift) && canPick == true)
        {
            playerScript.miniState = true;
            Destroy(GameObject.FindWithTag("Mini"));
        }
        
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Mini")
        {
            canPick = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "Mini")
        {
            canPick = false;
        }
    }
}
