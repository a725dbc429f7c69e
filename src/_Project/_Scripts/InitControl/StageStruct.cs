/*
 * Map data for one stage; totalNumStage holds the map stage count.
 */
using UnityEngine;

public class StageStruct
{
	public static int totalNumStage;

	public string imageName;
	public Vector2 posOnMapImage;
	public int numArea;
	public StageStatus status;
	public bool isDiamondReward;
}
