/*
 * Runs the board scene for one stage. Start lays out world positions for every cell from two scene
 * markers, shows the background for the play mode, loads the stage layout from StageManager and
 * creates one GameObject per piece while mirroring each piece id into BoardTool. Each frame,
 * PlayerControl turns mouse, touch or arrow keys into a screen-space cursorPos. CheckDelete then
 * turns clicks into a select-then-match flow, and in VsAI mode a small state machine moves the
 * second cursor and deletes pairs found by BoardTool. BoardTool holds the logical board, legality
 * checks and the history used for score and undo, while this class keeps pce_objs and the line
 * objects in step with it.
 */
using UnityEngine;
using System.Collections;

public class table : MonoBehaviour
{
	/// <summary>
	/// Marks an empty cell, an unselected position or the end of a path list; DelPce writes it into
	/// BoardTool and DrawLineNew stops counting at it.
	/// </summary>
	public const int EMPTY = -1;

	// Editor
	public GameObject PceBase;
	public GameObject PceStone;
	public GameObject PceFire;
	public GameObject PceBomb;
	/// <summary>
	/// Indexed directly by piece id in PutPce, so every id that boardTool.isMajon accepts must be a
	/// valid index here.
	/// </summary>
	public GameObject[] PceFace; // 0:mahjon_dot_1,9 1:mahjon_bamboo_1,9 2:mahjon_character_1,9
	/// <summary>
	/// Indexed by a LineName cast to int, so the order of this array must match the enum, including
	/// the second player's copies.
	/// </summary>
	public GameObject[] LinesObject; // LineVertical LineCross*5 LineCorner*4 LineDia1,2*2
	public GameObject BombAnim;
	public GameObject ComboAnim;
	public float waitBombShowTime;
	public float waitLineShowTime;

	/// <summary>
	/// Two halves of (rows+2)*(cols+2) cells each: player 0 uses fixpos as the index, and player 1
	/// adds the size of one half, as PutLine and DelLine compute.
	/// </summary>
	private GameObject[] line_objs = new GameObject[(BoardTool.tableNRow+2) * (BoardTool.tableNCol+2)*2]; // [2][row*col] for 2P

	private int tableNCol;
	private int tableNRow;

	private GameObject tableCursor;
	private GameObject table2PCursor;
	/// <summary>
	/// Kept in screen pixels for every input source; keyboard moves convert a cell centre with
	/// WorldToScreenPoint, so CheckDelete can hit-test all of them the same way.
	/// </summary>
	private Vector2 cursorPos;

	private DrawClearLine[] drawClearLine = new DrawClearLine[2];

	/// <summary>
	/// One scene object per board cell, or null when empty; index is row*tableNCol+col, the same
	/// index passed to boardTool.SetData.
	/// </summary>
	private GameObject[] pce_objs = new GameObject[BoardTool.tableNRow * BoardTool.tableNCol];
	/// <summary>
	/// The 2P entries sit exactly Line2PVertical after their 1P twins, so PutLine can add that
	/// value to switch player; e.g. LineSelect (6) + 7 gives Line2PSelect (13).
	/// </summary>
	private enum LineName // with LineSelect for single player
	{
		LineVertical,
		LineHorizontal,
		LineTopleft,
		LineTopright,
		LineDownleft,
		LineDownright,
		LineSelect,
		Line2PVertical,
		Line2PHorizontal,
		Line2PTopleft,
		Line2PTopright,
		Line2PDownleft,
		Line2PDownright,
		Line2PSelect,
	}
	private GameMainPlayManager gameMainPlayManager;
	private BoardTool boardTool;
	/// <summary>
	/// selectLine holds the marker of the piece each player has picked first; viewLine holds the
	/// green hover marker, one per player.
	/// </summary>
	private GameObject[] selectLine = new GameObject[2]; // controll by mouse or touch or keyboard
	private GameObject[] viewLine = new GameObject[2];
	/// <summary>
	/// Starts at the middle index of the flat board array.
	/// </summary>
	private int keySelectPos = BoardTool.tableNRow * BoardTool.tableNCol / 2; // position selected by keyboard
	private int selectPos = EMPTY; // -1 means not selected
	/// <summary>
	/// Also cleared by GoDeletePce on clear or dead and during UndoWhileDead, which stops both
	/// PlayerControl and CheckDelete.
	/// </summary>
	public bool isPlay = true; // don't let player control table when game is paused

	private GameObject bgStage;
	private GameObject bgBattle_0;
	private GameObject bgBattle_1;
	private GameObject bgBattle_2;

	private StageManager stageManager;

	/// <summary>
	/// boardPcePos holds the world centre of each board cell; boardPceFixPos covers a grid one cell
	/// wider on every side, where fix cell (r, c) lies at board cell (r-1, c-1), so path lines can
	/// run outside the board.
	/// </summary>
	private Vector2[] boardPcePos = new Vector2[BoardTool.tableNRow * BoardTool.tableNCol];
	private Vector2[] boardPceFixPos = new Vector2[(BoardTool.tableNRow + 2) * (BoardTool.tableNCol + 2)];

	/// <summary>
	/// Caches scene objects by path; if a named object is missing, GameObject.Find returns null and
	/// the chained GetComponent calls throw.
	/// </summary>
	void Awake()
	{
		gameMainPlayManager = GameObject.Find("GameManager").GetComponent<GameMainPlayManager>();
		boardTool = GameObject.Find("BoardTool").GetComponent<BoardTool>();
		stageManager = GameObject.Find("StageManager").GetComponent<StageManager>();

		drawClearLine[0] = GameObject.Find("mainTable/DrawClearLine_1P").GetComponent<DrawClearLine>();
		drawClearLine[1] = GameObject.Find("mainTable/DrawClearLine_2P").GetComponent<DrawClearLine>();

		tableCursor = GameObject.Find("mainTable/cursor_up");
		table2PCursor = GameObject.Find("mainTable/cursor_2p_up");

		bgStage = GameObject.Find("mainTable/bg_stage");
		bgBattle_0 = GameObject.Find("mainTable/bg_battle_0");
		bgBattle_1 = GameObject.Find("mainTable/bg_battle_1");
		bgBattle_2 = GameObject.Find("mainTable/bg_battle_2");
	}

	//-----------------------------------------------------------

	void Start()
	{
		// Must run before resetTable and PutPce, which both read boardPcePos.
		GetBoardPcePos();

		// All four backgrounds are hidden first, then only the one for the current mode is shown;
		// other modes, or AI levels outside 0 to 2, leave every background hidden.
		bgStage.GetComponent<Renderer>().enabled = false;
		bgBattle_0.GetComponent<Renderer>().enabled = false;
		bgBattle_1.GetComponent<Renderer>().enabled = false;
		bgBattle_2.GetComponent<Renderer>().enabled = false;
		switch (PlayerManager.playMode) {
		case PlayMode.Stage:
			bgStage.GetComponent<Renderer>().enabled = true;
			break;
		case PlayMode.VsAI:
			switch (PlayerManager.netInfo.aiLevel) {
			case 0:
				bgBattle_0.GetComponent<Renderer>().enabled = true;
				break;
			case 1:
				bgBattle_1.GetComponent<Renderer>().enabled = true;
				break;
			case 2:
				bgBattle_2.GetComponent<Renderer>().enabled = true;
				break;
			}
			break;
		}

		tableNCol = BoardTool.tableNCol;
		tableNRow = BoardTool.tableNRow;
		string stage_name = string.Empty;
		string stage_BGM = string.Empty;
		int boss_id = 0;
		int[] stage_table = new int[tableNCol * tableNRow];
		// Fills name, BGM, boss id and one piece id per cell in stage_table through the ref
		// parameters.
		stageManager.FindStageInfo(PlayerManager.playMode, PlayerManager.playStageNum, ref stage_name, ref stage_BGM, ref boss_id, ref stage_table);

		gameMainPlayManager.SetStageNum(PlayerManager.playStageNum);
		gameMainPlayManager.SetStageName(stage_name);
		gameMainPlayManager.SetBossID(boss_id);

		// Clears objects, BoardTool data and both players' lines, and restarts the AI timer,
		// before the new layout is placed.
		resetTable();

		// PutPce ignores ids that are not mahjong, stone, fire or bomb, so such cells stay EMPTY
		// from resetTable.
		for (int i = 0; i < tableNCol * tableNRow; i++) {
			PutPce(stage_table[i], i);
		}

	}

	//-----------------------------------------------------------

	void Update()
	{
		// Input runs first so CheckDelete uses the cursorPos updated in the same frame.
		PlayerControl();
		CheckDelete();

		gameMainPlayManager.SetTime();

		switch (PlayerManager.playMode) {
		case PlayMode.VsAI:
			// AIRun advances the AI by at most one state per frame.
			AIRun();
			break;
		}
	}

	//-----------------------------------------------------------

	void GetBoardPcePos()
	{
		// base
		Vector2 scrTopleft = GameObject.Find("mainTable/pce_pos/pos_topleft").transform.position;
		// Steps are spread evenly between the two markers; e.g. markers at x = -4 and x = 4 with 9
		// columns give stepX = 1.
		Vector2 scrBottomright = GameObject.Find("mainTable/pce_pos/pos_bottomright").transform.position;
		float stepX = (scrBottomright.x - scrTopleft.x) / (BoardTool.tableNCol - 1);
		float stepY = (scrBottomright.y - scrTopleft.y) / (BoardTool.tableNRow - 1);
		int indexPceBase = 0;
		for (int row = 0; row < BoardTool.tableNRow; row++) {
			for (int col = 0; col < BoardTool.tableNCol; col++) {
				Vector2 basePos = new Vector2(scrTopleft.x + stepX * col, scrTopleft.y + stepY * row);
				boardPcePos[indexPceBase++] = basePos;
				// In VsAI the outer ring of cells still gets a position but no base sprite.
				if (PlayerManager.playMode == PlayMode.VsAI) {
					if (row == 0 || row == BoardTool.tableNRow - 1 || col == 0 || col == BoardTool.tableNCol - 1) {
						continue;
					}
				}
				GameObject goBase = (GameObject)Instantiate(PceBase, basePos, transform.rotation);
				goBase.transform.parent = transform;
			}
		}
		int indexfixPos = 0;
		for (int row = 0; row < BoardTool.tableNRow + 2; row++) {
			for (int col = 0; col < BoardTool.tableNCol + 2; col++) {
				// Uses col-1 and row-1, so fix column 0 sits one stepX left of the top-left marker
				// and the last fix column one step right of the bottom-right one.
				boardPceFixPos[indexfixPos++] = new Vector2(scrTopleft.x + stepX * (col - 1), scrTopleft.y + stepY * (row - 1));
			}
		}

		// Positions have already been copied into the arrays, so removing everything tagged
		// InitOnly here does not affect them.
		GameObject[] gos = GameObject.FindGameObjectsWithTag("InitOnly");
		foreach (GameObject go in gos) {
			Destroy(go); // destroy all words and base pces
		}
	}

	//-----------------------------------------------------------

	void resetTable()
	{
		for (int i = 0; i < tableNRow * tableNCol; i++) {
			// DelPce also writes EMPTY into BoardTool, so the logical board is cleared along with
			// the objects.
			DelPce(i);
		}
		DelLine(0);
		DelLine(1);
		AIInit();

		// Both branches set cursorPos from keySelectPos; the 2P cursor is only shown here, and
		// AIGoMove moves its transform directly.
		tableCursor.GetComponent<Renderer>().enabled = PlayerManager.hasKeyControl;
		if (tableCursor.GetComponent<Renderer>().enabled) {
			cursorPos = Camera.main.WorldToScreenPoint(boardPcePos[keySelectPos]);
		}
		table2PCursor.GetComponent<Renderer>().enabled = (PlayerManager.playMode == PlayMode.VsAI);
		if (table2PCursor.GetComponent<Renderer>().enabled) {
			cursorPos = Camera.main.WorldToScreenPoint(boardPcePos[keySelectPos]);
		}
	}

	//-----------------------------------------------------------

	private void PlayerControl()
	{
		// like CheckDelete
		if (!isPlay) {
			return;
		}

		// Mouse motion or a left click wins over touch, and both win over keys; hasClickControl
		// also makes the AI idle half as long and move twice as fast.
		if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0 || Input.GetMouseButtonDown(0)) {
			PlayerManager.hasClickControl = true;
			cursorPos = Input.mousePosition;
		} else if (Input.touchCount > 0) {
			PlayerManager.hasClickControl = true;
			cursorPos = Input.GetTouch(0).position;
		} else {
			// Keyboard handling only runs in frames with no mouse or touch input.
			if (MyInput.GetMenuByKey()) {
				gameMainPlayManager.SwitchMenu();
			}
			Vector2 dir = MyInput.GetDelayArrowKeyName(); // no skip diag
			if (dir.x != 0 || dir.y != 0) {
				// While the menu is open, arrow keys leave the board cursor where it is.
				if (gameMainPlayManager.IsMenu()) {
					return;
				}
				//-----
				int newKeyPos = keySelectPos;
				// Up moves one row back in the flat index, down one row forward.
				if (dir.y > 0) {
					newKeyPos -= tableNCol;
				} else if (dir.y < 0) {
					newKeyPos += tableNCol;
				}
				if (dir.x > 0) {
					newKeyPos++;
					// Wrap guard: with 10 columns, right from index 19 gives 20, and 20 % 10 == 0
					// moves it back to 19; left from 10 gives 9, and (9+10) % 10 == 9 moves it
					// back to 10.
					if (newKeyPos % tableNCol == 0) {
						newKeyPos--;
					}
				} else if (dir.x < 0) {
					newKeyPos--;
					// Adding tableNCol keeps the operand non-negative when index 0 steps left to
					// -1.
					if ((newKeyPos + tableNCol) % tableNCol == tableNCol - 1) {
						newKeyPos++;
					}
				}
				// A move off the top or bottom is rejected as a whole, including any horizontal
				// part of the same press.
				if (newKeyPos >= 0 && newKeyPos < tableNRow * tableNCol) {
					keySelectPos = newKeyPos;
				}
				//-----
				cursorPos = Camera.main.WorldToScreenPoint(boardPcePos[keySelectPos]);
			}
		}
	}

	//-----------------------------------------------------------

	private void CheckDelete()
	{
		if (!isPlay) {
			return;
		}
		if (gameMainPlayManager.IsMenu()) {
			return;
		}

		// update cursor pos but leave mouse as reference
		tableCursor.GetComponent<MoveSmooth>().StartMove(Camera.main.ScreenToWorldPoint(cursorPos));

		// Only objects with a Collider2D can be hit; PutPce gives stones none, so stones can never
		// be picked.
		Collider2D hitHex = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(cursorPos));
		int hitPos = EMPTY;
		if (hitHex != null) {
			hitPos = findPosByObj(hitHex.transform.gameObject);
			keySelectPos = hitPos;
		}

		//-----
		if (!MyInput.IsBtnUp() && !MyInput.GetOkByKey()) {
			if (hitPos != EMPTY) {
				PutLine(LineName.LineSelect, Pos2World.Pos2Fixpos(hitPos), 0, 2);
			} else {
				deleteViewLine(0);
			}
			return;
		}
		deleteViewLine(0);

		//-----
		if (hitPos == EMPTY) {
			// Releasing over empty space cancels the current selection without deleting anything.
			if (selectPos != EMPTY) {
				gameMainPlayManager.PlaySound(SoundID.GameSelectCancel);
				deleteSelectLine(0);
				selectPos = EMPTY; // this click doesn't delete pce
			}
			return;
		}

		//-----
		if (selectPos == EMPTY) {
			gameMainPlayManager.PlaySound(SoundID.GameSelect);
			PutLine(LineName.LineSelect, Pos2World.Pos2Fixpos(hitPos), 0, 1);
			selectPos = hitPos;
			return;
		}

		//-----
		if (!boardTool.checkIsAbleDel(selectPos, hitPos)) {
			if (boardTool.IsMaybeDel(selectPos, hitPos)) {
				gameMainPlayManager.PlaySound(SoundID.GameSelectCancel);
				pce_objs[hitPos].GetComponent<MoveShake>().Play();
				pce_objs[selectPos].GetComponent<MoveShake>().Play();
			} else {
				gameMainPlayManager.PlaySound(SoundID.GameSelect);
			}
			deleteSelectLine(0);
			PutLine(LineName.LineSelect, Pos2World.Pos2Fixpos(hitPos), 0, 1);
			selectPos = hitPos;
			return;
		}

		//-----
		int[] pathData = new int[4];
		boardTool.GetDelPathData(ref pathData);
		// Lines are drawn before DelPce clears the cells, and selectPos is reset so the next click
		// starts a new pair.
		DrawLineNew(pathData, 0);
		deleteSelectLine(0);
		OnDelPce(hitPos, 0);
		GoDeletePce(selectPos, hitPos);
		selectPos = EMPTY;
	}

	//-----------------------------------------------------------

	private void GoDeletePce(int selectPos, int pos)
	{
		// Only the first piece's type is checked: a mahjong piece removes just the pair, anything
		// else is handled as a bomb and fire pair.
		if (boardTool.isMajon(boardTool.GetData(selectPos))) {
			gameMainPlayManager.PlaySound(SoundID.GameRemove);
			boardTool.SaveHistory(selectPos);
			boardTool.SaveHistory(pos);
			DelPce(selectPos);
			DelPce(pos);
		} else { // pce2 is bomb or fire
			int bombPos;
			int firePos;
			// If selectPos is not a bomb paired with fire, pos is taken as the bomb.
			if (boardTool.IsBomb(selectPos) && boardTool.IsFire(pos)) {
				bombPos = selectPos;
				firePos = pos;
			} else { // pce is fire
				bombPos = pos;
				firePos = selectPos;
			}
			gameMainPlayManager.PlaySound(SoundID.GameExplosion);
			StartCoroutine(PlayBombAnim(bombPos));
			// Each removed cell is saved to history before DelPce clears it, so UndoOneStep can
			// restore it and the score can be recomputed.
			boardTool.SaveHistory(bombPos);
			boardTool.SaveHistory(firePos);
			DelPce(bombPos);
			DelPce(firePos);
			// The blast clears stones in the four orthogonal neighbours; the % checks stop row
			// wrap, e.g. with 10 columns a bomb at 20 skips its left side because 20 % 10 == 0.
			if (bombPos - tableNCol >= 0 && boardTool.IsStone(bombPos - tableNCol)) {
				boardTool.SaveHistory(bombPos - tableNCol);
				DelPce(bombPos - tableNCol);
			}
			if (bombPos + tableNCol < tableNRow * tableNCol && boardTool.IsStone(bombPos + tableNCol)) {
				boardTool.SaveHistory(bombPos + tableNCol);
				DelPce(bombPos + tableNCol);
			}
			if (bombPos % tableNCol > 0 && boardTool.IsStone(bombPos - 1)) {
				boardTool.SaveHistory(bombPos - 1);
				DelPce(bombPos - 1);
			}
			if (bombPos % tableNCol < tableNCol - 1 && boardTool.IsStone(bombPos + 1)) {
				boardTool.SaveHistory(bombPos + 1);
				DelPce(bombPos + 1);
			}
		}
		// Score is recomputed from the whole history each time, with combo filled through the ref
		// argument.
		int combo = 1;
		PlayerManager.playStageScore = boardTool.GetScoreByHistory(ref combo);
		gameMainPlayManager.SetStageScore(PlayerManager.playStageScore);
		playCombo(combo);
		// Clear is checked before dead, so a board that is both cleared and stuck counts as
		// cleared.
		if (boardTool.isClear()) {
			isPlay = false;
			gameMainPlayManager.OnClear();
		} else if (boardTool.isDead()) {
			isPlay = false;
			gameMainPlayManager.OnDead();
		}
	}

	//-----------------------------------------------------------

	private void playCombo(int combo)
	{
		// Combo effects appear only in Stage mode; a combo of 1 or less shows nothing, and 6 or
		// more plays the top effect.
		if (PlayerManager.playMode != PlayMode.Stage) {
			return;
		}
		switch (combo) {
		case 2:
			gameMainPlayManager.PlaySound(SoundID.Combo2);
			StartCoroutine(PlayComboAnim("combo_double"));
			break;
		case 3:
			gameMainPlayManager.PlaySound(SoundID.Combo3);
			StartCoroutine(PlayComboAnim("combo_triple"));
			break;
		case 4:
			gameMainPlayManager.PlaySound(SoundID.Combo4);
			StartCoroutine(PlayComboAnim("combo_quadra"));
			break;
		case 5:
			gameMainPlayManager.PlaySound(SoundID.Combo5);
			StartCoroutine(PlayComboAnim("combo_penta"));
			break;
		default:
			if (combo >= 6) {
				gameMainPlayManager.PlaySound(SoundID.ComboGod);
				StartCoroutine(PlayComboAnim("combo_god"));
			}
			break;
		}
	}

	//-----------------------------------------------------------

	private void OnDelPce(int pos, int playerID)
	{
		switch (PlayerManager.playMode) {
		case PlayMode.VsAI:
			// In VsAI each matched pair adds 2 to that player's count.
			gameMainPlayManager.VsAIAddCount(playerID, 2);
			break;
		}
	}

	//-----------------------------------------------------------

	public enum AIAction
	{
		Idle,
		Think,
		MoveBegin,
		ClickBegin,
		MoveEnd,
		ClickEnd,
	}

	private float aiMoveSpeed = 0.1f;
	private float aiIdleSec = 1;
	/// <summary>
	/// Starts in Think, so the AI searches on its first frame.
	/// </summary>
	private AIAction aiAction = AIAction.Think;
	private Vector3 aiTargetPointBegin;
	private Vector3 aiTargetPointEnd;
	private float aiMoveDistance;
	private int aiPosBegin;
	private int aiPosEnd;
	private float aiIdleBeginTime;

	/// <summary>
	/// Levels 0 to 2 set move speed and idle time; any other level keeps the current values,
	/// initially 0.1 and 1 second.
	/// </summary>
	private void AIInit()
	{
		aiIdleBeginTime = Time.time;
		switch (PlayerManager.netInfo.aiLevel) {
		case 0:
			aiMoveSpeed = 0.05f;
			aiIdleSec = 2f;
			break;
		case 1:
			aiMoveSpeed = 0.075f;
			aiIdleSec = 1.5f;
			break;
		case 2:
			aiMoveSpeed = 0.1f;
			aiIdleSec = 1;
			break;
		}
	}

	//-----

	private void AIRun()
	{
		switch (aiAction) {
		case AIAction.Idle:
			AIGoIdle();
			break;
		case AIAction.Think:
			AIGoThink();
			break;
		case AIAction.MoveBegin:
			AIGoMove(aiTargetPointBegin);
			break;
		case AIAction.ClickBegin:
			AIGoClickBegin();
			break;
		case AIAction.MoveEnd:
			AIGoMove(aiTargetPointEnd);
			break;
		case AIAction.ClickEnd:
			AIGoClickEnd();
			break;
		}
	}

	//-----

	private void AIGoIdle()
	{
		// Waits until idleSec has passed since aiIdleBeginTime, then thinks again.
		float idleSec = aiIdleSec;
		if (PlayerManager.hasClickControl) {
			idleSec /= 2;
		}
		if (Time.time > aiIdleBeginTime + idleSec) {
			aiAction = AIAction.Think;
		}
	}

	//-----

	private void AIGoThink()
	{
		// Reset first, so when no solution is found both stay EMPTY and the else branch runs.
		aiPosBegin = aiPosEnd = EMPTY;
		boardTool.AiFindSolve();
		boardTool.AiGetSolve(ref aiPosBegin, ref aiPosEnd);
		if (aiPosBegin >= 0 && aiPosEnd >= 0) {
			aiTargetPointBegin = boardPcePos[aiPosBegin];
			aiTargetPointEnd = boardPcePos[aiPosEnd];
			aiMoveDistance = Vector2.Distance(aiTargetPointBegin, table2PCursor.transform.position);
			aiAction = AIAction.MoveBegin;
		} else {
			// Pushes the next think about 999 seconds ahead; AIGoIdle adds idleSec to that time.
			aiIdleBeginTime = Time.time + 999; //---------- using for let AI wait player do something to speed up
			aiAction = AIAction.Idle;
		}
	}

	//-----

	private void AIGoMove(Vector3 target)
	{
		// Step is speed * (moveVal + 0.1), where moveVal is the distance already travelled in the
		// first half and the distance left in the second, so motion eases in and out; e.g. with
		// total 4 and speed 0.1, the first step is 0.01 and a step at the midpoint is 0.21.
		float speed = aiMoveSpeed;
		if (PlayerManager.hasClickControl) {
			speed *= 2;
		}
		float newMoveDistance = Vector2.Distance(target, table2PCursor.transform.position);
		if (newMoveDistance > speed) {
			float moveVal = newMoveDistance;
			if (moveVal > aiMoveDistance / 2) {
				moveVal = aiMoveDistance - newMoveDistance;
			}
			table2PCursor.transform.position += (target - table2PCursor.transform.position).normalized * speed * (moveVal + 0.1f);
		} else {
			// Within one speed of the target it snaps there and moves on to the matching click
			// state.
			table2PCursor.transform.position = target;
			if (aiAction == AIAction.MoveBegin) {
				aiAction = AIAction.ClickBegin;
			} else if (aiAction == AIAction.MoveEnd) {
				aiAction = AIAction.ClickEnd;
			}
		}
	}

	//-----

	private void AIGoClickBegin()
	{
		// Re-checks the planned pair before marking it, since the board may have changed during
		// the move; if the check fails, the AI idles and thinks again.
		if (boardTool.AiCheckSolve()) {
			PutLine(LineName.LineSelect, Pos2World.Pos2Fixpos(aiPosBegin), 1, 1);
			aiMoveDistance = Vector2.Distance(aiTargetPointEnd, table2PCursor.transform.position);
			aiAction = AIAction.MoveEnd;
		} else {
			aiIdleBeginTime = Time.time;
			aiAction = AIAction.Idle;
		}
	}

	//-----

	private void AIGoClickEnd()
	{
		// Re-validates the pair at the second click; on failure, player 1's lines and selection
		// marker are cleared and the AI idles again.
		if (boardTool.checkIsAbleDel(aiPosBegin, aiPosEnd)) {
			int[] pathData = new int[4];
			boardTool.GetDelPathData(ref pathData);
			DrawLineNew(pathData, 1);
			deleteSelectLine(1);
			OnDelPce(aiPosBegin, 1);
			GoDeletePce(aiPosBegin, aiPosEnd);
		} else {
			DelLine(1);
			deleteSelectLine(1);
		}
		aiIdleBeginTime = Time.time;
		aiAction = AIAction.Idle;
	}

	// cheater purpose
	public void CheaterGoClickEnd(int PosBegin, int PosEnd)
	{
		if (boardTool.checkIsAbleDel(PosBegin, PosEnd)) {
			int[] pathData = new int[4];
			boardTool.GetDelPathData(ref pathData);
			DrawLineNew(pathData, 1);
			deleteSelectLine(1);
			OnDelPce(PosBegin, 1);
			GoDeletePce(PosBegin, PosEnd);
		}
	}

	//-----------------------------------------------------------

	private void PutLine(LineName lineId, int fixPos, int playerID)
	{
		// Mode 0 stores the marker as a path line, so DelLine removes it.
		PutLine(lineId, fixPos, playerID, 0);
	}

	// lineMode 0=line 1=select 2=view
	private void PutLine(LineName lineId, int fixPos, int playerID, int lineMode)
	{
		// Out-of-range fix positions or player ids are ignored without creating an object.
		if (fixPos < 0 || fixPos >= (tableNCol + 2) * (tableNRow + 2)) {
			return;
		}
		if (playerID < 0 || playerID > 1) {
			return;
		}
		int line_obj_index = fixPos;
		if (playerID == 1) {
			lineId += (int)LineName.Line2PVertical; // 2P lines index
			// Player 1's markers use the second half of line_objs.
			line_obj_index += (tableNCol + 2) * (tableNRow + 2);
		}
		GameObject goLine = (GameObject)Instantiate(LinesObject[(int)lineId], boardPceFixPos[fixPos], transform.rotation);
		// Player 0 gets 999 and player 1 gets 998, so 1P lines draw above 2P lines.
		goLine.GetComponent<Renderer>().sortingOrder = 999 - playerID;
		goLine.transform.localScale = new Vector3(1.441f, 1.245f, 1);
		goLine.transform.parent = transform;
		// Modes 1 and 2 keep one object per player and replace the previous one; mode 0 keeps one
		// per fix cell per player. Any other mode leaves the new object untracked.
		if (lineMode == 1) { // Select line
			if(selectLine[playerID] != null) {
				Destroy(selectLine[playerID]);
			}
			selectLine[playerID] = goLine;
		} else if(lineMode == 0) { // Clear line
			if(line_objs[line_obj_index] != null) {
				Destroy(line_objs[line_obj_index]);
			}
			line_objs[line_obj_index] = goLine;
		} else if (lineMode == 2) { // View line
			if (viewLine[playerID] != null) {
				Destroy(viewLine[playerID]);
			}
			goLine.GetComponent<Renderer>().material.color = Color.green;
			viewLine[playerID] = goLine;
		}
	}

	//-----------------------------------------------------------

	private void deleteSelectLine(int playerID)
	{
		// Only destroys the object; the reference stays in the array until Unity treats it as
		// null.
		if (selectLine[playerID] != null) {
			Destroy(selectLine[playerID]);
		}
	}

	//-----------------------------------------------------------

	private void deleteViewLine(int playerID)
	{
		if (viewLine[playerID] != null) {
			Destroy(viewLine[playerID]);
		}
	}

	//-----------------------------------------------------------
	private void lineDrawTest()
	{
		// Places a player-1 path marker on every cell of the fix grid, stored in player 1's half
		// of line_objs.
		for (int i = 0; i < (tableNRow + 2) * (tableNCol + 2); i++) {
			PutLine(LineName.LineSelect, i, 1);
		}
	}

	//-----------------------------------------------------------

	void DrawLineNew(int[] posList, int playerID)
	{
		// Counts the leading non-EMPTY entries; a path needs at least two points to draw.
		int length = 0;
		for (int i = 0; i < posList.Length; i++) {
			if (posList[i] != EMPTY) {
				length++;
			} else {
				break;
			}
		}
		if (length < 2) {
			return;
		}
		// first solecte pce
		PutLine(LineName.LineSelect, posList[0], playerID);
		PutLine(LineName.LineSelect, posList[length - 1], playerID);
		// convert fixpos index to transform info
		Vector2[] pathPoints = new Vector2[length];
		for (int i = 0; i < length; i++) {
			pathPoints[i] = boardPceFixPos[posList[i]];
		}
		// Pulls the first and last points one unitLength toward their neighbours, so the stroke
		// does not start at the piece centres.
		pathPoints[0] += (pathPoints[1] - pathPoints[0]).normalized * drawClearLine[playerID].unitLength;
		pathPoints[length - 1] += (pathPoints[length - 2] - pathPoints[length - 1]).normalized * drawClearLine[playerID].unitLength;
		// go draw
		drawClearLine[playerID].Draw(pathPoints, () => { DelLine(playerID); });
	}

	// not used
	void DrawLine(int[] posList, int playerID)
	{
		int length = 0;
		for (int i = 0; i < posList.Length; i++) {
			if (posList[i] != EMPTY) {
				length++;
			} else {
				break;
			}
		}
		if (length < 2) {
			return;
		}
		LineName lineType; // vert hori topleft topright downleft downright
		int goDir = 0; // -1 1 -TABLE_N_COL-2 TABLE_N_COL+2
		int lastDir = 0; // -1 1 -TABLE_N_COL-2 TABLE_N_COL+2
		for (int i = 0; i < length - 1; i++) {
			// get dir
			int diff = posList[i + 1] - posList[i];
			// A difference of at least one fix-grid row (tableNCol+2) is vertical, anything
			// smaller is horizontal; e.g. with 10 columns, -24 means two rows up. A zero
			// difference ends drawing.
			if (diff <= -(tableNCol + 2)) {
				lineType = LineName.LineVertical;
				goDir = -(tableNCol + 2);
			} else if (diff >= tableNCol + 2) {
				lineType = LineName.LineVertical;
				goDir = tableNCol + 2;
			} else if (diff < 0) {
				lineType = LineName.LineHorizontal;
				goDir = -1;
			} else if (diff > 0) {
				lineType = LineName.LineHorizontal;
				goDir = 1;
			} else {
				return;
			}
			if (i != 0) {
				// select corner
				if ((lastDir == tableNCol + 2 && goDir == -1) || (lastDir == 1 && goDir == -(tableNCol + 2))) {
					PutLine(LineName.LineDownright, posList[i], playerID);
				} else if ((lastDir == tableNCol + 2 && goDir == 1) || (lastDir == -1 && goDir == -(tableNCol + 2))) {
					PutLine(LineName.LineDownleft, posList[i], playerID);
				} else if ((lastDir == -(tableNCol + 2) && goDir == -1) || (lastDir == 1 && goDir == tableNCol + 2)) {
					PutLine(LineName.LineTopright, posList[i], playerID);
				} else if ((lastDir == -(tableNCol + 2) && goDir == 1) || (lastDir == -1 && goDir == tableNCol + 2)) {
					PutLine(LineName.LineTopleft, posList[i], playerID);
				}
			} else {
				// first solecte pce
				PutLine(LineName.LineSelect, posList[0], playerID);
			}
			lastDir = goDir;
			// Walks from the current point toward the next one, placing a straight segment in each
			// cell between them, bounded by the grid.
			int curFixpos = posList[i] + goDir;
			while (curFixpos != posList[i + 1] && (curFixpos >= 0 && curFixpos < (tableNCol + 2) * (tableNRow + 2))) {
				PutLine(lineType, curFixpos, playerID);
				curFixpos += goDir;
			}
		}
		PutLine(LineName.LineSelect, posList[length - 1], playerID);
	}

	//

	private void PutPce(int pceId, int pcePos)
	{
		// Out-of-range cells are ignored, and any existing object in the cell is destroyed first.
		if (pcePos < 0 || pcePos >= tableNCol * tableNRow) {
			return;
		}
		
		if (pce_objs[pcePos] != null) {
			Destroy(pce_objs[pcePos]);
		}

		Vector3 position = boardPcePos[pcePos];
		if (boardTool.isMajon(pceId)) {
			GameObject PceMahjon = (GameObject)Instantiate(PceFace[pceId], position, transform.rotation);
			PceMahjon.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			// Mahjong pieces get colliders so they can be clicked, MoveShake for failed matches
			// and MovePath for undo.
			PceMahjon.GetComponent<Renderer>().sortingOrder = Pos2World.SortOrder(pcePos) * 2;
			PceMahjon.transform.parent = transform;
			PceMahjon.AddComponent<PolygonCollider2D>();
			PceMahjon.AddComponent<MoveShake>();
			PceMahjon.AddComponent<MovePath>();
			pce_objs[pcePos] = PceMahjon;
			boardTool.SetData(pcePos, pceId);
		} else if (boardTool.IsIdStone(pceId)) {
			GameObject PceStoneC = (GameObject)Instantiate(PceStone, position, transform.rotation);
			PceStoneC.transform.localScale = new Vector3(1, 1, 1);
			// Right-half cells use (pcePos XOR 7) * 2 and the rest pcePos * 2; e.g. cell 13 gives
			// 10 * 2 = 20 if it lies in the right half.
			PceStoneC.GetComponent<Renderer>().sortingOrder = ((pcePos % tableNCol) >= (tableNCol / 2)) ? ((pcePos ^ 7) * 2) : (pcePos * 2);
			PceStoneC.GetComponent<Renderer>().sortingLayerName = "Default";
			PceStoneC.transform.parent = transform;
			PceStoneC.AddComponent<MovePath>();
			pce_objs[pcePos] = PceStoneC;
			boardTool.SetData(pcePos, pceId);
		} else if (boardTool.IsIdFire(pceId)) {
			GameObject PceFireC = (GameObject)Instantiate(PceFire, position, transform.rotation);
			PceFireC.transform.localScale = new Vector3(1, 1, 1);
			PceFireC.GetComponent<Renderer>().sortingOrder = ((pcePos % tableNCol) >= (tableNCol / 2)) ? ((pcePos ^ 7) * 2) : (pcePos * 2);
			PceFireC.transform.parent = transform;
			PceFireC.AddComponent<PolygonCollider2D>();
			PceFireC.AddComponent<MoveShake>();
			PceFireC.AddComponent<MovePath>();
			pce_objs[pcePos] = PceFireC;
			boardTool.SetData(pcePos, pceId);
		} else if (boardTool.IsIdBomb(pceId)) {
			GameObject PceBombC = (GameObject)Instantiate(PceBomb, position, transform.rotation);
			PceBombC.transform.localScale = new Vector3(1, 1, 1);
			PceBombC.GetComponent<Renderer>().sortingOrder = ((pcePos % tableNCol) >= (tableNCol / 2)) ? ((pcePos ^ 7) * 2) : (pcePos * 2);
			PceBombC.transform.parent = transform;
			PceBombC.AddComponent<PolygonCollider2D>();
			PceBombC.AddComponent<MoveShake>();
			PceBombC.AddComponent<MovePath>();
			pce_objs[pcePos] = PceBombC;
			boardTool.SetData(pcePos, pceId);
		}
	}

	//-----------------------------------------------------------

	private void DelPce(int pcePos)
	{
		// Keeps BoardTool data in step with the objects, even for cells that were already empty.
		if (pce_objs[pcePos] != null) {
			Destroy(pce_objs[pcePos]);
		}
		pce_objs[pcePos] = null;
		boardTool.SetData(pcePos, EMPTY);
	}

	//-----------------------------------------------------------

	private void DelLine(int playerID)
	{
		// Player 1 starts at the second half of line_objs, matching PutLine.
		int line_obj_index = 0;
		if(playerID == 1) {
			line_obj_index = (tableNCol + 2) * (tableNRow + 2);
		}
		for (int i = 0; i < (tableNCol + 2) * (tableNRow + 2); i++) {
			// delete game objects
			if(line_objs[line_obj_index] != null) {
				Destroy(line_objs[line_obj_index]);
			}
			// reset things
			line_objs[line_obj_index] = null;
			line_obj_index++;
		}
	}

	//-----------------------------------------------------------

	private IEnumerator waitDelLine(int playerID)
	{
		// Removes the player's lines after waitLineShowTime.
		yield return new WaitForSeconds(waitLineShowTime);
		DelLine(playerID);
	}

	//-----------------------------------------------------------

	private IEnumerator PlayBombAnim(int bombPos)
	{
		// Drawn at the bomb cell with sorting 999; the deletion runs without waiting, and only
		// this object waits waitBombShowTime before it is destroyed.
		GameObject go = (GameObject)Instantiate(BombAnim, boardPcePos[bombPos], transform.rotation);
		go.GetComponent<Animator>().Play("bomb");
		go.GetComponent<Renderer>().sortingOrder = 999;
		yield return new WaitForSeconds(waitBombShowTime);
		Destroy(go);
	}

	//-----------------------------------------------------------

	private IEnumerator PlayComboAnim(string stateName)
	{
		// Shown at a fixed world point (0, -4.5) and destroyed after 5 seconds.
		GameObject go = (GameObject)Instantiate(ComboAnim);
		go.transform.position = new Vector3(0, -4.5f, 0);
		go.GetComponent<Animator>().Play(stateName);
		yield return new WaitForSeconds(5);
		Destroy(go);
	}

	//-----------------------------------------------------------

	private int findPosByObj(GameObject obj)
	{
		// Linear search through pce_objs; returns EMPTY when the object is not a board piece.
		for (int i = 0; i < tableNRow * tableNCol; i++) {
			if (pce_objs[i] == obj) {
				return i;
			}
		}
		return EMPTY;
	}

	//-----------------------------------------------------------

	public void UndoOneStep()
	{
		// Nodes are read until the first null entry; each one is recreated with PutPce and then
		// flown into place.
		BoardTool.PlayNode[] undoNodes = boardTool.UndoOneStep();
		foreach (BoardTool.PlayNode node in undoNodes) {
			if (node == null) {
				break;
			}
			PutPce(node.pce, node.pos);
			// The path starts midway between the two middle cells of row 0, goes to the top-row
			// cell of the piece's column, then to its own cell; e.g. with 10 columns it starts
			// between cells 4 and 5.
			Vector3[] posPath = {
				(boardPcePos[BoardTool.tableNCol / 2] + boardPcePos[BoardTool.tableNCol / 2 - 1]) / 2,
				boardPcePos[node.pos % BoardTool.tableNCol],
				boardPcePos[node.pos]
			};
			pce_objs[node.pos].GetComponent<MovePath>().Play(posPath, 0.5f);
		}
	}

	/// <summary>
	/// Blocks player input, undoes one step every 0.5 seconds while SearchSolutions returns EMPTY
	/// for both cells, then returns control once a matchable pair exists.
	/// </summary>
	public IEnumerator UndoWhileDead()
	{
		isPlay = false;
		while (true) {
			int[] solution = boardTool.SearchSolutions();
			if (solution[0] == EMPTY && solution[1] == EMPTY) {
				UndoOneStep();
				gameMainPlayManager.SetStageScore(boardTool.GetScoreByHistory());
				gameMainPlayManager.PlaySound(SoundID.GameUndo);
				yield return new WaitForSeconds(0.5f);
			} else {
				break;
			}
		}
		isPlay = true;
	}

}
