/*
 * Holds a map stage's number and status and toggles its named children: ChangeStatus activates
 * only the child named after the given status, while SetOuter and SetDiamondMark switch "outer"
 * and "diamond".
 */
using UnityEngine;

public class StageObj : MonoBehaviour
{
	public StageStatus status;
	int numStage;

	public int GetStageNum
	{
		get { return numStage; }
	}

	public void SetNum(int num)
	{
		numStage = num;
		transform.Find("StageNum").GetComponent<StageNum>().SetNum(num);
	}

	// children "Clear", "Now", "Wait": one shows
	public void ChangeStatus(StageStatus s)
	{
		status = s;
		foreach (StageStatus item in System.Enum.GetValues(typeof(StageStatus)))
			ShowChild(item.ToString(), item == s);
	}

	public void SetOuter(bool show)
	{
		ShowChild("outer", show);
	}

	public void SetDiamondMark(bool show)
	{
		ShowChild("diamond", show);
	}

	public GameObject GetGameObject()
	{
		return gameObject;
	}

	void ShowChild(string name, bool show)
	{
		// Throws if the named child is missing.
		transform.Find(name).gameObject.SetActive(show);
	}
}
