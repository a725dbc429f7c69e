/*
 * Shows one string as five identical child TextMesh copies: four outer ones named for the four
 * directions and a front one. Awake finds the children, so it must run before SetNum or SetString,
 * and it puts all five in the "StageNum" sorting layer. SetNum converts the number and hands it to
 * SetString, which writes the same text to every copy.
 */
using UnityEngine;

public class StageNum : MonoBehaviour {
	private GameObject outerUp;
	private GameObject outerDown;
	private GameObject outerLeft;
	private GameObject outerRight;
	private GameObject front;

	void Awake () {
		outerUp = transform.Find("outerUp").gameObject;
		outerDown = transform.Find("outerDown").gameObject;
		outerLeft = transform.Find("outerLeft").gameObject;
		outerRight = transform.Find("outerRight").gameObject;
		front = transform.Find("front").gameObject;
		
		outerUp.GetComponent<MeshRenderer>().sortingLayerName = "StageNum";
		outerDown.GetComponent<MeshRenderer>().sortingLayerName = "StageNum";
		outerLeft.GetComponent<MeshRenderer>().sortingLayerName = "StageNum";
		outerRight.GetComponent<MeshRenderer>().sortingLayerName = "StageNum";
		front.GetComponent<MeshRenderer>().sortingLayerName = "StageNum";

		// Orders 0 through 4 make front render last, so it draws above the four outer copies.
		outerUp.GetComponent<MeshRenderer>().sortingOrder = 0;
		outerDown.GetComponent<MeshRenderer>().sortingOrder = 1;
		outerLeft.GetComponent<MeshRenderer>().sortingOrder = 2;
		outerRight.GetComponent<MeshRenderer>().sortingOrder = 3;
		front.GetComponent<MeshRenderer>().sortingOrder = 4;
	}

	/// <summary>
	/// Uses int.ToString, so 12 shows "12" and -3 shows "-3" on every copy.
	/// </summary>
	public void SetNum (int num) {
		SetString(num.ToString());
	}
	public void SetString (string str) {
		outerUp.GetComponent<TextMesh>().text = str;
		outerDown.GetComponent<TextMesh>().text = str;
		outerLeft.GetComponent<TextMesh>().text = str;
		outerRight.GetComponent<TextMesh>().text = str;
		front.GetComponent<TextMesh>().text = str;
	}
}
