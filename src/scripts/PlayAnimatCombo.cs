/*
 * Plays a two-layer combo effect by cloning the same prefab twice under this object and then
 * running a timed two-phase timeline from Update. First the upper copy grows from 1x to 2x while
 * it fades out over 0.8 seconds. Then the lower copy fades out over 0.6 seconds, both clones are
 * destroyed and the state returns to idle.
 */
using UnityEngine;

public class PlayAnimatCombo : MonoBehaviour 
{
	// 播放combo動畫的圖片
	public GameObject[] comboCloneImages;

	// 被複製出來的圖片在這裡
	private GameObject playBase;
	private GameObject playOpenOuter;

	// 描述動作的狀態
	private enum PlayAction
	{
		Idle,
		ShowOut,
		BaseAlpha
	};

	private float beginTime;
	private float endTime;
	private PlayAction playAction;

	void Start () 
	{
	}
	
	void Update () 
	{
		// Nothing plays until Play has created both clones, and clones destroyed at the end
		// compare equal to null here.
		if(playBase==null || playOpenOuter==null)		return;


		// 播放動作
		switch(playAction)
		{
		case PlayAction.ShowOut:		MoveShowOut();		break;
		case PlayAction.BaseAlpha:		MoveBaseAlpha();		break;
		}


	}

	// 播放動畫
	public void Play(ComboMode comboMode)
	{
		// 刪除上一個播放的東西
		if(playBase!=null)		Destroy( playBase );
		// Restarting mid-animation discards the old clones so only one effect is ever shown.
		if(playOpenOuter!=null)		Destroy( playOpenOuter );

		// 開始播放物件兩個
		playBase = (GameObject)Instantiate( comboCloneImages[(int)comboMode] );
		playOpenOuter = (GameObject)Instantiate( comboCloneImages[(int)comboMode] );
		
		playBase.transform.parent = transform;
		playOpenOuter.transform.parent = transform;
		
		playBase.transform.localPosition = new Vector3(0,0,0);
		playOpenOuter.transform.localPosition = new Vector3(0,0,0);
		
		// Draws the expanding copy above the base copy.
		playOpenOuter.renderer.sortingOrder = 1;

		playAction = PlayAction.ShowOut;
		
		beginTime = Time.time;
		endTime = beginTime+0.8f;
	}

	// 播放動作
	private void MoveShowOut()
	{
		float now = Time.time;
		if(now < endTime)
		{
			// percent falls from 1 to 0, so 0.2 s into the 0.8 s phase it is 0.75, giving scale
			// 1.25 and alpha 0.75.
			float percent = (endTime - now)/(endTime-beginTime);
			float scale = 2f-percent;
			playOpenOuter.transform.localScale = new Vector3(scale,scale,scale);
			playOpenOuter.renderer.material.color = new Color(1,1,1,percent);
		}
		else 
		{
			playOpenOuter.renderer.material.color = new Color(1,1,1,0);
			
			playAction = PlayAction.BaseAlpha;
			
			beginTime = Time.time;
			endTime = beginTime+0.6f;
		}
	}

	// 播放動作
	private void MoveBaseAlpha()
	{
		float now = Time.time;
		if(now < endTime)
		{
			float percent = (endTime - now)/(endTime-beginTime);
			playBase.renderer.material.color = new Color(1,1,1,percent);
		}
		else 
		{
			if(playBase!=null)		Destroy( playBase );
			if(playOpenOuter!=null)		Destroy( playOpenOuter );

			playAction = PlayAction.Idle;
		}
	}
}
