/*
 * A tooltip that enables its object and collider at a world position, then shifts it 30 local
 * units left. It is rotated differently when it lands below the local origin, and the label copies
 * that rotation. For the cloud-song message, a second localized line is appended with escaped \n
 * turned into real line breaks. A click hides the tooltip again.
 */
using UnityEngine;

using MeldeNor.kernel;


public class UnplayableSongTutorial : MonoBehaviour
{
    private const string musicURL = "music://";

    [SerializeField]
    private UIWidget _myBounds;

    [SerializeField]
    private GameObject _objectToDisable;

    [SerializeField]
    private Collider _colliderToDisable;

    [SerializeField]
    private UILabel _helpLabel;


    public void ShowAt(Vector3 position,string msg)
    {
        _colliderToDisable.enabled = true;
		_objectToDisable.SetActive(true);
		_objectToDisable.transform.position = position;
        // The offset is applied in local space, after the world position has been set.
        position = _objectToDisable.transform.localPosition;
        position.Set(position.x - 30, position.y, position.z);
		_objectToDisable.transform.localPosition = position;

        bool TooltipAlign = _objectToDisable.transform.localPosition.y < 0;
        if (TooltipAlign)
        {
            _objectToDisable.transform.localEulerAngles = new Vector3(180, 180, 180);
        }
        else
        {
            _objectToDisable.transform.localEulerAngles = new Vector3(0, 180, 180);
        }
        _helpLabel.transform.localEulerAngles = _objectToDisable.transform.localEulerAngles;


        if (msg == Localization.Get("cloudSong"))
        {
            string appendix = "\n" + Localization.Get("cloudSong2").Replace("\\n", "\n");
            _helpLabel.text = msg + appendix;
        }
        else
        {
            _helpLabel.text = msg;
        }
    }

    void OnClick()
    {
        _colliderToDisable.enabled=false;
        _objectToDisable.SetActive(false);
    }
}
