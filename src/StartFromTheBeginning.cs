/*
 * Button handler that wipes all PlayerPrefs, turns migration off and restarts the game.
 */
using UnityEngine;

public class StartFromTheBeginning : MonoBehaviour 
{
    public void OnClick()
    {
        PlayerPrefs.DeleteAll();

        AManager<GameControl>.Instance.MigrationOn = false;
        AManager<GameControl>.Instance.RestartGame();
    }

}
