/*
 * Holds a 7-row by 12-column pair-matching board as a flat array of piece ids and answers
 * questions about it. It tests whether two cells can be linked by a path of at most three straight
 * segments through empty cells or around the outer edge, whether the board is cleared or stuck,
 * and which pair to remove next. Removals go into a history that drives scoring and undo;
 * SaveHistory reads the id still on the cell, so it has to run before the cell is cleared. Hint
 * search first replays a stored answer file for the current stage, then falls back to a
 * depth-limited search. That search keeps the board, a per-kind position dictionary and a visited
 * set in shared fields, and each recursive step backs them up and restores them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class BoardTool : MonoBehaviour {
	/// <summary>
	/// One removal record: the cell index and the piece id it held, which UndoOnePce writes back.
	/// </summary>
	public class PlayNode {
		public int pos;
		public int pce;
	}

	/// <summary>
	/// Row-major cells, index = row * tableNCol + col, so 84 cells at the default size; each holds
	/// a piece id or EMPTY.
	/// </summary>
	private int[] tablePceData = new int[tableNRow * tableNCol];
	public static int tableNCol = 12;//行、水平排的数量
	public static int tableNRow = 7;//高、垂直排的数量
	private const int EMPTY = -1;
	/// <summary>
	/// Ids 0 to 41 other than PCE_STONE are ordinary tiles (see isMajon); stones block paths and
	/// are cleared only by a bomb blast, and a bomb pairs only with fire.
	/// </summary>
	private const int PCE_STONE = 37;
	private const int PCE_FIRE = 44;
	private const int PCE_BOMB = 49;

	/// <summary>
	/// Corner points of the last path found by searchIsPathOk, stored from target back to start as
	/// padded-grid indices, with -1 in unused slots.
	/// </summary>
	private int[] delPathData = new int[4] { -1, -1, -1, -1 };
	private int delPathIndex = 0;

	// ----------------------
	// Replayer here!
	// ----------------------

	public PlayNode[] history = new PlayNode[tableNRow * tableNCol];
	/// <summary>
	/// Number of valid history entries; slots past it are overwritten by the next SaveHistory.
	/// </summary>
	private int historyLength = 0;

	public int GetScoreByHistory() {
		int numCombo = 0;
		return GetScoreByHistory(ref numCombo);
	}

	/// <summary>
	/// Walks the history move by move: a tile pair is two entries, and a bomb-fire pair is two
	/// entries plus the stones saved right after it. Each move scores its entry count times
	/// 2^bonus. The bonus grows by one, up to 5, while moves repeat the same tile id (all bomb
	/// moves share one id) and resets otherwise. Example: two pairs of tile 5 in a row score 2*1 +
	/// 2*2 = 6 with numCombo 2; a following bomb move blasting two stones resets the bonus and adds
	/// 4.
	/// </summary>
	public int GetScoreByHistory(ref int numCombo) {
		int score = 0;
		int comboPceId = -1;
		int curCombo = -1;
		int earnBonus = 0;
		int step = 0;
		for (int i = 0; i < historyLength; i += step) {
			PlayNode firstPiece = this.history[i];
			PlayNode secondPiece = this.history[i + 1];
			if (isMajon(firstPiece.pce)) {
				step = 2;
				curCombo = firstPiece.pce;
			} else if (firstPiece.pce == PCE_BOMB || secondPiece.pce == PCE_BOMB) {
				step = 2;
				curCombo = PCE_BOMB;
				while (i + step < historyLength && this.history[i + step].pce == PCE_STONE) {
					step++;
				}
			} else {
				// An entry that starts neither kind of move ends scoring there.
				break;
			}
			if (curCombo == comboPceId) {
				earnBonus++;
				if (earnBonus > 5) {
					earnBonus = 5;
				}
			} else {
				earnBonus = 0;
			}
			comboPceId = curCombo;
			score += step * (1 << earnBonus);
		}
		// Streak length at the last scored move; with an empty history this is 1.
		numCombo = earnBonus + 1;
		return score;
	}

	/// <summary>
	/// The scorer and UndoOneStep read a bomb move as its pair followed by the blasted stones, so
	/// the stones are saved after the pair.
	/// </summary>
	public void SaveHistory(int pos) {
		int pceId = this.GetData(pos);
		PlayNode node = new PlayNode();
		node.pos = pos;
		node.pce = pceId;
		history[historyLength] = node;
		historyLength++;
	}

	/// <summary>
	/// Pops the last entry and writes its piece id back onto the cell; returns null when the
	/// history is empty.
	/// </summary>
	public PlayNode UndoOnePce() {
		if (historyLength == 0)
			return null;
		historyLength -= 1;
		PlayNode node = history[historyLength];
		SetData(node.pos, node.pce);
		return node;
	}

	/// <summary>
	/// Pops entries until two non-stone pieces are restored, so one pair is undone together with
	/// any stones saved after it. The nodes come back newest first, with fewer than two non-stones
	/// if the history runs out.
	/// </summary>
	public PlayNode[] UndoOneStep() {
		List<PlayNode> nodes = new List<PlayNode>();
		int nonStoneCount = 0;
		while (true) {
			PlayNode node = UndoOnePce();
			if (node == null)
				break;
			nodes.Add(node);
			if (node.pce != PCE_STONE)
				nonStoneCount++;
			if (nonStoneCount == 2)
				break;
		}
		return nodes.ToArray();
	}

	private void DelPce(int pos) {
		tablePceData[pos] = EMPTY;
	}

	public int GetData(int pos) {
		return tablePceData[pos];
	}

	public void SetData(int pos, int pceId) {
		tablePceData[pos] = pceId;
	}

	public bool IsStone(int pos) {
		return GetData(pos) == PCE_STONE;
	}

	public bool IsFire(int pos) {
		return GetData(pos) == PCE_FIRE;
	}

	public bool IsBomb(int pos) {
		return GetData(pos) == PCE_BOMB;
	}

	/// <summary>
	/// Id-only test: the same tile id, or one bomb and one fire in either order. A cell never pairs
	/// with itself, which also makes (-1,-1) return false without reading the array.
	/// </summary>
	public bool IsMaybeDel(int posA, int posB) {
		if (posA == posB)
			return false;
		if (isMajon(GetData(posA)) && GetData(posA) == GetData(posB))
			return true;
		if (IsBomb(posA) && IsFire(posB))
			return true;
		if (IsFire(posA) && IsBomb(posB))
			return true;
		return false;
	}

	public bool IsIdStone(int pceId) {
		return pceId == PCE_STONE;
	}

	public bool IsIdFire(int pceId) {
		return pceId == PCE_FIRE;
	}

	public bool IsIdBomb(int pceId) {
		return pceId == PCE_BOMB;
	}

	/// <summary>
	/// The caller's array must hold at least four entries.
	/// </summary>
	public void GetDelPathData(ref int[] pathData) {
		for (int i = 0; i < 4; i++) {
			pathData[i] = this.delPathData[i];
		}
	}

	public bool isMajon(int pceID) {
		return pceID >= 0 && pceID < 42 && pceID != PCE_STONE && pceID != PCE_FIRE && pceID != PCE_BOMB;
	}

	/// <summary>
	/// Copies the board into a grid with a one-cell EMPTY border (9 by 14 at the default size) so
	/// paths may run around the outside, then allows two turns. Example: cell 13 (row 1, col 1)
	/// maps to (1+1)*14 + 1+1 = 30.
	/// </summary>
	public bool checkIsAbleDel(int posA, int posB) {
		if (!IsMaybeDel(posA, posB)) {
			return false;
		}
		int[] searchTable = new int[(tableNRow + 2) * (tableNCol + 2)];
		for (int i = 0; i < tableNRow + 2; i++) {
			for (int j = 0; j < tableNCol + 2; j++) {
				searchTable[i * (tableNCol + 2) + j] = i == 0 || i == tableNRow + 1 || j == 0 || j == tableNCol + 1 ? EMPTY : GetData((i - 1) * (tableNCol) + j - 1);
			}
		}
		int searchPosA = (posA / tableNCol + 1) * (tableNCol + 2) + posA % tableNCol + 1;
		int searchPosB = (posB / tableNCol + 1) * (tableNCol + 2) + posB % tableNCol + 1;
		return this.searchIsPathOk(ref searchTable, searchPosA, searchPosB, 2, -1);
	}

	/// <summary>
	/// Tries a straight line first, then recurses from each empty cell along each ray with one turn
	/// fewer. A call with prewDir only tries the two directions perpendicular to it, so each
	/// recursion level is a real turn. Directions are 0 up, 1 down, 2 left, 3 right. A ray stops at
	/// the grid edge or at any non-empty cell, but reaching posB succeeds before that check.
	/// </summary>
	private bool searchIsPathOk(ref int[] searchTable, int posA, int posB, int countTruns, int prewDir) {
		int[] dirX = new int[4] { 0, 0, -1, 1 };
		int[] dirY = new int[4] { -1, 1, 0, 0 };
		int posBIdX = posB % (tableNCol + 2);
		int posBIdY = posB / (tableNCol + 2);
		// Reset on every call; only the calls on the successful chain write afterwards, innermost
		// first, so the slots end as target, corners, start.
		this.delPathData = new int[4] { -1, -1, -1, -1 };
		this.delPathIndex = 0;
		int[] dirSortArr = new int[4];
		// Order is vertical toward posB, horizontal toward posB, then the two directions away from
		// it.
		if (posA / (tableNCol + 2) > posB / (tableNCol + 2)) {
			dirSortArr[0] = 0;
			dirSortArr[2] = 1;
		} else if (posA / (tableNCol + 2) <= posB / (tableNCol + 2)) {
			dirSortArr[0] = 1;
			dirSortArr[2] = 0;
		}
		if (posA % (tableNCol + 2) > posB % (tableNCol + 2)) {
			dirSortArr[1] = 2;
			dirSortArr[3] = 3;
		} else if (posA % (tableNCol + 2) <= posB % (tableNCol + 2)) {
			dirSortArr[1] = 3;
			dirSortArr[3] = 2;
		}

		for (int i = 0; i < 4; i++) {
			int dir = dirSortArr[i];
			if (prewDir >= 0 && prewDir < 2 && dir < 2)
				continue;
			if (prewDir >= 2 && prewDir >= 2 && dir >= 2)
				continue;
			int nowX = posA % (tableNCol + 2);
			int nowY = posA / (tableNCol + 2);
			int rawPos = posA;
			while (true) {
				nowX += dirX[dir];
				nowY += dirY[dir];
				rawPos += (dirY[dir] * (tableNCol + 2) + dirX[dir]);
				if (nowX < 0 || nowX >= tableNCol + 2 || nowY < 0 || nowY >= tableNRow + 2)
					break;
				if (nowX == posBIdX && nowY == posBIdY) {
					this.delPathData[this.delPathIndex++] = posB;
					this.delPathData[this.delPathIndex++] = posA;
					return true;
				}
				if (searchTable[rawPos] != EMPTY)
					break; //Hit a pce, Can't go through.
			}
		}

		for (int i = 0; i < 4; i++) {
			int dir = dirSortArr[i];
			if (prewDir >= 0 && prewDir < 2 && dir < 2)
				continue;
			if (prewDir >= 2 && prewDir >= 2 && dir >= 2)
				continue;
			int nowX = posA % (tableNCol + 2);
			int nowY = posA / (tableNCol + 2);
			int rawPos = posA;
			while (true) {
				nowX += dirX[dir];
				nowY += dirY[dir];
				rawPos += (dirY[dir] * (tableNCol + 2) + dirX[dir]);
				if (nowX < 0 || nowX >= tableNCol + 2 || nowY < 0 || nowY >= tableNRow + 2)
					break;
				if (searchTable[rawPos] != EMPTY)
					break; //Hit a pce, Can't go through.
				// Each empty cell on the ray is tried as a corner.
				if (countTruns > 0 && this.searchIsPathOk(ref searchTable, rawPos, posB, countTruns - 1, dir)) {
					this.delPathData[this.delPathIndex++] = posA;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Runs the full path test on every pair of tile, bomb or fire cells; returns true when none
	/// can be removed, including when no such pieces are left.
	/// </summary>
	public bool isDead() {
		for (int i = 0; i < tableNRow * tableNCol - 1; i++) {
			if (isMajon(GetData(i)) || IsBomb(i) || IsFire(i)) {
				for (int j = i + 1; j < tableNRow * tableNCol; j++) {
					if (this.checkIsAbleDel(i, j)) {
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Stones left on the board do not stop it counting as cleared.
	/// </summary>
	public bool isClear() {
		for (int i = 0; i < tableNRow * tableNCol; i++) {
			if (isMajon(GetData(i)) || IsBomb(i) || IsFire(i)) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Pair found by AiFindSolve, or -1 for both when none was found, in which case AiCheckSolve
	/// returns false.
	/// </summary>
	int aiPosA = EMPTY;
	int aiPosB = EMPTY;

	/// <summary>
	/// Scans cells cyclically from random offsets, so the chosen pair can differ between calls when
	/// several exist, and keeps the first removable pair.
	/// </summary>
	public void AiFindSolve() {
		int startA = UnityEngine.Random.Range(0, tableNRow * tableNCol - 1);
		int startB = UnityEngine.Random.Range(0, tableNRow * tableNCol - 1);
		int seekA, seekB;
		aiPosA = -1;
		aiPosB = -1;
		for (int i = 0; i < tableNRow * tableNCol; i++) {
			seekA = (startA + i) % (tableNRow * tableNCol);
			if (isMajon(GetData(seekA)) || IsBomb(seekA) || IsFire(seekA)) {
				for (int j = 0; j < tableNRow * tableNCol; j++) {
					seekB = (startB + j) % (tableNRow * tableNCol);
					if (this.checkIsAbleDel(seekA, seekB)) {
						aiPosA = seekA;
						aiPosB = seekB;
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Re-tests the stored pair against the current board, so a hint made stale by later changes is
	/// caught.
	/// </summary>
	public bool AiCheckSolve() {
		return this.checkIsAbleDel(aiPosA, aiPosB);
	}

	public void AiGetSolve(ref int posA, ref int posB) {
		posA = aiPosA;
		posB = aiPosB;
	}

	int nodeCounter;
	/// <summary>
	/// Seconds of real time a search may run; past it the recursive steps return -2 markers.
	/// </summary>
	float timeLimit = 10;
	float searchStartTime;

	/// <summary>
	/// Backs up the board, runs the search, restores the board and returns the first pair of a
	/// solution. Returns -1 twice when nothing was found or time ran out, since a -2 marker is
	/// negative too.
	/// </summary>
	public int[] SearchSolutions() {
		List<int> result = new List<int>();
		nodeCounter = 0;
		searchStartTime = Time.realtimeSinceStartup;
		int[] backUpPceData = new int[tablePceData.Length];
		Array.Copy(tablePceData, backUpPceData, tablePceData.Length);
		int[] ans = SearchSolutionInNowBoard();
		Array.Copy(backUpPceData, tablePceData, backUpPceData.Length);
		float timeUsed = Time.realtimeSinceStartup - searchStartTime;
		if (timeUsed >= timeLimit) {
			Debug.Log("TIMEOUT!!!");
		}
		Debug.Log("Node : " + nodeCounter + "   Time Used : " + timeUsed + "  MoveSets : " + this.boardData.moveSets.Count);
		if (ans[0] >= 0) {
			result.Add(ans[0]);
			result.Add(ans[1]);
		} else {
			return new int[] { -1, -1 };
		}
		return result.ToArray();
	}

	/// <summary>
	/// The answer file is tried before any search.
	/// </summary>
	private int[] SearchSolutionInNowBoard() {
		this.boardData.Init(this, tablePceData);
		//check some pce id count is only 1
		if (this.isImpossibleBoard(this.boardData.sortedKeys))
			return new int[] { -1, -1 };
		ansList = this.ParseCheatTextToList();
		return TryAnsFromCheatText();
	}

	//The ans be made by my new Algorithm
	int[] SearchPerfectAns() {
		// Returns the first pair of a removal order that empties one whole kind on its own, trying
		// kinds in sortedKeys order; stays -1 when no kind can be emptied.
		int[] ans = new int[] { -1, -1 };
		int pceKindCount = this.boardData.ChessDic.Count;
		for (short i = 0; i < pceKindCount; i++) {
			List<int> posList = this.boardData.ChessDic[this.boardData.sortedKeys[i]].Select(x => (int)x).ToList();
			if (this.checkIsAbleDelAll(posList, ref ans)) {
				return ans;
			}
		}
		return ans;
	}

	public bool manualDepth = false;
	/// <summary>
	/// Depth used when manualDepth is set; GenDepth also stores each depth it picks here.
	/// </summary>
	public int depth = 4;

	//Run DFS.
	private int[] PruneAndSearch(int depth) {
		// The time check comes first, so every level of the recursion gives up once the limit
		// passes.
		if ((Time.realtimeSinceStartup - this.searchStartTime) > this.timeLimit) {
			return new int[] { -2, -2 };
		}
		// The sorted deleted positions identify the set of pairs taken regardless of order, so a
		// set already reached through another order is cut off as a failure.
		this.boardData.deletedPce.Sort();
		string now = ParseListToString(this.boardData.deletedPce);
		if (this.boardData.usedMoves.Contains(now)) {
			return new int[] { -1, -1 };
		} else {
			this.boardData.usedMoves.Add(now);
		}

		// At the depth limit the rest of the board goes to SearchBrutely.
		if (depth == 0) {
			return SearchBrutely();
		}
		List<short> sortedKeys = new List<short>();
		List<short> valueLength = new List<short>();
		this.SortDictionary(ref sortedKeys, ref valueLength);
		if (this.isImpossibleBoard(sortedKeys))
			return new int[] { -1, -1 };
		Dictionary<short, List<short>> backUpChessDic = new Dictionary<short, List<short>>();
		this.boardData.CopyDic(backUpChessDic, this.boardData.ChessDic);
		int[] backUpPceData = new int[tablePceData.Length];
		Array.Copy(tablePceData, backUpPceData, tablePceData.Length);

		// Tries moveSets from last to first. After each trial the board, dictionary and deleted
		// list are restored, so each sibling starts from the same state.
		for (int i = this.boardData.moveSets.Count - 1; i >= 0; i--) {
			int posA = this.boardData.moveSets[i][0];
			int posB = this.boardData.moveSets[i][1];
			if (this.checkIsAbleDel(posA, posB)) {
				short delPceId = (short)this.GetData(posA);
				this.DelPair(posA, posB);
				this.boardData.deletedPce.Add(posA);
				this.boardData.deletedPce.Add(posB);
				if (!this.boardData.ChessDic[delPceId].Remove((short)posA) || !this.boardData.ChessDic[delPceId].Remove((short)posB)) {
					Debug.Log("removing error");
				}
				// A kind with no positions left is dropped, so ChessDic.Count counts the kinds
				// still on the board.
				if (this.boardData.ChessDic[delPceId].Count == 0) {
					this.boardData.ChessDic.Remove(delPceId);
				}
				int[] ans = PruneAndSearch(depth - 1);
				nodeCounter++;
				Array.Copy(backUpPceData, tablePceData, backUpPceData.Length);
				this.boardData.CopyDic(this.boardData.ChessDic, backUpChessDic);
				this.boardData.deletedPce.Remove(posA);
				this.boardData.deletedPce.Remove(posB);
				// Negative answers include timeouts; the first success returns the pair taken at
				// this level.
				if (ans[0] < 0) {
					continue;
				} else {
					return new int[] { posA, posB };
				}
			}
		}
		return new int[] { -1, -1 };
	}

	//Try to ans
	List<int> ansList;

	/// <summary>
	/// Walks the answer-file pairs in order and takes the first one that can be removed now. If
	/// that clears the board it is the answer. If it leaves the board stuck or impossible, the
	/// board is restored and the next listed pair is tried. Otherwise the recursion decides this
	/// level; it rereads the list from the start and skips pairs already gone, since their cells
	/// are empty. When no listed pair applies, including the -1,-1 list for a missing file, the
	/// dictionary is rebuilt and the depth-limited search takes over.
	/// </summary>
	private int[] TryAnsFromCheatText() {
		int[] backUpPceData = new int[tablePceData.Length];
		Array.Copy(tablePceData, backUpPceData, tablePceData.Length);
		for (int i = 0; i < ansList.Count; i += 2) {
			if (this.checkIsAbleDel(ansList[i], ansList[i + 1])) {
				this.DelPair(ansList[i], ansList[i + 1]);
				if (this.isClear()) {
					return new int[] { ansList[i], ansList[i + 1] };
				}
				if (this.isDead() || this.isImpossibleBoard()) {
					Array.Copy(backUpPceData, tablePceData, tablePceData.Length);
					continue;
				}
				int[] nextAns = TryAnsFromCheatText();
				Array.Copy(backUpPceData, tablePceData, tablePceData.Length);
				if (nextAns[0] < 0)
					return nextAns;
				return new int[] { ansList[i], ansList[i + 1] };
			}
		}
		this.boardData.UpdateDic(this.tablePceData);
		return PruneAndSearch(GenDepth());
	}

	/// <summary>
	/// True when some position of some kind has no partner of the same kind that passes the relaxed
	/// isPossibleDel test; cdKeys must list every ChessDic key.
	/// </summary>
	private bool isImpossibleBoard(List<short> cdKeys) {
		for (short i = 0; i < this.boardData.ChessDic.Count; i++) {
			for (int j = 0; j < this.boardData.ChessDic[cdKeys[i]].Count; j++) {
				if (this.isDeadPce(cdKeys[i], j))
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Reads the board array directly and applies isDeadPceByPos to each tile, bomb or fire cell.
	/// </summary>
	private bool isImpossibleBoard() {
		for (int i = 0; i < tableNCol * tableNRow; i++) {
			if (this.isMajon(tablePceData[i]) || this.IsIdBomb(tablePceData[i]) || this.IsIdFire(tablePceData[i])) {
				if (this.isDeadPceByPos(tablePceData[i], i))
					return true;
			}
		}
		return false;
	}

	private bool isDeadPce(int targetId, int targetIndex) {
		for (short i = 0; i < this.boardData.ChessDic[(short)targetId].Count; i++) {
			if (i != targetIndex) {
				if (this.isPossibleDel(this.boardData.ChessDic[(short)targetId][targetIndex], this.boardData.ChessDic[(short)targetId][i])) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// A bomb needs some fire, a fire some bomb, and a tile another tile of its id, each passing
	/// isPossibleDel; without one the piece counts as dead.
	/// </summary>
	private bool isDeadPceByPos(int targetId, int targetPos) {
		for (int i = 0; i < tableNCol * tableNRow; i++) {
			if (i != targetPos) {
				switch (targetId) {
					case PCE_BOMB:
						if (this.tablePceData[i] == PCE_FIRE) {
							if (this.isPossibleDel(targetPos, i)) {
								return false;
							}
						}
						break;
					case PCE_FIRE:
						if (this.tablePceData[i] == PCE_BOMB) {
							if (this.isPossibleDel(targetPos, i)) {
								return false;
							}
						}
						break;
					default:
						if (this.tablePceData[i] == targetId) {
							if (this.isPossibleDel(targetPos, i)) {
								return false;
							}
						}
						break;
				}
			}
		}
		return true;
	}

	//Just predict the possibility of deleting. Not really check it
	public bool isPossibleDel(int posA, int posB) {
		int[] searchTable = new int[(tableNRow + 2) * (tableNCol + 2)];
		for (int i = 0; i < tableNRow + 2; i++) {
			for (int j = 0; j < tableNCol + 2; j++) {
				int pos = (i - 1) * (tableNCol) + j - 1;
				int searchPos = i * (tableNCol + 2) + j;
				int pceId = i == 0 || i == tableNRow + 1 || j == 0 || j == tableNCol + 1 ? EMPTY : GetData(pos);
				switch (pceId) {
					case PCE_STONE:
						searchTable[searchPos] = PCE_STONE;
						break;
					default:
						searchTable[searchPos] = EMPTY;
						break;
				}
			}
		}
		for (int i = 0; i < tableNCol * tableNRow; i++) {
			int searchPos = (i / tableNCol + 1) * (tableNCol + 2) + i % tableNCol + 1;
			switch (this.GetData(i)) {
				case PCE_BOMB:
					// The row and column checks keep neighbours on the board, so a bomb in column
					// 0 does not clear a stone at the end of the row above.
					if (i - tableNCol >= 0 && this.IsStone(i - tableNCol)) {
						searchTable[searchPos - (tableNCol + 2)] = EMPTY;
					}
					if (i + tableNCol < tableNRow * tableNCol && this.IsStone(i + tableNCol)) {
						searchTable[searchPos + (tableNCol + 2)] = EMPTY;
					}
					if (i % tableNCol > 0 && this.IsStone(i - 1)) {
						searchTable[searchPos - 1] = EMPTY;
					}
					if (i % tableNCol < tableNCol - 1 && this.IsStone(i + 1)) {
						searchTable[searchPos + 1] = EMPTY;
					}
					break;
			}
		}
		int searchPosA = (posA / tableNCol + 1) * (tableNCol + 2) + posA % tableNCol + 1;
		int searchPosB = (posB / tableNCol + 1) * (tableNCol + 2) + posB % tableNCol + 1;
		return this.searchIsPathOk(ref searchTable, searchPosA, searchPosB, 2, -1);
	}

	BoardData boardData = new BoardData();

	/// <summary>
	/// Unlimited-depth search over ChessDic, visiting kinds from fewest to most positions. The
	/// first phase looks for a kind that can be emptied on its own and commits to the first pair of
	/// that clearing, returning the recursive result either way. Only when no kind qualifies does
	/// the second phase try every removable same-kind pair, moving on after a failed subtree.
	/// Returns the first pair of a full clearing, -1 twice on failure and -2 twice on timeout.
	/// </summary>
	private int[] SearchBrutely() {
		if ((Time.realtimeSinceStartup - this.searchStartTime) > this.timeLimit) {
			return new int[] { -2, -2 };
		}

		int[] ans = new int[] { -1, -1 };
		int[] deletedPos = new int[] { -1, -1 };

		List<short> sortedKeys = new List<short>();
		List<short> valueLength = new List<short>();
		this.SortDictionary(ref sortedKeys, ref valueLength);

		if (this.isImpossibleBoard(sortedKeys))
			return new int[] { -1, -1 };

		Dictionary<short, List<short>> backUpChessDic = new Dictionary<short, List<short>>();
		this.boardData.CopyDic(backUpChessDic, this.boardData.ChessDic);
		int[] backUpPceData = new int[tablePceData.Length];
		Array.Copy(tablePceData, backUpPceData, tablePceData.Length);

		int pceKindCount = this.boardData.ChessDic.Count;
		for (short keyIndex = 0; keyIndex < pceKindCount; keyIndex++) {
			List<int> posList = this.boardData.ChessDic[sortedKeys[keyIndex]].Select(i => (int)i).ToList();
			if (checkIsAbleDelAll(posList, ref deletedPos)) {
				DelPair(deletedPos[0], deletedPos[1]);
				if (!this.boardData.ChessDic[sortedKeys[keyIndex]].Remove((short)deletedPos[0]) ||
					!this.boardData.ChessDic[sortedKeys[keyIndex]].Remove((short)deletedPos[1])) {
					Debug.Log("removing error");
				}
				if (this.boardData.ChessDic[sortedKeys[keyIndex]].Count == 0) {
					this.boardData.ChessDic.Remove(sortedKeys[keyIndex]);
				}
				// With kinds left, recurse; with none, this pair finishes the board.
				if (this.boardData.ChessDic.Count != 0) {
					int[] resultAns = SearchBrutely();
					nodeCounter++;
					Array.Copy(backUpPceData, tablePceData, backUpPceData.Length);
					this.boardData.CopyDic(this.boardData.ChessDic, backUpChessDic);
					if (resultAns[0] < 0) {
						return resultAns;
					} else {
						ans[0] = deletedPos[0];
						ans[1] = deletedPos[1];
						return ans;
					}
				} else {
					Array.Copy(backUpPceData, tablePceData, backUpPceData.Length);
					ans[0] = deletedPos[0];
					ans[1] = deletedPos[1];
					return ans;
				}
			}
		}

		for (short keyIndex = 0; keyIndex < pceKindCount; keyIndex++) {
			List<int> posList = this.boardData.ChessDic[sortedKeys[keyIndex]].Select(i => (int)i).ToList();
			for (int checkIndexA = 0; checkIndexA < posList.Count - 1; checkIndexA++) {
				for (int checkIndexB = checkIndexA + 1; checkIndexB < posList.Count; checkIndexB++) {
					if (checkIsAbleDel(posList[checkIndexA], posList[checkIndexB])) {
						DelPair(posList[checkIndexA], posList[checkIndexB]);
						if (!this.boardData.ChessDic[sortedKeys[keyIndex]].Remove((short)posList[checkIndexA]) ||
							!this.boardData.ChessDic[sortedKeys[keyIndex]].Remove((short)posList[checkIndexB])) {
							Debug.Log("removing error");
						}
						if (this.boardData.ChessDic[sortedKeys[keyIndex]].Count == 0) {
							this.boardData.ChessDic.Remove(sortedKeys[keyIndex]);
						}
						if (this.boardData.ChessDic.Count != 0) {
							int[] resultAns = SearchBrutely();
							nodeCounter++;
							Array.Copy(backUpPceData, tablePceData, backUpPceData.Length);
							this.boardData.CopyDic(this.boardData.ChessDic, backUpChessDic);
							if (resultAns[0] < 0) {
								continue;
							} else {
								ans[0] = posList[checkIndexA];
								ans[1] = posList[checkIndexB];
								return ans;
							}
						} else {
							Array.Copy(backUpPceData, tablePceData, backUpPceData.Length);
							ans[0] = posList[checkIndexA];
							ans[1] = posList[checkIndexB];
							return ans;
						}

					}
				}
			}
		}
		return ans;
	}

	/// <summary>
	/// Backtracks to decide whether the listed cells can all be removed pairwise in some order on
	/// the current board. An empty list succeeds and an odd count always fails. Removing i and then
	/// j-1 allows for the shift after the first removal: [5, 9, 20, 31] with i=1, j=3 becomes [5,
	/// 20], and inserting at i then j restores the order.
	/// </summary>
	private bool checkIsAbleDelAll(List<int> pos, ref int[] ansRef) {
		if (pos.Count == 0) {
			return true;
		}
		int[] ans = new int[] { -1, -1 };
		int[] backUpPceData = new int[tablePceData.Length];
		Array.Copy(tablePceData, backUpPceData, tablePceData.Length);

		for (int i = 0; i < pos.Count - 1; i++) {
			for (int j = i + 1; j < pos.Count; j++) {
				if (this.checkIsAbleDel(pos[i], pos[j])) {
					ans[0] = pos[i];
					ans[1] = pos[j];
					DelPair(pos[i], pos[j]);
					pos.RemoveAt(i);
					pos.RemoveAt(j - 1);
					bool resultCk = checkIsAbleDelAll(pos, ref ansRef);
					pos.Insert(i, ans[0]);
					pos.Insert(j, ans[1]);
					Array.Copy(backUpPceData, tablePceData, backUpPceData.Length);
					// ansRef is written on the way back out, so the outermost level's pair, the
					// first of the order, is what remains.
					if (resultCk) {
						ansRef[0] = pos[i];
						ansRef[1] = pos[j];
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Fills both lists in parallel and sorts them by count, ascending, swapping keys along with
	/// counts so keyRef[k] stays the kind whose count is valueLenRef[k].
	/// </summary>
	public void SortDictionary(ref List<short> keyRef, ref List<short> valueLenRef) {
		foreach (var entry in this.boardData.ChessDic) {
			keyRef.Add(entry.Key);
			valueLenRef.Add((short)entry.Value.Count);
		}
		QSort(ref valueLenRef, ref keyRef, 0, valueLenRef.Count - 1);
	}

	/// <summary>
	/// Without manualDepth, the depth is 0 when the counts sum to at most 20, so the brute search
	/// runs at once. Otherwise it is a random 0 to 2, plus one per ten pieces, plus two per full
	/// twenty moveSets entries, capped at 20. Example: 40 pieces and 45 move sets give 0..2 + 4 +
	/// 4, so 8 to 10.
	/// </summary>
	private int GenDepth() {
		int depth = 0;
		int totalLength = 0;
		for (int i = 0; i < this.boardData.sortedKeys.Count; i++) {
			totalLength += this.boardData.valueLength[i];
		}
		if (!this.manualDepth) {
			if (totalLength > 20) {
				depth = UnityEngine.Random.Range(0, 3) + totalLength / 10 + this.boardData.moveSets.Count / 20 * 2;
			} else {
				depth = 0;
			}
			if (depth > 20) {
				depth = 20;
			}
		} else {
			depth = this.depth;
		}
		this.depth = depth;
		return depth;
	}

	/// <summary>
	/// Two digits per value keeps the key unambiguous for cell indices below 100: [3, 15] becomes
	/// 0315.
	/// </summary>
	private string ParseListToString(List<int> list) {
		string result = string.Empty;
		for (int i = 0; i < list.Count; i++) {
			if (list[i] < 10)
				result += "0";
			result += list[i];
		}
		return result;
	}

	/// <summary>
	/// Expects START on the first line, then one "a,b" cell pair per line up to a line END. Any
	/// other first line gives an empty list, and a missing file gives the single pair -1,-1, which
	/// is never removable.
	/// </summary>
	private List<int> ParseCheatTextToList() {
		List<int> result = new List<int>();
		TextAsset textFile = Resources.Load(GetCheatTextPath(true)) as TextAsset;
		if (textFile == null) {
			List<int> forFail = new List<int> ();
			forFail.Add (-1);
			forFail.Add (-1);
			return forFail;
		}
		string[] lines = textFile.text.Replace("\r", string.Empty).Split('\n');
		if (lines[0] == "START") {
			for (int i = 1; lines[i] != "END"; i++) {
				string[] pos = lines[i].Split(',');
				result.Add(Convert.ToInt32(pos[0]));
				result.Add(Convert.ToInt32(pos[1]));
			}
		}
		return result;
	}

	/// <summary>
	/// Stages come in sets of eight: stage 1 maps to S01G01, stage 8 to S01G08 and stage 9 to
	/// S02G01. The Resources form is relative to a Resources folder without an extension, as
	/// Resources.Load takes it; the other form is under Application.dataPath.
	/// </summary>
	public string GetCheatTextPath(bool byResourse = false) {
		string fileName = "";
		string path = "";
		int setLevel = (PlayerManager.playStageNum + 7) / 8;
		int setPuzzle = (PlayerManager.playStageNum + 7) % 8 + 1;
		fileName = "S0" + setLevel + "G0" + setPuzzle + "_ans";
		if (!byResourse)
			path = Application.dataPath + "/Resources/" + fileName;
		else
			path = "data/map_answers/" + fileName;
		return path;
	}

	/// <summary>
	/// Compares over arr1's length; a length mismatch is only logged.
	/// </summary>
	bool isValueEqualArray(int[] arr1, int[] arr2) {
		if (arr1.Length != arr2.Length) {
			Debug.Log("arr length is different!");
		}
		for (int i = 0; i < arr1.Length; i++) {
			if (arr1[i] != arr2[i]) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// When a bomb is involved, the other cell is taken as the fire: posA if it is fire, otherwise
	/// posB.
	/// </summary>
	private void DelPair(int posA, int posB) {
		if (IsBomb(posA) || IsBomb(posB)) {
			if (IsFire(posA)) {
				DelFireBomb(posA, posB);
			} else {
				DelFireBomb(posB, posA);
			}
		} else {
			DelPce(posA);
			DelPce(posB);
		}
	}

	/// <summary>
	/// Also clears stones in the four neighbours of the bomb cell, not the fire cell; the column
	/// checks keep the left and right tests from wrapping onto another row.
	/// </summary>
	private void DelFireBomb(int fire, int bomb) {
		DelPce(fire);
		DelPce(bomb);
		if (bomb - tableNCol >= 0 && IsStone(bomb - tableNCol)) {
			DelPce(bomb - tableNCol);
		}
		if (bomb + tableNCol < tableNRow * tableNCol && IsStone(bomb + tableNCol)) {
			DelPce(bomb + tableNCol);
		}
		if (bomb % tableNCol > 0 && IsStone(bomb - 1)) {
			DelPce(bomb - 1);
		}
		if (bomb % tableNCol < tableNCol - 1 && IsStone(bomb + 1)) {
			DelPce(bomb + 1);
		}
	}

	/// <summary>
	/// Hoare-partition quicksort of numbers, ascending, with keys swapped in step.
	/// </summary>
	private void QSort(ref List<short> numbers, ref List<short> keys, int left, int right) {
		if (left < right) {
			int pivot = numbers[(left + right) / 2];
			int leftTmp = left - 1;
			int rightTmp = right + 1;

			while (true) {
				//find bigger than pivot
				do leftTmp++;
				while (numbers[leftTmp] < pivot);
				//find smaller than pivot
				do rightTmp--;
				while (numbers[rightTmp] > pivot);

				if (leftTmp >= rightTmp)
					break;

				//swap
				Swap(ref numbers, ref keys, leftTmp, rightTmp);
			}

			QSort(ref numbers, ref keys, left, leftTmp - 1);
			QSort(ref numbers, ref keys, rightTmp + 1, right);
		}
	}

	private void Swap(ref List<short> numbers, ref List<short> Keys, int i, int j) {
		short tmp = numbers[i];
		numbers[i] = numbers[j];
		numbers[j] = tmp;

		tmp = Keys[i];
		Keys[i] = Keys[j];
		Keys[j] = tmp;
	}
}
