/*
 * Drives a two-button confirm board that works with NGUI clicks and with the keyboard through
 * UIControl, which the owner calls each frame. OpenBoard stores the OK and Cancel callbacks and
 * resets the highlight to Cancel. Arrow keys move the highlight, the OK key runs the highlighted
 * callback, and Escape or Backspace runs Cancel. ResetSelectColor keeps the button sprites in step
 * with the select field.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BoardOkCancel : MonoBehaviour {

  enum Select
  {
    Ok,
		Cancel
	}

  /// <summary>
  /// Starts on Cancel, and OpenBoard sets it back to Cancel on every open.
  /// </summary>
  Select select = Select.Cancel;
  private AudioManager audioManager;

	Dictionary<Select, UIButton> btnList = new Dictionary<Select, UIButton>();

  void Awake() {
    audioManager = GameObject.Find("/AudioManager").GetComponent<AudioManager>();

    // Child objects named btn_ok and btn_cancel must both exist under this object, because the
    // listener lines below index both keys and would throw without them.
    foreach(Transform btn in transform) {
      if(btn.gameObject.name == "btn_ok") {
        btnList[Select.Ok] = btn.gameObject.GetComponent<UIButton> ();
      } else if(btn.gameObject.name == "btn_cancel") {
        btnList[Select.Cancel] = btn.gameObject.GetComponent<UIButton> ();
      }
    }
    
    UIEventListener.Get(btnList[Select.Ok].transform.gameObject).onClick = ButtonClick;
    UIEventListener.Get(btnList[Select.Cancel].transform.gameObject).onClick = ButtonClick;
  }

  /// <summary>
  /// These are set only by OpenBoard, so OpenBoard has to run before UIControl or a click invokes
  /// them.
  /// </summary>
  Action OnClickOK;
  Action OnClickCancel;


  public void OpenBoard(Action onClickOK, Action onClickCancel) {
    OnClickOK = onClickOK;
    OnClickCancel = onClickCancel;

    select = Select.Cancel;
    ResetSelectColor();
  }

  public void UIControl() {
    string arrow = MyInput.GetArrowKeyName();
    switch(arrow) {
      case NewInput.UP: case NewInput.LEFT:
			case NewInput.DOWN: case NewInput.RIGHT:
					PlayerManager.hasKeyControl = true;
			  	ChangeType(arrow);
				break;
		}

    if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Backspace)) {
      OnClickCancel();
    }

    if(MyInput.GetOkByKey()) {
      switch(select) {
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
    switch(button.name) {
      case "btn_ok":
        OnClickOK();
        break;
      case "btn_cancel":
        OnClickCancel();
        break;

    }
  }

	/// <summary>
	/// Only left and right flip the selection. Up and down still play the hover sound and repaint,
	/// but the selection stays the same.
	/// </summary>
	private void ChangeType(string arrow) {
    audioManager.PlaySound(SoundID.MouseHover);

		switch(arrow) {
			case NewInput.LEFT:
      case NewInput.RIGHT:
          if(select == Select.Cancel) {
            select = Select.Ok;              
          } else {
            select = Select.Cancel;              
          }
			break;
		}

    ResetSelectColor();
	}
  /// <summary>
  /// Both buttons are first reset to their plain sprite, and then the selected one gets its _on
  /// sprite, so exactly one button is lit.
  /// </summary>
  private void ResetSelectColor() {
    btnList[Select.Ok].normalSprite = "btn_stage_board_ok";
    btnList[Select.Cancel].normalSprite = "btn_stage_board_cancel";

		switch(select) {
			case Select.Ok:
        btnList[Select.Ok].normalSprite = "btn_stage_board_ok_on";
	  	break;
			case Select.Cancel:
        btnList[Select.Cancel].normalSprite = "btn_stage_board_cancel_on";
      break;
		}
	}
}
