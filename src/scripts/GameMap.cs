/*
 * Builds and drives the stage-selection map. The map is split into areas laid side by side, 19.2
 * world units wide, each a child holding a map animation and a fog animation. PutStageObject
 * creates a marker for each stage from a prefab, placed from StageManager's map data, and records
 * it by stage number. SetNowStage marks the stages before the current one cleared and those after
 * it waiting, moves the player photo to the current stage, and stores the current area in a static
 * field. SetEffect reads that field to show fog only beyond the current area. Clicks and touches
 * become stage numbers through 2D colliders tagged StageObj.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameMap : MonoBehaviour 
{
	const string headObjNewName = "Stage_";
	const string headObjOriginName = "SObj_";
	
	StageManager stageManager;
	
	Dictionary<int, GameObject> mapAnimList = new Dictionary<int,GameObject>();
	Dictionary<int, GameObject> mapFogAnimList = new Dictionary<int,GameObject>();
	
	public GameObject[] stageObjs;
	
	Dictionary<int, StageObj> stageObjList = new Dictionary<int,StageObj>();
	
	public GameObject myPhotoObj;
	public GameObject friendPhotoObj;
	
	private GameObject myPhotoMark;
	int selectNumStage;
	
	int totalArea;
	/// <summary>
	/// Static, so it is shared by every map instance and outlives scene loads; it is 0 until
	/// SetNowStage runs, so every area shows fog before then.
	/// </summary>
	static int newPlayArea;
	
	void Awake () 
	{
		stageManager = GameObject.Find("/StageManager").GetComponent<StageManager>();
		// Counted before the photo mark and stage markers are parented here; the children must be
		// named stage_01 upward, or Find returns null and .gameObject throws.
		totalArea = transform.childCount;
		for (int i = 1; i <= totalArea; i++)
		{
			mapAnimList[i] = transform.Find("stage_" + i.ToString("00") + "/map_anim").gameObject;
			mapFogAnimList[i] = transform.Find("stage_" + i.ToString("00") + "/map_fog_anim").gameObject;
		}
		
		myPhotoMark = (GameObject)Instantiate(myPhotoObj);
		myPhotoMark.transform.parent = this.transform;
	}
	
	void Start()
	{
		myPhotoMark.GetComponent<ShowMapPhoto>().Show(PlayerManager.netInfo.loginphotoUrl);
	}
	
	/// <summary>
	/// Mouse presses are checked before touches; 0 means no press this frame or no stage hit.
	/// </summary>
	public int GetClickStageNum()
	{
		Vector2 mouseL;
		if (Input.GetMouseButtonDown(0))
		{
			mouseL = Input.mousePosition;
		} 
		else 
		{
			if ((Input.touchCount > 0) && (Input.GetTouch(0).phase.Equals(TouchPhase.Began)))
			{
				mouseL = Input.GetTouch(0).position;
			}
			else
				return 0;
		}
		
		Collider2D colliderL = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(mouseL));
		if ((colliderL != null) && (colliderL.transform.gameObject.tag == "StageObj"))
		{
			return colliderL.transform.gameObject.GetComponent<StageObj>().GetStageNum;
		}

		return 0;
	}
	
	public void SetEffect(Vector2 pos)
    {
		for (int i = 1; i <= totalArea; i++)
		{
			// Area i spans x from (i-1.5)*19.2 to (i-0.5)*19.2; for example, x 10 falls in area 2
			// (9.6 to 28.8). Exact boundary values fall in no area.
			bool inArea = pos.x > (i - 1.5f) * 19.2f && pos.x < (i - 0.5f) * 19.2f;
			NGUITools.SetActive(mapAnimList[i], inArea);
			NGUITools.SetActive(mapFogAnimList[i], inArea && i > newPlayArea);
		}
	}
	
	public void PutRangeStageObject(int numTotalStage)
	{
		for (int i = 1; i <= numTotalStage; i++)
		{
			PutStageObject(i);
		}
	}
	public void PutStageObject(int numStage)
	{
		StageStruct stagemap = stageManager.FindStageMapInfo(numStage);
		// Stages with no map info or no matching prefab are skipped without a marker.
		if (stagemap == null) return;
		
		GameObject stageObj = FindStageObject(stagemap.imageName);
		if (stageObj == null) return;
		
		GameObject stage = (GameObject)Instantiate(stageObj);
		stage.transform.position = GetStageMapWorldPos(stagemap.posOnMapImage, stagemap.numArea);
		stage.transform.parent = this.transform;
		
		StageObj tempStageObj = stage.GetComponent<StageObj>();
		tempStageObj.SetNum(numStage);
		tempStageObj.ChangeStatus(stagemap.status);
		tempStageObj.SetOuter(false);
		// The diamond mark shows only on stages not yet cleared that give a diamond reward.
		tempStageObj.SetDiamondMark(stagemap.status != StageStatus.Clear && stagemap.isDiamondReward);
		stageObjList[numStage] = tempStageObj;
	}
	
	public void SetSelectStage(int numStage)
	{
		if (selectNumStage == numStage) return;
		
		if (selectNumStage > 0)
		{
			// Both the old and new numbers must have been placed by PutStageObject, since the
			// dictionary indexer throws for a missing key.
			StageObj tempStageObj = stageObjList[selectNumStage];
			if (tempStageObj != null)
				tempStageObj.SetOuter(false);
		}
		
		if (numStage > 0)
		{
			StageObj tempStageObj = stageObjList[numStage];
			if (tempStageObj != null)
				tempStageObj.SetOuter(true);
		}
		
		selectNumStage = numStage;
	}
	
	public void SetNowStage(int numStage)
	{
		// Expects markers numbered 1 to Count with no gaps.
		for(int stage = 1; stage <= stageObjList.Count; stage++)
		{
			if (stage < numStage)
			{
				stageObjList[stage].ChangeStatus(StageStatus.Clear);
				stageObjList[stage].SetDiamondMark(false);
			}
			else if (stage > numStage)
			{
				stageObjList[stage].ChangeStatus(StageStatus.Wait);
			}
			else
			{
				stageObjList[stage].ChangeStatus(StageStatus.Now);
			}
		}
		// A number past the last stage, once all are cleared, puts the photo on the final stage.
		if (numStage > StageStruct.totalNumStage) 
			numStage = StageStruct.totalNumStage;
		
		myPhotoMark.transform.position = GetStageWorldPos(numStage);
		// Offsets the photo up and to the left of the marker.
		myPhotoMark.transform.Translate(-0.4f, 0.9f, 0);
		
		newPlayArea = stageManager.FindStageMapInfo(numStage).numArea;
	}
	
	public Vector2 GetStageWorldPos(int numStage)
	{
		// An unknown stage falls back to the last stage's marker.
		if (!stageObjList.ContainsKey(numStage)) numStage = StageStruct.totalNumStage;
		return stageObjList[numStage].GetGameObject().transform.position;
	}
	
	GameObject FindStageObject(string name)
	{
		// Map data uses the SObj_ prefix and prefab names use Stage_, so the prefix is swapped
		// before matching by name.
		name = name.Replace(headObjOriginName, headObjNewName);
		foreach(var item in stageObjs)
		{
			if (item.name == name)
				return item;
		}
		
		return null;
	}
	
	Vector2 GetStageMapWorldPos(Vector2 imagePos, int numArea)
	{
		// Image pixels become world units at 100 per unit, and y is flipped from a top edge at
		// 5.4. Example: area 2 with image position (300, 200) gives x 9.6 + 3 = 12.6 and y 3.4.
		float posx = 19.2f * (numArea -1.5f) + imagePos.x / 100f;
		float posy = 5.4f - imagePos.y / 100f;
		return new Vector2(posx, posy);
	}
}
