/*
 * Fades alpha from 1 to 0 (PlayFadeIn) or from 0 to 1 (PlayFadeOut) with the TweenAlpha on the
 * same object. A coroutine waits the tween's duration, then clears the busy flag and invokes the
 * optional callback.
 */
using UnityEngine;
using System;
using System.Collections;

public class PlayFadeInOut : MonoBehaviour 
{
	private Action OnPlayEnd;		// 當播放完畢之後，所應該要調用的方法

	TweenAlpha ta;
	bool doFadeIn = false;		// 在作fadein, 確定狀態
	bool doFadeOut = false;		// 在做fade out, 確定狀態

	void Awake()
	{
		ta = GetComponent< TweenAlpha >();
	}

	public bool isPlaying
	{
		get{ return (doFadeIn||doFadeOut);}
	}

	public void SetAlpha(float a)
	{
		ta.from = a;
		ta.to = a;
		ta.ResetToBeginning();
	}


	// 播放fade In
	public void PlayFadeIn()
	{
		PlayFadeIn(null);
	}
	
	// 播放 fade out
	public void PlayFadeOut()
	{
		PlayFadeOut(null);
	}

	// 播放fade In
	public void PlayFadeIn(Action callback)
	{
		// The callback field is shared, so a fade started during another replaces it, and the
		// earlier coroutine will invoke the newer callback.
		OnPlayEnd = callback;
		doFadeIn = true;
		StartCoroutine( SetFadeIn() );
	}
	
	// 播放 fade out
	public void PlayFadeOut(Action callback)
	{
		OnPlayEnd = callback;
		doFadeOut = true;
		StartCoroutine( SetFadeOut() );
	}

	private IEnumerator SetFadeIn()
	{
		ta.from = 1;
		ta.to = 0;	
		ta.ResetToBeginning();
		ta.PlayForward();
		yield return new WaitForSeconds(ta.duration);
		doFadeIn = false;
		
		if(OnPlayEnd!=null)		OnPlayEnd();
	}

	private IEnumerator SetFadeOut()
	{
		ta.from = 0;
		ta.to = 1;
		ta.ResetToBeginning();
		ta.PlayForward();
		yield return new WaitForSeconds(ta.duration);
		doFadeOut = false;

		if(OnPlayEnd!=null)		OnPlayEnd();
	}
}
