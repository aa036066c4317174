/*
 * Loads the scene that follows the active one in build order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public void StartGame() {
        SceneManager.LoadScene( SceneManager.GetActiveScene().buildIndex + 1 );
    }
}
