/*
 * Loads the scene at build index 1 when the Player collides with this object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SwitchToEnd : MonoBehaviour
{
    void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag == "Player")
        {
            SceneManager.LoadScene(1);
        }
    }
}
