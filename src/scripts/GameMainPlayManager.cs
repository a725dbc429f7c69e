/*
 * Runs the in-game UI around the play table. Awake looks up scene objects once by hierarchy path,
 * and Update then routes keyboard, button and server events to one open board at a time. Each
 * frame, input goes to the active system board (message, quit alert, undo alert or shop); if none
 * is open, it goes to the reward board, the any-key prompt or the main menu controls. Game
 * outcomes arrive through OnClear and OnDead, which either send a result request to the server or
 * play the lose animation locally. Server replies come back through On_S2C and lead to the win
 * animation and reward board, the pay-to-undo path, or an error message. Leaving the scene goes
 * through GoStageGugupon, which fades to black before loading.
 */
using UnityEngine;

public class GameMainPlayManager : MonoBehaviour
{
	AudioManager audioManager;
	
	losePlayResult playLoseResult;
	winPlayResult playWinResult;
	PlayAnimatCombo playAnimatCombo;
	PlayFadeInOut panelBlack;
	table gameTable;
	
	GameObject ui_stage;
	GameObject ui_battle1;
	GameObject board_battle1_player;
	GameObject board_battle1_ai;
	GameObject board_battle1_1;
	GameObject board_battle1_2;
	
	GameObject boardReward;
	GameObject boardShop;
	
	UILabel stageNum;
	UILabel stageName;
	UILabel stageScore;
	UILabel time_h;
	UILabel time_m;
	UILabel time_s;
	/// <summary>
	/// Starts at -1 so that the first SetTime call, whose floored seconds are 0 or more, never
	/// takes the early return and always fills the clock labels.
	/// </summary>
	int playTimeSecs = -1;
	
	UILabel uiVsAI_Count1;
	UILabel uiVsAI_Count2;
	UILabel uiBattle2_Count1;
	UILabel uiBattle2_Count2;

	GameObject txt_anykey;
	/// <summary>
	/// Set by OpenAnyKey after a VsAI loss; while true, UIControlMain flashes the prompt and any
	/// key leaves the scene.
	/// </summary>
	bool isWaitAnyKey;
	
	/// <summary>
	/// One flash cycle shows the prompt for the first 1 s, hides it until 1.5 s, then restarts.
	/// </summary>
	const float showTime = 1f;
	const float hideTime = 1.500f;
	
	/// <summary>
	/// Start of the current flash cycle; it stays 0 until UITextFlash resets it, so the first call
	/// lands in the reset branch whenever Time.time already exceeds 1.5 s.
	/// </summary>
	float baseTime;
	
	UIButton ubQuit;
	UIButton ubUndo;
	
	SetBossPhoto setBossPhoto;
	GameObject photoMy;
	
	/// <summary>
	/// None means the menu is not focused; Alert is set while a confirmation board is open, so no
	/// button is highlighted.
	/// </summary>
	Select select;
	
	float startTime;
	
	int count_P1;
	int count_P2;
	enum Select
	{
		None = 0,
		Quit = 1,
		Undo = 2,
		Alert = 3
	}

	
	GameObject tableCursor;
	GameObject boardQuitAlert;
	GameObject boardUndoAlert;
	GameObject boardSysMessage;
	
	/// <summary>
	/// Any path that finds nothing makes the chained GetComponent call throw, so the scene
	/// hierarchy must match these names exactly.
	/// </summary>
	void Awake()
	{
		GameObject[] btns = GameObject.FindGameObjectsWithTag("Button");
    	foreach(GameObject element in btns)
    	{
			// Assigns rather than adds, so any earlier onClick handler on every object tagged
			// Button is replaced; ButtonClick ignores names it does not know.
			UIEventListener.Get(element).onClick = ButtonClick;
    	}
		audioManager = GameObject.Find("AudioManager").GetComponent<AudioManager>();
		panelBlack = GameObject.Find("/UI Root/Camera/PanelBlack").GetComponent<PlayFadeInOut>();
		gameTable = GameObject.Find("/mainTable").GetComponent<table>();
		
		string prefix = "/UI Root/Camera/panel/";
		ubQuit = GameObject.Find(prefix + "btn_game_quit").GetComponent<UIButton>();
		ubUndo = GameObject.Find(prefix + "btn_undo").GetComponent<UIButton>();
		NGUITools.SetActive(ubUndo.transform.gameObject, false);
		txt_anykey = GameObject.Find(prefix + "txt_anykey");
		
		board_battle1_player = GameObject.Find(prefix + "ui_stage/board_player");
		board_battle1_ai = GameObject.Find(prefix + "ui_stage/board_ai");
		board_battle1_1 = GameObject.Find(prefix + "ui_stage/board_1");
		board_battle1_2 = GameObject.Find(prefix + "ui_stage/board_2");
		boardReward = GameObject.Find(prefix + "board_reward");
		boardShop = GameObject.Find(prefix + "board_shop");
		
		ui_stage = GameObject.Find(prefix + "ui_stage");
		ui_battle1 = GameObject.Find(prefix + "ui_battle1");
		stageNum = GameObject.Find(prefix + "ui_stage/txt_stagenum").GetComponent<UILabel>();
		stageName = GameObject.Find(prefix + "ui_stage/txt_stagename").GetComponent<UILabel>();
		stageScore = GameObject.Find(prefix + "ui_stage/txt_stagescore").GetComponent<UILabel>();
		time_h = GameObject.Find(prefix + "ui_stage/txt_time_h").GetComponent<UILabel>();
		time_m = GameObject.Find(prefix + "ui_stage/txt_time_m").GetComponent<UILabel>();
		time_s = GameObject.Find(prefix + "ui_stage/txt_time_s").GetComponent<UILabel>();

		uiVsAI_Count1 = GameObject.Find(prefix + "ui_battle1/txt_count_1").GetComponent<UILabel>();
		uiVsAI_Count2 = GameObject.Find(prefix + "ui_battle1/txt_count_2").GetComponent<UILabel>();
		
		tableCursor = GameObject.Find("/mainTable/cursor_up");
		setBossPhoto = GameObject.Find(prefix + "PhotoBoss").GetComponent<SetBossPhoto>();
		photoMy = GameObject.Find(prefix + "PhotoMy");
		
		playLoseResult = GameObject.Find("/PlayAnimatLose").GetComponent<losePlayResult>();
		playWinResult = GameObject.Find("/PlayAnimatWin").GetComponent<winPlayResult>();
		playAnimatCombo = GameObject.Find("/PlayAnimatCombo").GetComponent<PlayAnimatCombo>();
		
		boardQuitAlert = GameObject.Find(prefix + "BoardQuitAlert");
		boardUndoAlert = GameObject.Find(prefix + "BoardUndoAlert");
		boardSysMessage = GameObject.Find("UI Root/Camera/BoardSysMessage");
		
		// Server replies are delivered to On_S2C as action-name strings.
		NetInfo.SetConnectEndFunction(On_S2C);
		isWaitAnyKey = false;
		NGUITools.SetActive(txt_anykey, false);
		// The clock counts from this moment, so the SetTime call right after shows 00:00:00.
		startTime = Time.time;
		SetTime();
	}
	
	// Use this for initialization
	void Start () 
	{
		panelBlack.PlayFadeIn();
		// The reward board leaves the scene when it is done, and the shop returns to the undo
		// offer.
		boardReward.GetComponent<BoardReward>().Init(GoStageGugupon);
		boardShop.GetComponent<BoardShop>().Init(ShowUndoSureMessage);
		
		ResetSelectColor();
		PlayGameMusic();
		photoMy.GetComponent<ShowUrlImage>().Show(PlayerManager.netInfo.loginphotoUrl);
		SetStageScore(0);
		
		// Starts with every system board and the reward board hidden, so Update falls through to
		// UIControlMain.
		SetSysBoardVisible(null);
		SetBoardVisible(null);
			
		InitUI();
	}

	
	private void PlayGameMusic()
	{
		// Picks one of four tracks by attempt count; for example, find_try 5 gives 1 and
		// PlayMusic2. A negative count gives a negative remainder in C# and falls to PlayMusic4.
		switch(PlayerManager.netInfo.find_try % 4)
		{
		case 0:
			PlayMusic(BGMID.PlayMusic);
			break;
		case 1:
			PlayMusic(BGMID.PlayMusic2);
			break;
		case 2:
			PlayMusic(BGMID.PlayMusic3);
			break;
		default:
			PlayMusic(BGMID.PlayMusic4);
			break;
		}
	}
	// Update is called once per frame
	void Update () 
	{
		// All input is ignored while the black panel is fading.
		if (panelBlack.isPlaying)
			return;
		
		// If several boards were active, GetSysBoardVisible's fixed order decides which one gets
		// input.
		GameObject sys = GetSysBoardVisible();
		
		if (sys == boardQuitAlert)
			boardQuitAlert.GetComponent<BoardOkCancel>().UIControl();
		else if (sys == boardUndoAlert)
			boardUndoAlert.GetComponent<BoardUndo>().UIControl();
		else if (sys == boardSysMessage)
			boardSysMessage.GetComponent<BoardSysMessage>().UIControl();
		else if (sys == boardShop)
			boardShop.GetComponent<BoardShop>().UIControl();
		else
			UIControlMain();
	}
	
	private void UIControlMain()
	{
		// The reward board takes precedence, then the any-key wait, and only then arrow
		// navigation, which needs the menu focused.
		GameObject board = GetBoardVisible();
		
		if (board == boardReward)
			boardReward.GetComponent<BoardReward>().UIControl();
		else if (isWaitAnyKey)
			UITextFlash();
		else if (IsMenu())
		{
			string arrowKey = MyInput.GetArrowKeyName();
			switch(arrowKey)
			{
			case "up":
			case "left":
			case "down":
			case "right":
				PlayerManager.hasKeyControl = true;
				ChangeType(arrowKey);
				break;
			}
		}
		
		// Runs whatever branch was taken above, so Escape or Backspace can request the quit alert
		// even over the reward board; ShowQuitSureMessage ignores it unless the table is playing.
		if(Input.GetKeyDown(KeyCode.Backspace) 
            || Input.GetKeyDown(KeyCode.Escape)
            )	ShowQuitSureMessage();
		else if (Input.GetKeyDown(KeyCode.JoystickButton1))
            SwitchMenu();
		
		// Acts on the current selection; None and Alert do nothing here.
		if(MyInput.GetOkByKey())
		{
			if (select == Select.Quit)
				ShowQuitSureMessage();
			else if (select == Select.Undo)
				GoUndoTest();
		}
		
	}
	
	private void UITextFlash()
	{
		// Example: with baseTime 10, time 10.4 shows the prompt, 11.2 hides it, and 11.6 resets
		// baseTime so the next frame shows it again.
		float elapsed = Time.time - baseTime;
		if(elapsed < showTime)
			NGUITools.SetActive(txt_anykey, true);
		else if (elapsed < hideTime)
			NGUITools.SetActive(txt_anykey, false);
		else
			baseTime = Time.time;
		
		if (MyInput.GetAnyKey())
			GoStageGugupon();
	}
	
	private void ShowQuitSureMessage()
	{
		// The quit alert is only offered while the table reports play in progress.
		if (!gameTable.isPlay) return;
		tableCursor.GetComponent<MoveSmooth>().StartMove(ubQuit.transform.position);
		
		SetSysBoardVisible(boardQuitAlert);
		// OK leaves the scene; cancel closes the alert and restores play through GoBackGame.
		boardQuitAlert.GetComponent<BoardOkCancel>().OpenBoard(GoStageGugupon, GoBackGame);		
		
		select = Select.Alert;
		ResetSelectColor();
	}
	
	private void ShowUndoSureMessage()
	{
		SetSysBoardVisible(boardUndoAlert);
		// Paying routes to CheckPayDiamondAndContinue; declining leaves the scene.
		boardUndoAlert.GetComponent<BoardUndo>().OpenBoard(CheckPayDiamondAndContinue, GoStageGugupon);		
		
		select = Select.Alert;
		ResetSelectColor();
	}
	
	private void GoBoardShop()
	{
		audioManager.PlaySound(SoundID.MouseClick);
		// Showing the shop hides every other system board, including the undo alert that opened
		// it.
		SetSysBoardVisible(boardShop);
		boardShop.GetComponent<BoardShop>().OpenBoard();
	}
	
	private void ShowErrorMessage(string message)
	{
		SetSysBoardVisible(boardSysMessage);
		// Init has to come first so that the board has its close callback and text before it
		// opens.
		boardSysMessage.GetComponent<BoardSysMessage>().Init(GoCloseSysMessage, Code2Message(message));
		boardSysMessage.GetComponent<BoardSysMessage>().OpenBoard();
	}
	
	private void GoCloseSysMessage()
	{
		audioManager.PlaySound(SoundID.MouseClick);
		SetSysBoardVisible(null);
	}
	
	private void ShowWaiting()
	{
		boardSysMessage.GetComponent<BoardSysMessage>().Wait();
	}
	
	
	
	/// <summary>
	/// Maps only the two connection codes to fixed text; any other string, including messages
	/// already in readable form, is returned unchanged.
	/// </summary>
	private string Code2Message(string code)
	{
		if (code == "S2C_Error")
			return "游戏登入失败";
		else if (code == "SocketError")
			return "游戏连线失败";
		else
			return code;
	}
	
	
	
	
	
	#region Socket
	/// <summary>
	/// Action names not listed here are ignored.
	/// </summary>
	private void On_S2C(string act)
	{
		switch (act)
		{
		case "S2C_Stage_Result":
			ShowWinStage();
			break;
		case "S2C_Stage_Undo":
			// The server's ok flag decides whether the undo was granted; the diamonds are checked
			// on the server, not only by the local check before the request.
			if (PlayerManager.netInfo.ok == 1)
				GoPayDiamondAndContinue();
			else
				ShowErrorMessage("钻石不足");
			break;
		case "S2C_Vs_Result":
			ShowWinEnergy();
			break;
		case "S2C_Payment":
			// After a payment the shop closes and runs CheckPayDiamondAndContinue again, so the
			// new balance either sends the undo request or reopens the shop.
			boardShop.GetComponent<BoardShop>().CloseBoard(CheckPayDiamondAndContinue);
			break;
		case "S2C_Error":
			// Shows the error code in hex; for example, 255 becomes 0XFF.
			ShowErrorMessage("进入关卡发生错误(0X" + PlayerManager.netInfo.errorCode.ToString("X") + ")");
			break;
		case "SocketError":
			ShowErrorMessage("游戏连线失败");
			break;
		case "TimeOut":
			ShowErrorMessage("连线逾时");
			break;
		}
	}
	#endregion
		
	
	
	private void InitUI()
	{
		// Both panels are hidden first, so only the current mode's panel shows; modes other than
		// Stage and VsAI leave both hidden.
		NGUITools.SetActive(ui_stage, false);
		NGUITools.SetActive(ui_battle1, false);
		switch(PlayerManager.playMode)
		{
		case PlayMode.Stage:
			NGUITools.SetActive(ui_stage, true);
			break;
		case PlayMode.VsAI:
			NGUITools.SetActive(ui_battle1, true);
			NGUITools.SetActive(board_battle1_player, true);
			NGUITools.SetActive(board_battle1_ai, true);
			NGUITools.SetActive(board_battle1_1, false);
			NGUITools.SetActive(board_battle1_2, false);
			
			// Scores start at 0 for each VsAI game and are shown right away.
			count_P1 = 0;
			count_P2 = 0;
			uiVsAI_Count1.text = count_P1.ToString();
			uiVsAI_Count2.text = count_P2.ToString();
			break;
		}
	}
	
	public bool IsMenu()
	{
		// True for Quit, Undo and Alert alike.
		return select != Select.None;
	}
	
	public void SetBossID(int id)
	{
		setBossPhoto.SetBossID(id);
	}
	
	public void SwitchMenu()
	{
		audioManager.PlaySound(SoundID.MouseHover);
		// Toggles between None and Quit; from Undo or Alert it returns to None.
		if (select == Select.None)
			select = Select.Quit;
		else
			select = Select.None;
		ResetSelectColor();
	}
	
	public void ChangeType(string arrow)
	{
		audioManager.PlaySound(SoundID.MouseHover);
		// Only up and down swap Quit and Undo; left and right just play the sound. From None or
		// Alert nothing changes.
		switch(arrow)
		{
		case "up":
		case "down":
			if (select == Select.Quit)
				select = Select.Undo;
			else if (select == Select.Undo)
				select = Select.Quit;
			break;
		}
		ResetSelectColor();
	}
	
	private void ResetSelectColor()
	{
		// Both buttons are reset before the selected one gets its highlighted sprite, so at most
		// one is highlighted.
		ubQuit.normalSprite = "btn_game_quit";
		ubUndo.normalSprite = "btn_game_quit";
		switch(select)
		{
		case Select.Quit:
			ubQuit.normalSprite = "btn_game_quit_on";
			break;
		case Select.Undo:
			ubUndo.normalSprite = "btn_game_quit_on";
			break;
		}
	}
	
	private void SetSysBoardVisible(GameObject p)
	{
		// Activates only the board equal to p; null, or any other object, hides all four.
		NGUITools.SetActive(boardSysMessage, boardSysMessage == p);
		NGUITools.SetActive(boardQuitAlert, boardQuitAlert == p);
		NGUITools.SetActive(boardUndoAlert, boardUndoAlert == p);
		NGUITools.SetActive(boardShop, boardShop == p);
	}
	
	private GameObject GetSysBoardVisible()
	{
		// Fixed priority order when several boards are active; null means none is open.
		if (NGUITools.GetActive(boardSysMessage))
			return boardSysMessage;
		else if (NGUITools.GetActive(boardQuitAlert))
			return boardQuitAlert;
		else if (NGUITools.GetActive(boardUndoAlert))
			return boardUndoAlert;
		else if (NGUITools.GetActive(boardShop))
			return boardShop;
		return null;
	}
	
	private void SetBoardVisible(GameObject p)
	{
		NGUITools.SetActive(boardReward, boardReward == p);
	}
	
	private GameObject GetBoardVisible()
	{
		if (NGUITools.GetActive(boardReward)) return boardReward;
		return null;
	}
	
	public void SetStageNum(int num)
	{
		// Pads to two digits: 7 shows as 07, and 123 stays 123.
		stageNum.text = num.ToString("00");
	}
	
	public void SetStageName(string name)
	{
		stageName.text = name;
	}
	
	public void SetStageScore(int score)
	{
		stageScore.text = score.ToString();
	}
	
	public void SetTime()
	{
		// Callers may call this every frame; the labels change only when the whole second changes.
		// Example: 3725.6 s floors to 3725, which gives 01, 02 and 05.
		int secs = (int)Mathf.Floor(Time.time - startTime);
		if (secs == playTimeSecs) return;
		playTimeSecs = secs;
		
		int hh = playTimeSecs / 3600;
		int mm = (playTimeSecs / 60) % 60;
		int ss = playTimeSecs % 60;
		time_h.text = hh.ToString("00");
		time_m.text = mm.ToString("00");
		time_s.text = ss.ToString("00");
	}
	public int GetSecs()
	{
		// Returns the value from the last SetTime call, not the live elapsed time.
		return playTimeSecs;
	}

	public void PlayCombo(ComboMode comboMode)
	{
		playAnimatCombo.Play(comboMode);
	}
	
	public void VsAIAddCount(int playerID, int add)
	{
		// Player 0 is the human side and 1 the AI side; any other ID is ignored.
		switch(playerID)
		{
		case 0:
			count_P1 += add;
			uiVsAI_Count1.text = count_P1.ToString();
			break;
		case 1:
			count_P2 += add;
			uiVsAI_Count2.text = count_P2.ToString();
			break;
		}
	}
	
	public void OnClear()
	{
		// In Stage mode the win is only shown after the server answers with S2C_Stage_Result.
		switch (PlayerManager.playMode)
		{
		case PlayMode.Stage:
			PlayerManager.netInfo.C2S_Stage_Result();
			break;
		case PlayMode.VsAI:
			OnVsAIEnd();
			break;
		}
	}
	
	public void OnDead()
	{
		switch (PlayerManager.playMode)
		{
		// A Stage loss is handled locally, with no server request.
		case PlayMode.Stage:
			ShowLose();
			break;
		case PlayMode.VsAI:
			OnVsAIEnd();
			break;
		}
	}
	
	private void OnVsAIEnd()
	{
		// The player needs a strictly higher count; a tie such as 3 to 3 counts as a loss.
		if (count_P1 > count_P2)
			PlayerManager.netInfo.C2S_Vs_Result();
		else
			ShowLose();
	}
	
	
	private void ShowWinStage()
	{
		// Stops the music, closes the boards and clears the menu, then plays the win animation;
		// the reward check runs when the animation ends.
		audioManager.StopMusic();
		GoBackGame();
		playWinResult.Play(CheckIsHaveReward);
		
	}
	
	private void ShowWinEnergy()
	{
		audioManager.StopMusic();
		GoBackGame();
		playWinResult.Play(CheckIsHaveReward);
	}
	
	private void ShowLose()
	{
		audioManager.StopMusic();
		GoBackGame();
		// A Stage loss leads to the paid undo offer, and a VsAI loss to the any-key prompt that
		// leaves the scene.
		switch (PlayerManager.playMode)
		{
		case PlayMode.Stage:
			playLoseResult.Play(ShowUndoSureMessage);
			break;
		case PlayMode.VsAI:
			playLoseResult.Play(OpenAnyKey);
			break;
		}
	}
	
	private void CheckIsHaveReward()
	{
		// Both rewards default to 0, which is what any other play mode gets.
		int earnDiamond = 0;
		int earnEnergy = 0;
		if (PlayerManager.playMode == PlayMode.Stage)
		{
			earnEnergy = 100;
			// Any positive server diamond count shows as 1; for example, 3 becomes 1.
			earnDiamond = PlayerManager.netInfo.earnDiamond > 0 ?  1 : 0;
			
		}
		else if (PlayerManager.playMode == PlayMode.VsAI)
		{
			int aiLevel = PlayerManager.netInfo.aiLevel;
			// Only AI levels 0 to 2 earn energy; any other level gives 0.
			if (aiLevel >= 0 && aiLevel <= 2)
			{
				earnEnergy = BoardVsAI.earnEnergyList[aiLevel];
			}
		}
		
		GoBoardReward(earnDiamond, earnEnergy);
	}
	
	
	private void OpenAnyKey()
	{
		isWaitAnyKey = true;
	}
	
	
	
	#region Play Sound or Music
	public void PlaySound(SoundID s)
	{
		audioManager.PlaySound(s);
	}
	
	public void PlayMusic(BGMID m)
	{
		audioManager.PlayMusic(m);
	}
	#endregion 
	
	#region UIButton
	void ButtonClick(GameObject button)
	{
		// Both the quit button and btn_board_ok open the quit alert; other names do nothing.
		switch(button.name)
		{
		case "btn_game_quit":
		case "btn_board_ok":
			ShowQuitSureMessage();
			break;
		case "btn_undo":
			GoUndoTest();
			break;
		}
	}
	#endregion
	
	#region GoNextScene
	private void GoBoardReward(int earnDiamond, int earnEnergy)
	{
		// The reward board is tracked apart from the system boards, so opening it leaves them as
		// they are.
		SetBoardVisible(boardReward);
		boardReward.GetComponent<BoardReward>().OpenBoard(earnDiamond, earnEnergy);
	}
	
	private void GoBackGame()
	{
		// Clears the menu focus and hides every system board; the reward board is untouched.
		select = Select.None;
		ResetSelectColor();
		SetSysBoardVisible(null);
	}
	
	private void GoStageGugupon()
	{
		audioManager.PlaySound(SoundID.MouseClick);
		
		// The level loads only in the fade-out callback, so the screen is black before the scene
		// changes.
		panelBlack.PlayFadeOut(delegate(){
			
			Application.LoadLevel("StageGugupon");
		});
		
	}
	
	private void GoUndoTest()
	{
		// Runs as a coroutine on this component, so it stops if this object is disabled or
		// destroyed.
		StartCoroutine(gameTable.UndoWhileDead());
	}
	
	
	private void CheckPayDiamondAndContinue()
	{
		// At least 2 diamonds are needed before the undo request is sent; with 1 the shop opens
		// instead.
		if (PlayerManager.netInfo.diamond >= 2)
			PlayerManager.netInfo.C2S_Stage_Undo();
		else
			GoBoardShop();
	}
	private void GoPayDiamondAndContinue()
	{
		// Restarts the music that ShowLose stopped, then runs the same undo coroutine as
		// GoUndoTest.
		GoBackGame();
		PlayGameMusic();
		
		StartCoroutine(gameTable.UndoWhileDead());
	}
	#endregion
}
