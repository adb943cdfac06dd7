/*
 * Button handler that asks GameControl to load the battle scene.
 */
using UnityEngine;

public class BattleTestButton : MonoBehaviour 
{
    public void Battle()
    {
        AManager<GameControl>.Instance.LoadBattleScene();
    }
}
