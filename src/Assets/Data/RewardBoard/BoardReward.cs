/*
 * Shows the end-of-play reward board in one of three layouts: energy only for VsAI play, stage
 * completed when netInfo.earnDiamond is above zero, and mission completed otherwise. OpenBoard
 * first calls initByMode, which hides all layouts, shows the chosen one and looks up its labels
 * and OK button by scene path. OpenBoard then fills those labels with the earned amounts and
 * scores. The OK key, Escape, Backspace or the OK button run the callback from Init straight away,
 * with no close tween.
 */
using UnityEngine;
using System;

public class BoardReward : MonoBehaviour {
  private Action actionGoMainMap;

  private GameObject diamond_and_energy;
  private GameObject energy_only;
  private GameObject stage_completed;
  private GameObject mission_completed;
	private UIButton btn_ok;

	private GameObject tag_newrecord;
  private UILabel num_nowscore;
  private UILabel num_myrecord;
  private UILabel num_worldrecord;
  private UILabel num_diamond;
  private UILabel num_energy;

  void Awake() {
  }
  
  void Start() {
	}

	/// <summary>
	/// While a new-record tag has been found, its sprite is picked at random each frame from two
	/// images, which makes it flicker.
	/// </summary>
	void Update() {
		if(tag_newrecord != null) {
			tag_newrecord.GetComponent<UISprite>().spriteName = UnityEngine.Random.Range(0, 2) == 0 ? "new_record-01": "new_record-02";
		}
	}

  public void Init(Action funGoMainMap) {
    this.actionGoMainMap = funGoMainMap;
	}

  public void UIControl() {
    if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Backspace)) {
      actionGoMainMap();
    }

    if(MyInput.GetOkByKey()) {
      actionGoMainMap();
    }
  }

  private void ButtonClick(GameObject button) {
    switch(button.name) {
      case "btn_reward_ok":
          actionGoMainMap();
      break;
    }
  }

  public void OpenBoard(int earnDiamond, int earnEnergy) {
  	initByMode();

    // Tests the same conditions as initByMode, so each branch writes only to labels found for the
    // layout that is shown. The two non-VsAI branches differ only in the diamond label, which
    // initByMode does not look up for the mission layout.
    if(PlayerManager.playMode == PlayMode.VsAI) {
	    num_energy.text = earnEnergy.ToString();
    } else {
	    if(PlayerManager.netInfo.earnDiamond > 0) {
				// This sets only the tag's visibility; Update keeps changing its sprite either
				// way.
				NGUITools.SetActive(tag_newrecord, PlayerManager.isNewScoreRecord);
		    num_nowscore.text = PlayerManager.playStageScore.ToString();
		    num_myrecord.text = PlayerManager.netInfo.find_myscore.ToString();
		    num_worldrecord.text = PlayerManager.netInfo.find_worldscore.ToString();
		    num_diamond.text = earnDiamond.ToString();
		    num_energy.text = earnEnergy.ToString();
	    } else {
				NGUITools.SetActive(tag_newrecord, PlayerManager.isNewScoreRecord);
		    num_nowscore.text = PlayerManager.playStageScore.ToString();
		    num_myrecord.text = PlayerManager.netInfo.find_myscore.ToString();
		    num_worldrecord.text = PlayerManager.netInfo.find_worldscore.ToString();
		    num_energy.text = earnEnergy.ToString();
	    }
    }
	}

	/// <summary>
	/// Runs on every OpenBoard and finds the widgets again each time, because the layout can differ
	/// between opens. GameObject.Find returns only active objects, so each layout is activated
	/// before its children are looked up.
	/// </summary>
	private void initByMode() {
    string path = "/UI Root/Camera/panel/board_reward/";
    diamond_and_energy = GameObject.Find(path + "diamond_and_energy");
    energy_only = GameObject.Find(path + "energy_only");
    stage_completed = GameObject.Find(path + "stage_completed");
    mission_completed = GameObject.Find(path + "mission_completed");

  	NGUITools.SetActive(diamond_and_energy, false);
  	NGUITools.SetActive(energy_only, false);
  	NGUITools.SetActive(stage_completed, false);
  	NGUITools.SetActive(mission_completed, false);

    if(PlayerManager.playMode == PlayMode.VsAI) {
	  	NGUITools.SetActive(energy_only, true);
	  	path += "energy_only/";
			num_energy = GameObject.Find(path + "txt_num_energy").GetComponent<UILabel>();
			btn_ok = GameObject.Find(path + "btn_reward_ok").GetComponent<UIButton>();
    } else {
	    if(PlayerManager.netInfo.earnDiamond > 0) {
		  	NGUITools.SetActive(stage_completed, true);
		  	path += "stage_completed/";

      tag_newrecord = GameObject.Find(path + "tag_newrecord");
      num_nowscore = GameObject.Find(path + "txt_stage_nowscore").GetComponent<UILabel>();
      num_myrecord = GameObject.Find(path + "txt_stage_myrecord").GetComponent<UILabel>();
      num_worldrecord = GameObject.Find(path + "txt_stage_worldrecord").GetComponent<UILabel>();
      num_diamond = GameObject.Find(path + "txt_num_diamond").GetComponent<UILabel>();
      num_energy = GameObject.Find(path + "txt_num_energy").GetComponent<UILabel>();
			btn_ok = GameObject.Find(path + "btn_reward_ok").GetComponent<UIButton>();
	    } else {
		  	NGUITools.SetActive(mission_completed, true);
		  	path += "mission_completed/";

      tag_newrecord = GameObject.Find(path + "tag_newrecord");
      num_nowscore = GameObject.Find(path + "txt_stage_nowscore").GetComponent<UILabel>();
      num_myrecord = GameObject.Find(path + "txt_stage_myrecord").GetComponent<UILabel>();
      num_worldrecord = GameObject.Find(path + "txt_stage_worldrecord").GetComponent<UILabel>();
      num_energy = GameObject.Find(path + "txt_num_energy").GetComponent<UILabel>();
			btn_ok = GameObject.Find(path + "btn_reward_ok").GetComponent<UIButton>();
	    }
    }
		// Assigning onClick replaces any earlier handler, so reopening the board does not stack
		// click handlers.
		UIEventListener.Get(btn_ok.transform.gameObject).onClick = ButtonClick;
	}
}
