/*
 * Reloads the scene at build index 0 when Reset is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayAgain : MonoBehaviour
{
    public void Reset()
    {
        SceneManager.LoadScene(0);
    }
}
