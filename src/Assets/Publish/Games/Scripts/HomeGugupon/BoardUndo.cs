/*
 * Runs a yes/no confirmation board that accepts both mouse clicks and keyboard input. OpenBoard
 * stores the two callbacks and selects OK. UIControl and the click handler registered in Awake
 * both route to those callbacks. The selection is shown by deactivating the unselected button, so
 * only one button is visible at a time.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoardUndo : MonoBehaviour {

	private AudioManager audioManager;

	private enum Select {
		Ok,
		Cancel
	}

	private Dictionary<Select, UIButton> btnList = new Dictionary<Select, UIButton>();
	private Select select;

	private GameObject background;

	private System.Action OnClickOK;
	private System.Action OnClickCancel;

	void Awake () {
		audioManager = GameObject.Find("/AudioManager").GetComponent<AudioManager>();

		// Only direct children are matched, by exact name; if either button is absent, the lookups
		// below throw KeyNotFoundException.
		foreach (Transform tr in transform) {
			if (tr.gameObject.name == "btn_ok") {
				btnList[Select.Ok] = tr.gameObject.GetComponent<UIButton>();
			}
			else if (tr.gameObject.name == "btn_cancel") {
				btnList[Select.Cancel] = tr.gameObject.GetComponent<UIButton>();
			}
		}
		background = transform.Find("background").gameObject;

		UIEventListener.Get(btnList[Select.Ok].transform.gameObject).onClick = ButtonClick;
		UIEventListener.Get(btnList[Select.Cancel].transform.gameObject).onClick = ButtonClick;
		// A click on the background is treated as cancel.
		UIEventListener.Get(background).onClick = ButtonClick;
	}

	/// <summary>
	/// Must be called before any input arrives, since both callbacks are invoked without null
	/// checks.
	/// </summary>
	public void OpenBoard(System.Action onClickOK, System.Action onClickCancel) {
		OnClickOK = onClickOK;
		OnClickCancel = onClickCancel;
		select = Select.Ok;
		ResetSelectColor();
	}

	public void UIControl() {
		string arrow = MyInput.GetArrowKeyName();
		switch (arrow) {
		case "up":
		case "left":
		case "down":
		case "right":
			PlayerManager.hasKeyControl = true;
			ChangeType(arrow);
			break;
		}

		if (Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(KeyCode.Escape)) {
			OnClickCancel();
		}
		if (MyInput.GetOkByKey()) {
			switch (select) {
			case Select.Ok:
				OnClickOK();
				break;
			case Select.Cancel:
				OnClickCancel();
				break;
			}
		}
	}

	private void ButtonClick(GameObject button) {
		switch (button.name) {
		case "btn_ok":
			OnClickOK();
			break;
		case "btn_cancel":
		case "background":
			OnClickCancel();
			break;
		}
	}

	private void ChangeType(string arrow) {
		audioManager.PlaySound(SoundID.MouseHover);
		switch (arrow) {
		case "left":
		case "right":
			// Any value other than Cancel becomes Cancel, so left and right toggle while up and
			// down only play the sound.
			if (select == Select.Cancel) select = Select.Ok;
			else select = Select.Cancel;
			break;
		}
		ResetSelectColor();
	}

	/// <summary>
	/// Both buttons are hidden first and then only the selected one is shown again.
	/// </summary>
	private void ResetSelectColor() {
		NGUITools.SetActive(btnList[Select.Ok].transform.gameObject, false);
		NGUITools.SetActive(btnList[Select.Cancel].transform.gameObject, false);
		switch (select) {
		case Select.Ok:
			NGUITools.SetActive(btnList[Select.Ok].transform.gameObject, true);
			break;
		case Select.Cancel:
			NGUITools.SetActive(btnList[Select.Cancel].transform.gameObject, true);
			break;
		}
	}
}
