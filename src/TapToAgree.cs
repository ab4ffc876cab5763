/*
 * On click, unpauses the game in the Game scene or unblocks menu input in the Menu scene, then
 * destroys the assigned object; in other scenes it only destroys it.
 */
using UnityEngine;

public class TapToAgree : MonoBehaviour
{
    [SerializeField]
    GameObject _gameObjectToDelete;

    void OnClick()
    {
        switch ( movingscript.CurrentLevel )
        {
            case Scene.Game:
                PauseButton.Current.IsPaused = false;
                break;
            case Scene.Menu:
                MenuManager.Current.BlockInput( false );
                break;
        }

        Utils.Destroy( _gameObjectToDelete );
    }
}
