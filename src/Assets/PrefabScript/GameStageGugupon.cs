/*
 * Runs the stage-map scene. Awake finds the managers, buttons, boards and labels by scene path and
 * routes clicks on every active "Button"-tagged object to ButtonClick. Start gives each board its
 * callbacks, places the map and camera on the next unplayed stage, and sends the first server
 * requests. Each frame, Update refreshes the player bar and then passes input to the open board,
 * with the system message board first; with no board open it handles map clicks and keyboard
 * navigation. Server replies come back through On_S2C, which opens boards, shows errors or loads
 * the play scene. PlayerManager.gameStatus gates most actions: they run only in Map, and requests
 * set it to Connect until a reply sets it back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameStageGugupon : MonoBehaviour
{
	/// <summary>
	/// The declared order is the button row's left-to-right order, because ChangeType moves with
	/// select-- and select++. From Shop, right goes to Rank. None is not part of the row and means
	/// the cursor is on a map stage.
	/// </summary>
	enum Select {
		None,
		PagePrew,
		VsAI,
		Shop,
		Rank,
		Option,
		Service,
		PageNext
	}
	
	//各種東西
	StageManager stageManager;
	AudioManager audioManager;
	PlayFadeInOut panelBlack;
	GameMap gameMap;
	
	//物件與位置控制
	Dictionary<Select, UIButton> btnList = new Dictionary<Select, UIButton>();
	/// <summary>
	/// The keyboard cursor. While it is None, the selection is the map stage
	/// PlayerManager.playStageNum.
	/// </summary>
	Select select = Select.None;
	UILabel ui_player_energy;
	UILabel ui_player_diamond;
	UILabel ui_player_score;
	UILabel ui_reload_time;
	
	//吐司
	GameObject boardWelcome;
	GameObject boardStage;
	GameObject boardNoEnergy;
	GameObject boardVsAI;
	GameObject boardService;
	GameObject boardFriend;
	GameObject boardGift;
	GameObject boardShop;
	GameObject boardRank;
	GameObject boardOption;
	/// <summary>
	/// Kept apart from the other boards: it has its own show/hide pair and Update checks it first,
	/// so it can sit over any open board.
	/// </summary>
	GameObject boardSysMessage;

	//跑馬燈
	MoveMarquee moveMarquee;
	
	//讀取通常不會^_^
	bool readingPlayerPhotoUrl = false;
	
	//攝影機
	MoveSmooth moveCamera;
	
	/// <summary>
	/// Everything is found by a fixed path. If an object is renamed or moved, GameObject.Find
	/// returns null and the GetComponent call on it throws here.
	/// </summary>
	void Awake() {
		//全部加上事件處理類別
		GameObject[] objs = GameObject.FindGameObjectsWithTag("Button");
		foreach(GameObject obj in objs) {
			// FindGameObjectsWithTag returns only active objects, so this runs before the boards
			// are hidden at the end of Awake.
			UIEventListener.Get(obj).onClick = ButtonClick;
		}
		
		//各種東西
		stageManager = GameObject.Find("/StageManager").GetComponent<StageManager>();
		audioManager = GameObject.Find("/AudioManager").GetComponent<AudioManager>();
		panelBlack = GameObject.Find("/UI Root/Camera/PanelBlack").GetComponent<PlayFadeInOut>();
		
		gameMap = GameObject.Find("/Map").GetComponent<GameMap>();
		
		moveCamera = GameObject.Find("/Main Camera").GetComponent<MoveSmooth>();
		
		//物件與位置控制
		string panelPath = "/UI Root/Camera/Panel/";
		btnList[Select.PagePrew]     = GameObject.Find(panelPath + "btn_page_prew").GetComponent<UIButton>();
		btnList[Select.VsAI]         = GameObject.Find(panelPath + "btn_vsAI").GetComponent<UIButton>();
		btnList[Select.Service]      = GameObject.Find(panelPath + "btn_service").GetComponent<UIButton>();
		btnList[Select.Shop]         = GameObject.Find(panelPath + "btn_shop").GetComponent<UIButton>();
		btnList[Select.Rank]         = GameObject.Find(panelPath + "btn_rank").GetComponent<UIButton>();
		btnList[Select.Option]       = GameObject.Find(panelPath + "btn_option").GetComponent<UIButton>();
		btnList[Select.PageNext]     = GameObject.Find(panelPath + "btn_page_next").GetComponent<UIButton>();
		
		boardWelcome    = GameObject.Find(panelPath + "board_welcome");
		boardStage   	= GameObject.Find(panelPath + "board_stage");
		boardNoEnergy   = GameObject.Find(panelPath + "board_noenergy");
		boardVsAI    	= GameObject.Find(panelPath + "board_vsai");
		boardService    = GameObject.Find(panelPath + "board_service");
		boardShop    	= GameObject.Find(panelPath + "board_shop");
		boardRank    	= GameObject.Find(panelPath + "board_rank");
		boardOption     = GameObject.Find(panelPath + "board_option");
		
		moveMarquee    = GameObject.Find(panelPath + "game_message/marquee").GetComponent<MoveMarquee>();
		
		ui_player_energy     = GameObject.Find(panelPath + "player_info/txt_player_energy").GetComponent<UILabel>();
		ui_player_diamond     = GameObject.Find(panelPath + "player_info/txt_player_diamond").GetComponent<UILabel>();
		ui_player_score       = GameObject.Find(panelPath + "player_info/txt_player_score").GetComponent<UILabel>();
		ui_reload_time       = GameObject.Find(panelPath + "player_info/txt_reload_time").GetComponent<UILabel>();
		
		boardSysMessage    = GameObject.Find("UI Root/Camera/BoardSysMessage");
		
		//關閉吐司
		SetSysBoardVisible(null);
		// null matches no board, so every board is hidden and the scene opens on the bare map.
		SetBoardVisible(null);
	}
	
	void Start () {
		panelBlack.PlayFadeIn();
		
		// On_S2C receives every server reply. It must be registered before GoConnectToGetInfo
		// sends the first requests below.
		NetInfo.SetConnectEndFunction(On_S2C); //設定連線結果回傳
		
		//設定吐司功能
		boardWelcome.GetComponent<BoardWelcome>().Init(GoMainMap);
		// GoMainMap is the close action given to all eight boards. The stage board's play action
		// is GoCheckEnergyPlayStage, which checks energy before connecting.
		boardStage.GetComponent<BoardStage>().Init(GoCheckEnergyPlayStage, GoMainMap);
		boardNoEnergy.GetComponent<BoardNoEnergy>().Init(GoConnectToPlayStage, GoBoardShop, GoMainMap);
		boardVsAI.GetComponent<BoardVsAI>().Init(GoConnectToPlayVsAI, GoMainMap);
		boardService.GetComponent<BoardService>().Init(GoMainMap);
		boardShop.GetComponent<BoardShop>().Init(GoMainMap);
		boardRank.GetComponent<BoardRank>().Init(GoMainMap);
		boardOption.GetComponent<BoardOption>().Init(GoMainMap);
		
		//地圖設定目前關卡
		PlayerManager.playStageNum = PlayerManager.netInfo.lastStage + 1;
		// Places every stage object, then highlights the target stage, which is lastStage + 1
		// (lastStage 4 selects stage 5).
		gameMap.PutRangeStageObject(StageStruct.totalNumStage);
		gameMap.SetSelectStage(PlayerManager.playStageNum);
		
		//跳到目前所在位置
		SetCameraByArea(PlayerManager.playStageNum);
		
		//每次都把游標放在目標關卡上面
		ResetSelectColor();
		
		//連線讀取資訊
		GoConnectToGetInfo();
		
		// Fills the labels from whatever netInfo holds now. On_S2C calls this again when the
		// S2C_Load reply arrives.
		ReloadInfo();
		
		// Random.Range with int arguments excludes the upper bound, so this gives 0 or 1 and picks
		// either map track with equal chance.
		BGMID bgmid = UnityEngine.Random.Range(0,2)==0?BGMID.MainMap1:BGMID.MainMap2;
		audioManager.PlayMusic(bgmid);
		
		// Setting Map here opens the gate that the board and connect actions check first.
		PlayerManager.gameStatus = GameStatus.Map;
	}
	
	/// <summary>
	/// The value from CheckAutoAddEnergy is shown as the reload time, or a dash pair when energy is
	/// full. The energy and diamond labels are rewritten only on frames where that value is 0.
	/// </summary>
	void ShowPlayerInfoBar() {
		int reload_time = PlayerManager.netInfo.CheckAutoAddEnergy();
		if(PlayerManager.netInfo.IsFullEnergy()) {
			ui_reload_time.text = "─ ─";
		}
		else {
			ui_reload_time.text = reload_time.ToString();
		}
		if(reload_time == 0) {
			ui_player_energy.text = PlayerManager.netInfo.energy.ToString();
			ui_player_diamond.text = PlayerManager.netInfo.diamond.ToString();
		}
	}
	
	/// <summary>
	/// Update returns at once while the black panel fades, so no input is read during scene
	/// transitions.
	/// </summary>
	void Update () {
		//隨時顯示資訊
		if(panelBlack.isPlaying)
			return;
		
		ShowPlayerInfoBar();
		
		GameObject boardSysTop = GetSysBoardVisible();
		// While the message board is open it takes all input, and the boards under it get no
		// UIControl call.
		if(boardSysTop == boardSysMessage) { //訊息版優先
			boardSysMessage.GetComponent<BoardSysMessage>().UIControl();
			return;
		}
		
		//控制看板
		GameObject boardTop = GetBoardVisible();
		if(boardTop == boardStage) {
			boardStage.GetComponent<BoardStage>().UIControl();
		}
		else if(boardTop == boardNoEnergy) {
			boardNoEnergy.GetComponent<BoardNoEnergy>().UIControl();
		}
		else if(boardTop == boardVsAI) {
			boardVsAI.GetComponent<BoardVsAI>().UIControl();
		}
		else if(boardTop == boardService) {
			boardService.GetComponent<BoardService>().UIControl();
		}
		else if(boardTop == boardShop) {
			boardShop.GetComponent<BoardShop>().UIControl();
		}
		else if(boardTop == boardRank) {
			boardRank.GetComponent<BoardRank>().UIControl();
		}
		else if(boardTop == boardOption) {
			boardOption.GetComponent<BoardOption>().UIControl();
		}
		else if(boardTop == boardWelcome) {
			boardWelcome.GetComponent<BoardWelcome>().UIControl();
		}
		else {			
			// With no board open, a map click takes priority over keys. A result above 0 is
			// treated as the clicked stage number.
			int numClicked = gameMap.GetClickStageNum();
			if(numClicked > 0) {
				// A locked stage still becomes the target. GoConnectToGetStageRec then rejects any
				// stage above lastStage + 1 with a cancel sound.
				PlayerManager.playStageNum = numClicked;
				SetStageSelect();
				GoConnectToGetStageRec();
			}
			else {
				UIControlMain();
			}
		}
	}
	
	/// <summary>
	/// Arrow keys move the cursor through ChangeType, and Backspace or Escape leaves to the home
	/// scene. The OK key acts on the current selection, where None means the selected map stage.
	/// </summary>
	void UIControlMain() {
		string keyDir = MyInput.GetArrowKeyName();
		switch(keyDir) {
		case "up":
		case "left":
		case "down":
		case "right":
			PlayerManager.hasKeyControl = true;
			ChangeType(keyDir);
			break;
		}
		
		
		//如果按下ESC或返回鍵
		if(Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(KeyCode.Escape)) {
			GoQuit();
		}
		//如果按下iPhone的Done或空白鍵
		
		if(MyInput.GetOkByKey()) {
			PlayerManager.hasKeyControl = true;
			switch(select) {
			case Select.None:
				// On the map, OK requests the selected stage's record; the S2C_Stage_Rec reply
				// opens the stage board.
				GoConnectToGetStageRec();
				break;
			case Select.PagePrew:
				GoPrewArea();
				break;
			case Select.VsAI:
				GoBoardVsAI();
				break;
			case Select.Service:
				GoBoardService();
				break;
			case Select.Shop: 
				GoBoardShop();
				break;
			case Select.Rank:
				// Rank goes through GoConnectToGetTopData, because the ranking board needs chart
				// and player data first.
				GoConnectToGetTopData();
				break;
			case Select.Option:
				GoBoardOption();
				break;
			case Select.PageNext:
				GoNextArea();
				break;
			}
		}
	}
	
	/// <summary>
	/// "up" and "down" switch between the map and the button row, and "left"/"right" step through
	/// stages or buttons. The hover sound plays even when nothing changes.
	/// </summary>
	public void ChangeType(string arrow) {
		audioManager.PlaySound(SoundID.MouseHover);
		switch(arrow) {
		case "up":
			if(select != Select.None) {
				select = Select.None;
				
				// Going back to the map resets the target to the next unplayed stage. If every
				// stage is cleared, lastStage + 1 is one past the end and is clamped to
				// totalNumStage.
				PlayerManager.playStageNum = PlayerManager.netInfo.lastStage + 1;
				if(PlayerManager.playStageNum > StageStruct.totalNumStage)
					PlayerManager.playStageNum = StageStruct.totalNumStage;
			}
			break;
		case "down":
			if(select == Select.None) {
				select = Select.Shop;
				// Stage 0 clears the map highlight while the cursor is on the buttons. The camera
				// helpers ignore stage 0.
				gameMap.SetSelectStage(0);
			}
			break;
		case "left":
			// The row wraps at both ends: left from PagePrew goes to PageNext, and right from
			// PageNext goes to PagePrew.
			if(select == Select.PagePrew) {
				select = Select.PageNext;
			}
			else if(select != Select.None) {
				select--;
			}
			else {
				// On the map, stage numbers stay between 1 and totalNumStage.
				if(PlayerManager.playStageNum>1)
					PlayerManager.playStageNum--;
			}
			break;
		case "right":
			if(select == Select.PageNext) {			
				select = Select.PagePrew;
			}
			else if(select != Select.None) {			
				select++;
			}
			else {
				if(PlayerManager.playStageNum<StageStruct.totalNumStage)
					PlayerManager.playStageNum++;
				else {
					// Returns early, so ResetSelectColor does not move the camera straight back to
					// the last stage's area after the scroll.
					GoNextArea();
					return;
				}
			}
			break;
		}
		
		ResetSelectColor();
	}
	
	/// <summary>
	/// Resets all seven buttons to their plain sprites, then gives only the selected one its _on
	/// sprite. With the cursor on the map, it re-highlights playStageNum and moves the camera to
	/// that stage's area instead.
	/// </summary>
	void ResetSelectColor() {
		btnList[Select.PagePrew].normalSprite    = "btn_page_prew";
		btnList[Select.VsAI].normalSprite        = "btn_vsAI";
		btnList[Select.Service].normalSprite     = "btn_service";
		btnList[Select.Shop].normalSprite        = "btn_shop";
		btnList[Select.Rank].normalSprite        = "btn_rank";
		btnList[Select.Option].normalSprite      = "btn_option";
		btnList[Select.PageNext].normalSprite    = "btn_page_next";
		
		switch(select) {
		case Select.PagePrew:   btnList[Select.PagePrew].normalSprite = "btn_page_prew_on"; break;
		case Select.VsAI:       btnList[Select.VsAI].normalSprite = "btn_vsAI_on"; break;
		case Select.Service:    btnList[Select.Service].normalSprite = "btn_service_on"; break;
		case Select.Shop:       btnList[Select.Shop].normalSprite = "btn_shop_on"; break;
		case Select.Rank:       btnList[Select.Rank].normalSprite = "btn_rank_on"; break;
		case Select.Option:     btnList[Select.Option].normalSprite = "btn_option_on"; break;
		case Select.PageNext:   btnList[Select.PageNext].normalSprite = "btn_page_next_on"; break;
		}
	
		if(select == Select.None) {
			SetStageSelect();
		}
	}

	void SetStageSelect() {
		gameMap.SetSelectStage(PlayerManager.playStageNum);
		MoveCameraByArea(PlayerManager.playStageNum);
	}

	GameObject GetSysBoardVisible() {
		if(NGUITools.GetActive(boardSysMessage))
			return boardSysMessage;
		return null;
	}
	void SetSysBoardVisible(GameObject p) {
		NGUITools.SetActive(boardSysMessage, boardSysMessage == p);
	}
	
	/// <summary>
	/// Returns the first active board in this order, or null when no board is open and the map has
	/// focus.
	/// </summary>
	GameObject GetBoardVisible() {
		if(NGUITools.GetActive(boardWelcome))
			return boardWelcome;
		if(NGUITools.GetActive(boardStage))
			return boardStage;
		if(NGUITools.GetActive(boardNoEnergy))
			return boardNoEnergy;
		if(NGUITools.GetActive(boardVsAI))
			return boardVsAI;
		if(NGUITools.GetActive(boardService))
			return boardService;
		if(NGUITools.GetActive(boardShop))
			return boardShop;
		if(NGUITools.GetActive(boardRank))
			return boardRank;
		if(NGUITools.GetActive(boardOption))
			return boardOption;
		return null;
	}
	/// <summary>
	/// Each board is active only when it is p, so at most one stays shown and null hides all eight.
	/// </summary>
	void SetBoardVisible(GameObject p) {
		NGUITools.SetActive(boardWelcome, boardWelcome == p);
		NGUITools.SetActive(boardStage, boardStage == p);
		NGUITools.SetActive(boardNoEnergy, boardNoEnergy == p);
		NGUITools.SetActive(boardVsAI, boardVsAI == p);
		NGUITools.SetActive(boardService, boardService == p);
		NGUITools.SetActive(boardShop, boardShop == p);
		NGUITools.SetActive(boardRank, boardRank == p);
		NGUITools.SetActive(boardOption, boardOption == p);
	}
	
	/// <summary>
	/// Each area is 19.2 units wide along x, so area n starts at x = 19.2*(n-1); area 3 gives 38.4.
	/// This uses SetPos, while MoveCameraByArea uses StartMove. Stage 0 means no selection and is
	/// ignored.
	/// </summary>
	void SetCameraByArea(int numStage) {
		if(numStage == 0) return;
		
		StageStruct ss = stageManager.FindStageMapInfo(numStage);
		Vector2 targetPos = new Vector2(19.2f*(ss.numArea-1), 0);
		moveCamera.SetPos(targetPos);
		
		gameMap.SetEffect(targetPos);
	}
	void MoveCameraByArea(int numStage) {
		if(numStage == 0) return;
		
		StageStruct ss = stageManager.FindStageMapInfo(numStage);
		Vector2 targetPos = new Vector2(19.2f*(ss.numArea-1), 0);
		moveCamera.StartMove(targetPos);
		
		gameMap.SetEffect(targetPos);
	}
	/// <summary>
	/// Moves to the stage's own x position instead of its area start, keeping the camera's y at 0.
	/// The map effect still gets the full stage position.
	/// </summary>
	void MoveCameraByStage(int numStage) {
		if(numStage == 0) return;
		
		Vector2 targetPos = gameMap.GetStageWorldPos(numStage);		
		moveCamera.StartMove(new Vector2(targetPos.x, 0));
		
		gameMap.SetEffect(targetPos);
	}
	
	/// <summary>
	/// Shows the system board over any open board. The text first goes through Code2Message, and
	/// GoCloseSysMessage is passed to the board.
	/// </summary>
	private void ShowErrorMessage(string message) {
		SetSysBoardVisible(boardSysMessage);
		boardSysMessage.GetComponent<BoardSysMessage>().Init(GoCloseSysMessage, Code2Message(message));
		boardSysMessage.GetComponent<BoardSysMessage>().OpenBoard();
	}
	private void ShowWaiting() {
		boardSysMessage.GetComponent<BoardSysMessage>().Wait();
	}
	
	/// <summary>
	/// Two reply codes get their own messages; any other text is returned unchanged.
	/// </summary>
	string Code2Message(string code) {
		if(code == "S2C_Error") return "游戏登入失败";
		if(code == "SocketError") return "游戏连线失败";
		return code;
	}

	/// <summary>
	/// Dispatches on the reply name. Each failure branch sets gameStatus back to Map, so the gated
	/// actions accept input again.
	/// </summary>
	void On_S2C(string act) {
		switch(act) {
		case "S2C_Load":
			ReloadInfo();
			
			PlayerManager.playStageNum = PlayerManager.netInfo.lastStage + 1;
			if(PlayerManager.playStageNum > StageStruct.totalNumStage)
				PlayerManager.playStageNum = StageStruct.totalNumStage;
			
			gameMap.SetSelectStage(PlayerManager.playStageNum);
			ResetSelectColor();
			
			// Opens the welcome board automatically only when the player has cleared no stage and
			// ReadFirstInfo returns false.
			if(PlayerManager.netInfo.lastStage==0 && !boardWelcome.GetComponent<BoardWelcome>().ReadFirstInfo())
				GoBoardWelcome(); //第一關要自動出現對話框
			break;
		case "S2C_Chart_Top":
			ReloadTopRank();
			break;
		case "S2C_Chart_Percent":
			ReloadChartPercent();
			break;
		case "S2C_Player_Data":
			OnReadPlayDataOk();
			break;
		case "S2C_Payment":
			ReloadInfo();
			// Refreshes the counts after a payment, then closes the shop with GoMainMap as its
			// callback.
			boardShop.GetComponent<BoardShop>().CloseBoard(GoMainMap);
			break;
		case "S2C_Activity":
			ReloadActivity();
			break;
		case "S2C_Stage_Rec":
			// GoConnectToGetStageRec left the status at Connect, so it must return to Map first or
			// GoBoardStage's guard would drop the request.
			PlayerManager.gameStatus = GameStatus.Map;
			GoBoardStage();
			break;
		case "S2C_Stage":
			// ok == 1 means the server accepted. GoMainPlay then sets Play, so no map action runs
			// during the fade-out.
			if(PlayerManager.netInfo.ok == 1) {
				GoMainPlay();
			}
			else {
				PlayerManager.gameStatus = GameStatus.Map;
				ShowErrorMessage("进入关卡失败");
			}
			ReloadInfo();
			break;
		case "S2C_Vs":
			if(PlayerManager.netInfo.ok == 1) {
				GoMainPlay();
			}
			else {
				PlayerManager.gameStatus = GameStatus.Map;
				ShowErrorMessage("进入关卡失败");
			}
			break;
		case "S2C_Error":
			PlayerManager.gameStatus = GameStatus.Map;
			// The error code is shown in hex; code 26 appears as 0X1A. Two close codes replace the
			// message with a maintenance notice.
			string message = "进入关卡发生错误(0X"+PlayerManager.netInfo.errorCode.ToString("X")+")";
			switch(PlayerManager.netInfo.errorCode) {
			case CMD.ERR_LOGIN_CLOSE: case CMD.ERR_STAGE_CLOSE:
				message = "为了提供给玩家更好的游戏体验，《莎发超人咕咕碰》目前正在进行升级维护中，暂时停止登入与游戏开局，造成不便之处敬请见谅。如有疑问请至微信support_demo01联络客服人员。\n\n《莎发超人》系列游戏制作团队敬上。";
				break;
			}
			ShowErrorMessage(message);
			break;
		case "SocketError":
			PlayerManager.gameStatus = GameStatus.Map;
			ShowErrorMessage("游戏连线失败");
			break;
		case "TimeOut":			
			PlayerManager.gameStatus = GameStatus.Map;
			ShowErrorMessage("连线逾时");
			break;
		}
	}
	
	/// <summary>
	/// Also moves the map's current-stage marker to lastStage + 1.
	/// </summary>
	void ReloadInfo() {
		ui_player_energy.text = PlayerManager.netInfo.energy.ToString();
		ui_player_diamond.text = PlayerManager.netInfo.diamond.ToString();
		ui_player_score.text = PlayerManager.netInfo.totalScore.ToString();
		gameMap.SetNowStage(PlayerManager.netInfo.lastStage+1);
	}
	
	/// <summary>
	/// Uses the cached top data unless netInfo marks it for reload. In that case the S2C_Chart_Top
	/// reply calls ReloadTopRank later.
	/// </summary>
	void GoConnectToGetTopData() {
		if(PlayerManager.gameStatus != GameStatus.Map) return;
		//排名榜資訊
		if(PlayerManager.netInfo.needLoadChartTopData) {
			PlayerManager.gameStatus = GameStatus.Connect;
			PlayerManager.netInfo.C2S_ChartTop();
		}
		else {
			ReloadTopRank();
		}
	}
	
	/// <summary>
	/// Opens the ranking board once all player data is present. Otherwise it sends a request for
	/// each positive pid among the first 10 entries of topPidList, and OnReadPlayDataOk opens the
	/// board when the last one is in.
	/// </summary>
	void ReloadTopRank() {
		if(PlayerManager.netInfo.IsAllPlayerDataOk()) {
			PlayerManager.gameStatus = GameStatus.Map;
			GoBoardRank();
			return;
		}
		
		for(int i=0;i<10;i++) {
			if(PlayerManager.netInfo.topPidList[i] > 0) { //要讀取才讀
				PlayerManager.gameStatus = GameStatus.Connect;
				PlayerManager.netInfo.C2S_Player_Data(PlayerManager.netInfo.topPidList[i]);
			}
		}
	}
	
	void OnReadPlayDataOk() {
		if(PlayerManager.netInfo.IsAllPlayerDataOk()) {
			PlayerManager.gameStatus = GameStatus.Map;
			GoBoardRank();
		}
	}
	
	void ReloadChartPercent() {
	}
	
	/// <summary>
	/// Appends the text of each loaded activity to the scrolling marquee.
	/// </summary>
	void ReloadActivity() {
		foreach(NetInfo.GameActivity obj in PlayerManager.netInfo.gameActivityList.Values) {
			moveMarquee.AddString(obj.act_text);
		}
	}
	/// <summary>
	/// The flag prevents a second load while one is running, and the completion callback clears it.
	/// </summary>
	void ReloadPlayerDataImage() {
		if(readingPlayerPhotoUrl) return;
		if(!PlayerManager.netInfo.IsAllPlayerDataOk()) return;
		readingPlayerPhotoUrl = true;
		StartCoroutine(CacheUrlImage.LoadUrls(PlayerManager.netInfo.GetAllPlayerPhotoUrl(), delegate() {
			readingPlayerPhotoUrl = false;
		}));
	}
	
	/// <summary>
	/// Dispatches on the clicked object's name, so these case strings must match the scene object
	/// names. Clicks also reach the board buttons through here.
	/// </summary>
	void ButtonClick(GameObject button) {
		PlayerManager.hasClickControl = true;
		switch(button.name) {
		case "btn_page_prew":
			GoPrewArea();
			break;
		case "btn_vsAI":
			GoBoardVsAI();
			break;
		case "btn_service":
			GoBoardService();
			break;
		case "btn_gift":
			break;
		case "btn_shop":
			GoBoardShop();
			break;
		case "btn_rank":
			GoConnectToGetTopData();
			break;
		case "btn_option":
			GoBoardOption();
			break;
		case "btn_page_next":
			GoNextArea();
			break;
		
		case "btn_play_cost_energy":
			GoCheckEnergyPlayStage();
			break;
		case "btn_cancel":
			GoMainMap();
			break;
		// Each AI button sends its index, 0 to 2, as the kind for C2S_Vs.
		case "btn_ai_0":
			GoConnectToPlayVsAI(0);
			break;
		case "btn_ai_1":
			GoConnectToPlayVsAI(1);
			break;
		case "btn_ai_2":
			GoConnectToPlayVsAI(2);
			break;
		}
	}
	
	///////////////////////////////////////////////////////
	//循序取得伺服器資訊
	
	void GoConnectToGetInfo() {
		// The three requests are sent back to back without waiting; On_S2C handles their replies.
		PlayerManager.netInfo.C2S_Load();
		PlayerManager.netInfo.C2S_ChartPercent();
		PlayerManager.netInfo.C2S_Activity();
	}
	
	/// <summary>
	/// Play status blocks every gated action until the scene changes after the fade.
	/// </summary>
	void GoMainPlay() {
		PlayerManager.gameStatus = GameStatus.Play;
		panelBlack.PlayFadeOut(() => {
			Application.LoadLevel("main_play");
		});
	}
	
	void GoQuit() {
		audioManager.PlaySound(SoundID.MouseClick);
		panelBlack.PlayFadeOut(() => {
			Application.LoadLevel("HomeGugupon");
		});
	}
	
	/// <summary>
	/// StartTransMove shifts the camera by one area width and returns the target used for the map
	/// effect. The cursor and playStageNum are left unchanged.
	/// </summary>
	void GoPrewArea() {
		Vector2 targetPos;
		targetPos = moveCamera.StartTransMove(new Vector2(-19.2f, 0));
		gameMap.SetEffect(targetPos);
	}
	
	void GoNextArea() {
		Vector2 targetPos;
		targetPos = moveCamera.StartTransMove(new Vector2(19.2f, 0));
		gameMap.SetEffect(targetPos);
	}
	
	void GoBoardWelcome() {
		SetBoardVisible(boardWelcome);
		boardWelcome.GetComponent<BoardWelcome>().OpenBoard();
	}
	
	/// <summary>
	/// Only stages up to lastStage + 1 can be entered: with lastStage 4, stage 5 is allowed and
	/// stage 6 only plays a cancel sound.
	/// </summary>
	void GoConnectToGetStageRec() {
		if(PlayerManager.gameStatus != GameStatus.Map) return;
		//選到超過的關卡
		if(PlayerManager.playStageNum > PlayerManager.netInfo.lastStage + 1) {
			audioManager.PlaySound(SoundID.GameSelectCancel);
			return;
		}
		
		// Connect blocks the other actions until the S2C_Stage_Rec reply or a failure reply sets
		// Map again.
		PlayerManager.gameStatus = GameStatus.Connect;
		PlayerManager.netInfo.C2S_Stage_Rec();
		ShowWaiting();
	}
	
	void GoBoardStage() {
		if(PlayerManager.gameStatus != GameStatus.Map) return;
		
		audioManager.PlaySound(SoundID.MouseClick);
		SetBoardVisible(boardStage);
		boardStage.GetComponent<BoardStage>().OpenBoard();
	}
	
	/// <summary>
	/// The argument is true when the player has no diamonds left (0 or below).
	/// </summary>
	void GoBoardNoEnergy() {
		if(PlayerManager.gameStatus != GameStatus.Map) return;
		
		audioManager.PlaySound(SoundID.MouseClick);
		SetBoardVisible(boardNoEnergy);
		boardNoEnergy.GetComponent<BoardNoEnergy>().OpenBoard(PlayerManager.netInfo.diamond<=0);
	}
	
	void GoBoardVsAI() {
		if(PlayerManager.gameStatus != GameStatus.Map) return;
		
		audioManager.PlaySound(SoundID.MouseClick);
		SetBoardVisible(boardVsAI);
		boardVsAI.GetComponent<BoardVsAI>().OpenBoard();
	}
	
	void GoBoardService() {
		if(PlayerManager.gameStatus != GameStatus.Map) return;
		
		audioManager.PlaySound(SoundID.MouseClick);
		SetBoardVisible(boardService);
		boardService.GetComponent<BoardService>().OpenBoard();
	}

	void GoBoardShop() {
		if(PlayerManager.gameStatus != GameStatus.Map) return;
		
		audioManager.PlaySound(SoundID.MouseClick);
		SetBoardVisible(boardShop);
		boardShop.GetComponent<BoardShop>().OpenBoard();
	}
	
	void GoBoardRank() {
		if(PlayerManager.gameStatus != GameStatus.Map) return;
		
		audioManager.PlaySound(SoundID.MouseClick);
		SetBoardVisible(boardRank);
		boardRank.GetComponent<BoardRank>().OpenBoard();
	}
	
	void GoBoardOption() {
		if(PlayerManager.gameStatus != GameStatus.Map) return;
		
		audioManager.PlaySound(SoundID.MouseClick);
		SetBoardVisible(boardOption);
		boardOption.GetComponent<BoardOption>().OpenBoard();
	}
	
	/// <summary>
	/// Has no status check, so a board can be closed even while a request is pending.
	/// </summary>
	void GoMainMap() {
		audioManager.PlaySound(SoundID.MouseClick);
		SetBoardVisible(null);
	}
	
	void GoCloseSysMessage() {
		audioManager.PlaySound(SoundID.MouseClick);
		SetSysBoardVisible(null);
	}
	
	/// <summary>
	/// Sends playStageNum - 1, so stage 5 goes out as 4. The no-energy board calls this directly,
	/// without the energy check.
	/// </summary>
	void GoConnectToPlayStage() {
		if(PlayerManager.gameStatus != GameStatus.Map) return;
		
		audioManager.PlaySound(SoundID.MouseClick);
		
		PlayerManager.playMode = PlayMode.Stage;
		ShowWaiting();
		PlayerManager.gameStatus = GameStatus.Connect;
		PlayerManager.netInfo.C2S_Stage(PlayerManager.playStageNum - 1);
	}
	
	/// <summary>
	/// Entering a stage needs at least 100 energy; with 99, the no-energy board opens instead.
	/// </summary>
	void GoCheckEnergyPlayStage() {
		if(PlayerManager.gameStatus != GameStatus.Map) return;
		
		if(PlayerManager.netInfo.energy >= 100) {
			GoConnectToPlayStage();
		}
		else {
			GoBoardNoEnergy();
		}
	}
	
	/// <summary>
	/// Sets VsAI mode before the request so the play scene can read it after S2C_Vs succeeds.
	/// </summary>
	void GoConnectToPlayVsAI(int kind) {
		if(PlayerManager.gameStatus != GameStatus.Map) return;
		
		audioManager.PlaySound(SoundID.MouseClick);
		PlayerManager.playMode = PlayMode.VsAI;
		ShowWaiting();
		PlayerManager.gameStatus = GameStatus.Connect;
		PlayerManager.netInfo.C2S_Vs(kind);
	}
}
