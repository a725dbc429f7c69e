/*
 * Tests BoardTool's rules directly on a table of 84 cells, 7 rows of 12 with index r * 12 + c and
 * -1 for an empty cell: joining equal tiles with at most two turns, including routes off the
 * table, fire-and-bomb clears, combo scoring, dead and clear tables, the solution search and undo.
 * Lay loads main_play once per test instance, then wipes and refills the same BoardTool; the fire
 * test also plays a real stage by clicking cells.
 */
using System.Linq;
using Xunit;

public class BoardToolTests : GameTest
{
	BoardTool t;

	// a main_play scene's BoardTool with only these tiles (row, col, id) on its table
	BoardTool Lay(params (int r, int c, int id)[] tiles)
	{
		if (t == null) {
			Do("load main_play", "wait 0.2");
			t = UnityEngine.GameObject.Find("/BoardTool").GetComponent<BoardTool>();
		}
		// Every cell is cleared first, so tiles from the scene's stage or an earlier Lay never
		// leak into a case.
		for (int i = 0; i < 84; i++) t.SetData(i, -1);
		foreach (var (r, c, id) in tiles) t.SetData(P(r, c), id);
		return t;
	}

	/// <summary>
	/// Example: row 3, column 5 is cell 41.
	/// </summary>
	static int P(int r, int c) => r * 12 + c;

	bool Joins(int r1, int c1, int r2, int c2) => t.checkIsAbleDel(P(r1, c1), P(r2, c2));

	// stage 2 after its wrong first pair: each pair would need three turns
	static readonly (int, int, int)[] dead = { (2, 4, 3), (2, 5, 20), (3, 4, 12), (3, 5, 3), (4, 4, 20), (4, 5, 12) };

	[Fact]
	public void EqualTilesJoinWithAtMostTwoTurns()
	{
		Lay((1, 1, 5), (1, 4, 5), (3, 1, 6), (5, 4, 6), (0, 7, 7), (0, 8, 8), (0, 10, 7));
		Assert.True(Joins(1, 1, 1, 4));
		Assert.True(Joins(3, 1, 5, 4));
		// over the table's edge, round the 8
		Assert.True(Joins(0, 7, 0, 10));
		// These tiles are 5 and 6, so the pair fails whatever the path.
		Assert.False(Joins(1, 1, 3, 1));
		// The 9s sit either side of a 30 with 30s above and below them, so no route exists until
		// the middle 30 is cleared.
		Lay((3, 3, 9), (3, 5, 9), (3, 4, 30), (2, 3, 30), (2, 4, 30), (2, 5, 30), (4, 3, 30), (4, 4, 30), (4, 5, 30));
		Assert.False(Joins(3, 3, 3, 5));
		t.SetData(P(3, 4), -1);
		Assert.True(Joins(3, 3, 3, 5));
		Lay(dead);
		Assert.False(Joins(2, 4, 3, 5));
	}

	[Fact]
	public void FireWithBombClearsTheStonesBesideTheBomb()
	{
		// 37 stones wall the fire (49) in, so it has no path to the bomb (44), yet isPossibleDel
		// still allows the pair.
		Lay((3, 5, 49), (3, 9, 44), (3, 4, 37), (2, 5, 37), (4, 5, 37), (3, 6, 37), (1, 1, 44), (1, 3, 44));
		Assert.False(t.checkIsAbleDel(P(3, 5), P(3, 9)));
		Assert.True(t.isPossibleDel(P(3, 5), P(3, 9)));
		// Two bombs with an empty cell between them still do not join.
		Assert.False(Joins(1, 1, 1, 3));
		// Walling the bomb in with stones as well makes the pair impossible.
		foreach (int p in new[] { P(2, 9), P(4, 9), P(3, 8), P(3, 10) }) t.SetData(p, 37);
		Assert.False(t.isPossibleDel(P(3, 5), P(3, 9)));
		// Opening one side of each lets the pair join along row 3 by an ordinary path.
		t.SetData(P(3, 6), -1);
		t.SetData(P(3, 8), -1);
		Assert.True(Joins(3, 9, 3, 5));

		PlayerManager.playStageNum = 3;
		Do("load main_play", "wait 1");
		Cell(3, 9);
		Cell(3, 5);
		int[,] g = Table(Look(), out _, out _, out _, out _);
		// Stage 3 played for real: taking the pair clears the fire, the bomb and the stones beside
		// the fire, while stones elsewhere stay.
		Assert.Equal(new[] { -1, -1, -1, -1, -1, 37, 37, 37 }, new[] { g[3, 9], g[3, 5], g[3, 4], g[2, 5], g[4, 5], g[3, 2], g[2, 3], g[4, 3] });
	}

	[Fact]
	public void ARunOfTheSameTileDoublesEachPair()
	{
		// Three pairs of the same tile in a row score 2, 4 and 8, for totals 2, 6 and 14 with
		// combo 1 to 3; a different tile resets combo to 1 and adds 2.
		Lay((1, 1, 5), (1, 2, 5), (2, 1, 5), (2, 2, 5), (3, 1, 5), (3, 2, 5), (4, 1, 6), (4, 2, 6));
		int combo = 0;
		var got = new System.Collections.Generic.List<(int, int)>();
		for (int r = 1; r <= 4; r++) {
			t.SaveHistory(P(r, 1));
			t.SaveHistory(P(r, 2));
			got.Add((t.GetScoreByHistory(ref combo), combo));
		}
		Assert.Equal(new[] { (2, 1), (6, 2), (14, 3), (16, 1) }, got);
	}

	[Fact]
	public void ATableIsDeadWhenTilesAreLeftAndNoneJoin()
	{
		Lay(dead);
		Assert.True(t.isDead());
		Assert.False(t.isClear());
		// One joinable pair anywhere is enough to make the table live.
		t.SetData(P(3, 7), 3);
		t.SetData(P(4, 7), 3);
		Assert.False(t.isDead());
		// moves left, but none leads to a clear table
		Lay(dead.Concat(Enumerable.Range(0, 16).Select(i => (i / 12 * 6, i % 12, i / 2 + 21))).ToArray());
		// Row 0 and columns 0 to 3 of row 6 hold ids 21 to 28 in side-by-side pairs, which can go
		// while the dead middle stays, so the depth-1 search returns -1, -1.
		t.manualDepth = true;
		t.depth = 1;
		Assert.Equal(new[] { -1, -1 }, t.SearchSolutions());
		// A table holding only a stone counts as clear.
		Lay((3, 3, 37));
		Assert.True(t.isClear());
	}

	[Fact]
	public void UndoOneStepPutsBackTheLastPairWithItsStones()
	{
		// A plain pair, then fire, bomb and the two stones beside the fire saved as one step; the
		// stone at (5, 5) is not beside the fire and stays out of the history.
		Lay((1, 1, 5), (1, 2, 5), (3, 5, 49), (3, 9, 44), (3, 4, 37), (2, 5, 37), (5, 5, 37));
		int[][] steps = { new[] { P(1, 1), P(1, 2) }, new[] { P(3, 5), P(3, 9), P(3, 4), P(2, 5) } };
		foreach (int[] s in steps) {
			foreach (int p in s) t.SaveHistory(p);
			foreach (int p in s) t.SetData(p, -1);
		}
		// 2 for the pair, 4 for fire, bomb and two stones
		Assert.Equal(6, t.GetScoreByHistory());
		// Undo restores the latest step first and returns its four cells, while the plain pair
		// stays empty until the next call.
		Assert.Equal(4, t.UndoOneStep().Length);
		Assert.Equal(new[] { 49, 44, 37, 37, -1, -1, 37 }, new[] { t.GetData(P(3, 5)), t.GetData(P(3, 9)), t.GetData(P(3, 4)), t.GetData(P(2, 5)), t.GetData(P(1, 1)), t.GetData(P(1, 2)), t.GetData(P(5, 5)) });
		Assert.Equal(2, t.UndoOneStep().Length);
		Assert.Equal(new[] { 5, 5 }, new[] { t.GetData(P(1, 1)), t.GetData(P(1, 2)) });
		// Once the history is used up, undo returns an empty array.
		Assert.Empty(t.UndoOneStep());
	}
}
