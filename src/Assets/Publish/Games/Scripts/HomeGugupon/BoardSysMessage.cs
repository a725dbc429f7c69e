/*
 * Switches between a waiting panel and a message panel with an OK button, and reports confirmation
 * through the callback given to Init.
 */
using UnityEngine;

public class BoardSysMessage : MonoBehaviour {

	private GameObject panelWaiting;
	private GameObject panelMessage;
	private UILabel uiMessage;
	private System.Action OnClickOK;
	private GameObject btn_ok;

	void Awake () {
		// Only direct children are searched here, and for PanelMessage only its direct children;
		// the names must match exactly.
		foreach (Transform tr_parent in transform) {
			if (tr_parent.gameObject.name == "PanelMessage") {
				panelMessage = tr_parent.gameObject;
				foreach (Transform tr_child in tr_parent) {
					if (tr_child.gameObject.name == "txt_message") {
						uiMessage = tr_child.gameObject.GetComponent<UILabel>();
					}
					else if (tr_child.gameObject.name == "btn_ok") {
						btn_ok = tr_child.gameObject;
					}
				}
			}
			else if (tr_parent.gameObject.name == "PanelLogin") {
				panelWaiting = tr_parent.gameObject;
			}
		}
		UIEventListener.Get(btn_ok).onClick = ButtonClick;
		NGUITools.SetActive(panelWaiting, false);
		NGUITools.SetActive(panelMessage, false);
	}

	void Start () {
	
	}

	/// <summary>
	/// Init must come before any confirm, since UIControl and ButtonClick call OnClickOK without a
	/// null check.
	/// </summary>
	public void Init(System.Action onClickOK, string message) {
		OnClickOK = onClickOK;
		if (uiMessage != null) {uiMessage.text = message;}
		NGUITools.SetActive(panelWaiting, false);
		NGUITools.SetActive(panelMessage, true);
	}

	public void OpenBoard() {
		// This toggles the whole board, and the panel states set by Init or Wait stay as they
		// were.
		NGUITools.SetActive(transform.gameObject, true);
	}

	public void CloseBoard() {
		NGUITools.SetActive(transform.gameObject, false);
	}

	public void Wait() {
		NGUITools.SetActive(panelWaiting, true);
		NGUITools.SetActive(panelMessage, false);
	}

	public void UIControl() {
		// While Wait has hidden the message panel, keys are ignored; otherwise Escape, Backspace
		// and OK all confirm.
		if (NGUITools.GetActive(panelMessage)) {
			if (Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(KeyCode.Escape)) {
				OnClickOK();
			}

			if (MyInput.GetOkByKey()) {
				OnClickOK();
			}
		}
	}

	private void ButtonClick(GameObject button) {
		switch (button.name) {
		case "btn_ok":
			OnClickOK();
			break;
		}
	}
}
