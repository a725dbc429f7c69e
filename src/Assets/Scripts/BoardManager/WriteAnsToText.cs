/*
 * Writes the board's move history to a text file at the cheat path from BoardTool with ".txt"
 * added, wrapped in START and END lines.
 */
using System.IO; 
using UnityEngine;

public class WriteAnsToText : MonoBehaviour {

	private BoardTool boardTool;

	void Start() {
		boardTool = GetComponent<BoardTool>();
	}

	public void WriteAns() {
		File.WriteAllText(boardTool.GetCheatTextPath(false) + ".txt", ParseHistoryToString());
	}

	private string ParseHistoryToString() {
		string output = null;
		int counter = 0;

		output += "START\r\n";
		// Stops at the first null entry and skips EMPTY pieces. For positions 3, 5 and 7 the
		// output is "START\r\n3,5\r\n7,END".
		for(int i=0; i<boardTool.history.Length; i++) {
			if (boardTool.history[i] == null) {
				break;
			}
			
			if (boardTool.history[i].pce == (int)PIECE.EMPTY) {
				continue;
			}

			output += boardTool.history[i].pos;

			// 用逗號區分兩步棋
			if (counter == 0) {
				output += ",";
			}

			// 每2個步數後補一個換行符
			if (++counter == 2) {
				counter = 0;
				output += "\r\n";
			}
		}
		output += "END";

		return output;
	}
}
