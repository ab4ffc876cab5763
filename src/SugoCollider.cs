/*
 * Clickable items sharing one info popup through static state. A click loads the "PopUp" resource,
 * localizes its text with the item's name and sizes its background to the line count. Every
 * registered item's BoxCollider is disabled while a popup opens or closes, and re-enabled when the
 * position tween finishes. Clicking while a popup is open closes it first; clicking the same item
 * again only closes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SugoCollider : MonoBehaviour {

	public SugoItem thisItem;
	private static bool PopUpIsOpen = false;
	private static GameObject CurrentPopUp;
	private static List<SugoCollider> lista;
	private static SugoItem CurrentItem = 0;


	/// <summary>
	/// Clears all shared state when any one item is destroyed, so the registry is rebuilt by later
	/// Start calls.
	/// </summary>
	void OnDestroy() {
		PopUpIsOpen = false;
		CurrentPopUp = null;
		CurrentItem = SugoItem.None;
		lista = null;
	}

	void Start () {
		if (lista == null) lista = new List<SugoCollider> ();
		lista.Add (this);
	}

	void OnClick () {
		if (thisItem != SugoItem.None) StartCoroutine( bringPopUpInfo(thisItem.ToString()));
    }


	private static IEnumerator bringPopUpInfo (string item) {
		colliders (false);
		if (PopUpIsOpen) {
			goBackPopupInfo();
			if (CurrentItem.ToString() == item) yield break;
		}
		
		// Waits for the closing tween's callback to destroy the old popup and null CurrentPopUp
		// before creating the next one.
		while (CurrentPopUp != null) {
			yield return null;
		}
		CurrentPopUp = (GameObject) Instantiate(Resources.Load("PopUp", typeof(GameObject)));
		// Parented to the first registered item's parent, so at least one item must have run
		// Start.
		CurrentPopUp.transform.parent = lista[0].transform.parent;
		CurrentPopUp.transform.localScale = new Vector3(1, 1, 1);
		EventDelegate.Set(CurrentPopUp.GetComponent<TweenPosition>().onFinished,() => {colliders(true); PopUpIsOpen = true;});

		UILocalize loc = CurrentPopUp.GetComponentInChildren<UILocalize>();
		loc.key = item;
		Utils.Localize(loc);

		UILabel textLabel = loc.GetComponent<UILabel> ();
		// Example: a label 75 high with font size 25 gives 3 lines, and a GradFill height of 50 +
		// 3 * 25 = 125.
		int lineCount = (int) (textLabel.localSize.y / textLabel.fontSize);
		Transform gradfill = CurrentPopUp.transform.FindChild ("GradFill");
		Vector3 scale = gradfill.localScale;
		scale.y = 50 + lineCount * 25;
		gradfill.localScale = scale;
		
		PopUpIsOpen = true;
		// item came from the enum's ToString, so parsing restores the value used by the same-item
		// check.
		CurrentItem = (SugoItem) Enum.Parse(typeof(SugoItem), item);
	}

	private static void goBackPopupInfo () {
		if (PopUpIsOpen) {
			TweenPosition t = CurrentPopUp.GetComponentInChildren<TweenPosition> ();
			t.Play (false);
			EventDelegate.Set(t.onFinished, () => {
				UnityEngine.Object.Destroy (CurrentPopUp.gameObject);
				CurrentPopUp = null;
				CurrentItem = SugoItem.None;
				PopUpIsOpen = false;
				colliders(true);
			});
		}
	}

	private static void colliders (bool _enabled) {
		if (lista == null || lista.Count == 0) {
			return;
		}
		for (int a = 0; a < lista.Count; a++) {
			lista[a].GetComponent<BoxCollider>().enabled = _enabled;
		}
	}

}
