/*
 * Exposes a public method that quits the running application.
 */
using UnityEngine;

public class Close : MonoBehaviour
{
    public void CloseGame()
    {
        Application.Quit();
    }
    }
