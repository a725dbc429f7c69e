/*
 * Holds static game state shared by all callers: server data, play mode, current stage and score,
 * audio and input flags, and screen status.
 */
using UnityEngine;

public class PlayerManager
{
	static public NetInfo netInfo = new NetInfo();
	static public PlayMode playMode = PlayMode.Stage;
	static public int playStageNum = 0;
	static public int playStageScore = 0;

	static public AudioMode musicMode = AudioMode.ON;
	static public AudioMode soundMode = AudioMode.ON;

	static public bool hasKeyControl = false;
	static public bool hasClickControl = false; // 觸控螢幕
	
	static public GameStatus gameStatus = GameStatus.Map;
	
	/// <summary>
	/// Strictly greater, so tying the stored best score is not a new record.
	/// </summary>
	static public bool isNewScoreRecord { get { return playStageScore > netInfo.find_myscore; } }
}
