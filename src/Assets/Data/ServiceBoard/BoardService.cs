/*
 * Shows a service board that displays the player's pid from PlayerManager.netInfo, with Cancel as
 * its only control. OpenBoard fills the label and plays the open tween. UIControl ignores input
 * while a tween plays. Escape, Backspace or the OK key close the board and run the Init callback
 * once the close tween ends.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BoardService : MonoBehaviour {

  enum Select
  {
		Cancel
	}

  Select select = Select.Cancel;
  private AudioManager audioManager;

	Dictionary<Select, UIButton> btnList = new Dictionary<Select, UIButton>();

  Action actionGoMainMap;
  UILabel player_pid;
  private ShowBoardTween showBoardTween;

  void Awake() {
    audioManager = GameObject.Find("/AudioManager").GetComponent<AudioManager>();

    string path = "/UI Root/Camera/Panel/board_service/front/";
    btnList[Select.Cancel] = GameObject.Find(path + "btn_cancel").GetComponent<UIButton>();
    player_pid = GameObject.Find(path + "txt_player_pid").GetComponent<UILabel>();

    showBoardTween = GetComponent<ShowBoardTween>();
  }
  
  void Start() {
  }
  
  public void Init(Action funGoMainMap) {
    this.actionGoMainMap = funGoMainMap;
	}

  public void OpenBoard() {
    select = Select.Cancel;
    player_pid.text = PlayerManager.netInfo.pid.ToString();

    showBoardTween.PlayOpen(() => {
    });
  }

  /// <summary>
  /// The callback is deferred to the tween's completion handler.
  /// </summary>
  private void CloseBoard(Action actionAfterClose) {
    showBoardTween.PlayClose(() => {
      actionAfterClose();
		});
  }

  public void UIControl() {
    if(showBoardTween.IsPlaying) {
      return;
    }
    
    // Arrow keys are read here but have no effect on this board.
    string arrow = MyInput.GetArrowKeyName();
    switch(arrow) {
      case NewInput.UP: case NewInput.LEFT:
			case NewInput.DOWN: case NewInput.RIGHT:
				break;
		}

    if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Backspace)) {
			CloseBoard(actionGoMainMap);
		}

    if(MyInput.GetOkByKey()) {
      switch(select) {
        case Select.Cancel:
          CloseBoard(actionGoMainMap);
          break;
      }
    }
  }
}
