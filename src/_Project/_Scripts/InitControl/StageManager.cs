/*
 * Loads stage rows from two tables at Awake, map stages with area, position and reward data and
 * vs-AI stages without, then answers lookups: FindStageInfo copies a stage's name, description,
 * boss and table into the caller's variables, and FindStageMapInfo returns the stored map entry
 * with its status set from the player's last cleared stage. Awake must run before any lookup, and
 * it sets StageStruct.totalNumStage to the map stage count.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageManager : MonoBehaviour
{
	class StageInfo
	{
		public string name;
		public string describe;
		public int bossID;
		public int[] table;
		public StageStruct map;
	}

	List<StageInfo> stages = new List<StageInfo>();
	List<StageInfo> vsAIStages = new List<StageInfo>();

	void Awake()
	{
		Load("data/Stage", stages, true);
		Load("data/StageVsAI", vsAIStages, false);
		StageStruct.totalNumStage = stages.Count;
	}

	// a line: num name describe bossID [area x y diamond] table(84 ids, comma-separated)
	void Load(string file, List<StageInfo> list, bool onMap)
	{
		CExcel excel = new CExcel(file);
		do
		{
			string num = excel.ReadStr();
			// An empty first cell ends the reading.
			if (string.IsNullOrEmpty(num)) break;
			StageInfo info = new StageInfo();
			info.name = excel.ReadStr();
			info.describe = excel.ReadStr();
			info.bossID = excel.ReadNum();
			if (onMap)
			{
				info.map = new StageStruct();
				info.map.imageName = "SObj_" + num.PadLeft(2, '0');
				info.map.numArea = excel.ReadNum();
				info.map.posOnMapImage = new Vector2(excel.ReadNum(), excel.ReadNum());
				info.map.isDiamondReward = excel.ReadNum() == 1;
			}
			info.table = System.Array.ConvertAll(excel.ReadStr().Split(','), int.Parse);
			list.Add(info);
		} while (excel.LineChangeNext());
	}

	public void FindStageInfo(PlayMode mode, int stageNum, ref string name, ref string describe, ref int bossID, ref int[] table)
	{
		List<StageInfo> list = mode == PlayMode.VsAI ? vsAIStages : stages;
		int index = mode == PlayMode.VsAI ? PlayerManager.netInfo.aiLevel : stageNum - 1;
		// An out-of-range index leaves every ref argument unchanged.
		if (index < 0 || index >= list.Count) return;
		StageInfo info = list[index];
		name = info.name;
		describe = info.describe;
		bossID = info.bossID;
		// The caller's array must be at least as long as the stage's table, or Array.Copy throws.
		System.Array.Copy(info.table, table, info.table.Length);
	}

	public StageStruct FindStageMapInfo(int stageNum)
	{
		if (stageNum < 1 || stageNum > stages.Count) return null;
		StageStruct ss = stages[stageNum - 1].map;
		int last = PlayerManager.netInfo.lastStage;
		// With lastStage 3, stages 1 to 3 are Clear, 4 is Now and 5 on are Wait.
		ss.status = stageNum <= last ? StageStatus.Clear : stageNum == last + 1 ? StageStatus.Now : StageStatus.Wait;
		return ss;
	}
}
