/*
 * Shows the running score. On game over it reveals the game-over text and quit button, which Start
 * hides at first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIManager : MonoBehaviour {

    [SerializeField]
    private Text _scoreBox;
    [SerializeField]
    private Text _gameOver;
    [SerializeField]
    private Button _quitButton;

    // Start is called before the first frame update
    void Start() {
        _scoreBox.text = "Score:   0";
        _gameOver.gameObject.SetActive( false );
        _quitButton.gameObject.SetActive( false );
    }

    public void UpdateScore( int score ) {
        // Keeps the same spacing as the initial text set in Start.
        _scoreBox.text = "Score:   " + score;
    }

    public void GameOver() {
        _gameOver.gameObject.SetActive( true );
        _quitButton.gameObject.SetActive( true );
    }
}
