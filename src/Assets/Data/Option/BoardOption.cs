/*
 * Runs the options board, where one setting button shows the combined music and sound state and
 * left/right steps cycle through the four on/off combinations. Awake finds the buttons by absolute
 * scene path and builds two lookup tables that split each combination into a music mode and a
 * sound mode. Each step writes both modes to PlayerManager and applies them to the AudioManager,
 * and then the setting sprite is redrawn from PlayerManager. UIControl ignores input while the
 * open or close tween plays. Escape, Backspace, the OK key on Cancel, or the Cancel button close
 * the board and then run the callback given to Init.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BoardOption : MonoBehaviour {

  enum Select
  {
    Setting,
    Left,
    Right,
    Cancel
	}

  /// <summary>
  /// ChangeType steps through these four combinations by enum arithmetic, so the declaration order
  /// here is the cycle order.
  /// </summary>
  enum SettingSelect
  {
    OnOn,
    OnOff,
    OffOn,
    OffOff
	}

  Select select = Select.Cancel;
  /// <summary>
  /// This field is not initialised, so it starts at OnOn, the first member.
  /// </summary>
  SettingSelect settingSelect;

	Dictionary<Select, UIButton> btnList = new Dictionary<Select, UIButton>();

	Dictionary<SettingSelect, AudioMode> musicSetting = new Dictionary<SettingSelect, AudioMode>();
	Dictionary<SettingSelect, AudioMode> soundSetting = new Dictionary<SettingSelect, AudioMode>();
  private AudioManager audioManager;

  Action actionGoMainMap;
  private ShowBoardTween showBoardTween;

  void Awake() {
    audioManager = GameObject.Find("/AudioManager").GetComponent<AudioManager>();

    string path = "/UI Root/Camera/Panel/board_option/front/";
    btnList[Select.Setting] = GameObject.Find(path + "btn_setting").GetComponent<UIButton>();
    btnList[Select.Left] = GameObject.Find(path + "btn_left").GetComponent<UIButton>();
    btnList[Select.Right] = GameObject.Find(path + "btn_right").GetComponent<UIButton>();
    btnList[Select.Cancel] = GameObject.Find(path + "btn_cancel").GetComponent<UIButton>();

    UIEventListener.Get(btnList[Select.Left].transform.gameObject).onClick = ButtonClick;
    UIEventListener.Get(btnList[Select.Right].transform.gameObject).onClick = ButtonClick;
    UIEventListener.Get(btnList[Select.Cancel].transform.gameObject).onClick = ButtonClick;

    showBoardTween = GetComponent<ShowBoardTween>();

    //music ON
    musicSetting[SettingSelect.OnOn] = AudioMode.ON; 
    musicSetting[SettingSelect.OnOff] = AudioMode.ON; 
    musicSetting[SettingSelect.OffOn] = AudioMode.OFF; 
    musicSetting[SettingSelect.OffOff] = AudioMode.OFF; 

    //sound ON
    soundSetting[SettingSelect.OnOn] = AudioMode.ON; 
    soundSetting[SettingSelect.OnOff] = AudioMode.OFF; 
    soundSetting[SettingSelect.OffOn] = AudioMode.ON; 
    soundSetting[SettingSelect.OffOff] = AudioMode.OFF; 
  }
  
  void Start() {
    ResetSelectColor();
  }

  /// <summary>
  /// Each frame the component is enabled, this lights the left or right arrow sprite while the
  /// horizontal axis is held in that direction.
  /// </summary>
  void Update() {
    Vector2 axis = MyInput.GetAxis();
    btnList[Select.Left].normalSprite = axis.x < 0 ? "button_left_on": "button_left";
    btnList[Select.Right].normalSprite = axis.x > 0 ? "button_right_on": "button_right";
  }
  
  public void Init(Action funGoMainMap) {
    this.actionGoMainMap = funGoMainMap;
	}

  public void OpenBoard() {
    select = Select.Cancel;
    ResetSelectColor();

    showBoardTween.PlayOpen(() => {
    });
  }

  /// <summary>
  /// actionAfterClose runs only from the tween's completion callback, so the main map callback
  /// waits until the close animation ends.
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

    string arrow = MyInput.GetArrowKeyName();
    switch(arrow) {
      case NewInput.UP: case NewInput.LEFT:
			case NewInput.DOWN: case NewInput.RIGHT:
					PlayerManager.hasKeyControl = true;
			  	ChangeType(arrow);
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

  private void ButtonClick(GameObject button) {
    switch(button.name) {
      case "btn_left":
       		ChangeType(NewInput.LEFT);
      break;

			case "btn_right":
       		ChangeType(NewInput.RIGHT);
      break;

      case "btn_cancel":
          CloseBoard(actionGoMainMap);
      break;
    }
  }

	private void ChangeType(string arrow) {
    audioManager.PlaySound(SoundID.MouseHover);

		switch(arrow) {
			case NewInput.LEFT:
		    	// Left steps back one combination and wraps from OnOn to OffOff. Right steps
		    	// forward and wraps from OffOff to OnOn. For example, OnOff with right becomes
		    	// OffOn, which gives music OFF and sound ON.
		    	if(settingSelect == SettingSelect.OnOn) {
		    		settingSelect = SettingSelect.OffOff;        		
		    	} else {
		    		settingSelect = settingSelect - 1;        		
		    	}
          switchAudioSetting();
			break;
			case NewInput.RIGHT:
		    	if(settingSelect == SettingSelect.OffOff) {
		    		settingSelect = SettingSelect.OnOn;        		
		    	} else {
		    		settingSelect = settingSelect + 1;        		
		    	}
          switchAudioSetting();
			break;
		}

    ResetSelectColor();
	}

	/// <summary>
	/// The setting sprite is chosen from PlayerManager's current modes, with one of four images for
	/// each music/sound on/off pair.
	/// </summary>
	private void ResetSelectColor() {
    string img;
    if(PlayerManager.musicMode == AudioMode.ON) {
    	if(PlayerManager.soundMode == AudioMode.ON) {
	    	img = "option_Button-01";
    	} else {
	    	img = "option_Button-02";
    	}
    } else {
    	if(PlayerManager.soundMode == AudioMode.ON) {
	    	img = "option_Button-03";
    	} else {
	    	img = "option_Button-04";
    	}
    }
    btnList[Select.Setting].normalSprite = img;

    btnList[Select.Cancel].normalSprite = "btn_stage_board_cancel";

		switch(select) {
      case Select.Cancel:
        btnList[Select.Cancel].normalSprite = "btn_stage_board_cancel_on";
      break;
		}
	}

  /// <summary>
  /// Looks up both halves of the current combination, stores them in PlayerManager and pushes them
  /// to the AudioManager.
  /// </summary>
  private void switchAudioSetting() {
    PlayerManager.musicMode = musicSetting[settingSelect];
    PlayerManager.soundMode = soundSetting[settingSelect];

    audioManager.SetMusicMode(PlayerManager.musicMode);
    audioManager.SetSoundMode(PlayerManager.soundMode);
    audioManager.PlaySound(SoundID.MouseHover);
  }
}
