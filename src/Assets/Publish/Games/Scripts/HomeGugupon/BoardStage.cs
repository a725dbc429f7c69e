/*
 * Shows a stage-entry board with Play and Cancel buttons, filling its labels from the stage
 * manager and the player's network stats. The owner calls Init to supply the two follow-up
 * actions, OpenBoard to populate and animate the board in, and UIControl to drive it by keyboard.
 * Both cancel paths go through CloseBoard.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoardStage : MonoBehaviour {

	private StageManager stageManager;
	private AudioManager audioManager;

	/// <summary>
	/// Keyed by role so the keyboard handler and ResetSelectColor reach each button directly; both
	/// entries are filled in Awake.
	/// </summary>
	private Dictionary<Select, UIButton> btnList = new Dictionary<Select, UIButton>();
	private Select select;

	private UILabel ui_stagenum;
	private UILabel ui_stagename;
	private UILabel ui_stage_myscore;
	private UILabel ui_stage_worldscore;
	private UILabel ui_stagedescribe;
	private UILabel ui_passpersent;
	private SetBossPhoto bossPhoto;

	private enum Select {
		Ok,
		Cancel
	}

	private System.Action actionGoConnectToPlayStage;
	private System.Action actionGoMainMap;

	private ShowBoardTween showBoardTween;

	/// <summary>
	/// Each lookup uses a fixed child path under "front/"; a renamed child makes Find return null
	/// and the .gameObject access throw.
	/// </summary>
	private void Awake() {
		stageManager = GameObject.Find("/StageManager").GetComponent<StageManager>();
		audioManager = GameObject.Find("/AudioManager").GetComponent<AudioManager>();

		string prefix = "front/";
		btnList[Select.Ok] = transform.Find(prefix + "btn_play_cost_energy").gameObject.GetComponent<UIButton>();
		btnList[Select.Cancel] = transform.Find(prefix + "btn_cancel").gameObject.GetComponent<UIButton>();
		ui_stagenum = transform.Find(prefix + "txt_stagenum").gameObject.GetComponent<UILabel>();
		ui_stagename = transform.Find(prefix + "txt_stagename").gameObject.GetComponent<UILabel>();
		ui_stage_myscore = transform.Find(prefix + "txt_stage_myscore").gameObject.GetComponent<UILabel>();
		ui_stage_worldscore = transform.Find(prefix + "txt_stage_worldscore").gameObject.GetComponent<UILabel>();
		ui_stagedescribe = transform.Find(prefix + "txt_stagedescribe").gameObject.GetComponent<UILabel>();
		ui_passpersent = transform.Find(prefix + "PassTag/txt_num_pass").gameObject.GetComponent<UILabel>();
		bossPhoto = transform.Find(prefix + "photo").gameObject.GetComponent<SetBossPhoto>();

		showBoardTween = GetComponent<ShowBoardTween>();
	}
	
	void Start () {
		ResetSelectColor();
	}

	/// <summary>
	/// Must run before UIControl acts, because both actions are invoked without null checks.
	/// </summary>
	public void Init (System.Action funGoConnectToPlayStage, System.Action funGoMainMap) {
		actionGoConnectToPlayStage = funGoConnectToPlayStage;
		actionGoMainMap = funGoMainMap;
	}

	public void UIControl() {
		// All input is ignored while the open or close animation plays.
		if (showBoardTween.IsPlaying) return;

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
			CloseBoard(actionGoMainMap);
		}

		if (MyInput.GetOkByKey()) {
			switch (select) {
			case Select.Ok:
				actionGoConnectToPlayStage();
				break;
			case Select.Cancel:
				CloseBoard(actionGoMainMap);
				break;
			}
		}
	}

	/// <summary>
	/// Only left and right flip the selection; up and down still play the hover sound but leave it
	/// unchanged.
	/// </summary>
	private void ChangeType(string arrow) {
		audioManager.PlaySound(SoundID.MouseHover);
		switch (arrow) {
		case "left":
		case "right":
			if (select == Select.Ok) select = Select.Cancel;
			else if (select == Select.Cancel) select = Select.Ok;
			break;
		}
		ResetSelectColor();
	}

	/// <summary>
	/// Both sprites are reset to plain first, then the selected one gets its "_on" variant, so
	/// exactly one looks highlighted.
	/// </summary>
	private void ResetSelectColor() {
		btnList[Select.Ok].normalSprite = "btn_stage_board_ok";
		btnList[Select.Cancel].normalSprite = "btn_stage_board_cancel";
		switch (select) {
		case Select.Ok:
			btnList[Select.Ok].normalSprite = "btn_stage_board_ok_on";
			break;
		case Select.Cancel:
			btnList[Select.Cancel].normalSprite = "btn_stage_board_cancel_on";
			break;
		}
	}

	public void OpenBoard() {
		// Every opening starts with Play selected.
		select = Select.Ok;
		ResetSelectColor();

		string stageName = string.Empty;
		string stageDescribe = string.Empty;
		int bossID = 0;
		int[] stageTable = new int[128];
		stageManager.FindStageInfo(PlayMode.Stage, PlayerManager.playStageNum, ref stageName, ref stageDescribe, ref bossID, ref stageTable);

		ui_stagenum.text = "第" + PlayerManager.playStageNum.ToString() + "关";
		ui_stagename.text = stageName;
		ui_stagedescribe.text = stageDescribe;
		ui_stage_myscore.text = PlayerManager.netInfo.find_myscore.ToString();
		ui_stage_worldscore.text = PlayerManager.netInfo.find_worldscore.ToString();

		// Integer division truncates: 3 passes of 8 tries gives 300 / 8 = 37, shown as "37%"; zero
		// tries shows "0%" instead of dividing by zero.
		int persentPass = (PlayerManager.netInfo.find_try > 0) ? PlayerManager.netInfo.find_pass * 100 / PlayerManager.netInfo.find_try : 0;
		ui_passpersent.text = persentPass.ToString() + "%";
		bossPhoto.SetBossID(bossID);
		showBoardTween.PlayOpen(()=>{});
	}

	/// <summary>
	/// The action runs from PlayClose's callback, not immediately.
	/// </summary>
	void CloseBoard(System.Action actionAfterClose) {
		showBoardTween.PlayClose(()=>{
			actionAfterClose.Invoke();
		});
	}
}
