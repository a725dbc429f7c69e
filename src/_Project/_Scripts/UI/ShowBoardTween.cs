/*
 * Animates a board by scaling its front child and fading its background texture together, as a
 * small state machine stepped by Update. PlayOpen or PlayClose records the timing and a completion
 * callback. Each frame, Update advances the eased value. When time runs out, the matching end
 * method snaps to the final values, clears the state and invokes the callback. Callers check
 * IsPlaying to hold off input meanwhile.
 */
using UnityEngine;
using System;

public class ShowBoardTween: MonoBehaviour
{
    enum PlayStatus
    {
        None,
        Open,
        Close
    }
    
    
    
    public float playTime = 0.1f;
    
    UITexture background;
    Transform front;
    /// <summary>
    /// Shared by open and close: starting one while the other runs replaces the callback, so only
    /// the latest one fires.
    /// </summary>
    Action ActionPlayEnd;
    float playBeginTime;
    float playEndTime;
    PlayStatus playStatus;
    

    void Awake ()
    {
        foreach(Transform child in transform)
        {
            // Only direct children are scanned; if either name is missing, both play methods skip
            // the animation.
            if(child.gameObject.name == "background")
                background = child.gameObject.GetComponent<UITexture>();
            else if(child.gameObject.name == "front")
                front = child.gameObject.transform;       
        }   
    }
    
    void Update ()
    {
        if(playStatus == PlayStatus.Open)
            GoPlayOpen();
        else if(playStatus == PlayStatus.Close)
            GoPlayClose();
    }
    
    //ステータス（再生中かどうか）
    public bool IsPlaying
    {
        get {return playStatus != PlayStatus.None;}
    }
    
    public void PlayOpen (Action onPlayEnd)
    {
        ActionPlayEnd = onPlayEnd;
        if(background == null || front == null)
        {
            ActionPlayEnd();
            return;
        }
        
        playBeginTime = Time.time;
        playEndTime = playBeginTime + playTime;
        playStatus = PlayStatus.Open;
        
        front.localScale = new Vector3(0, 0, 0);
        background.alpha = 0;
    }
    
    void GoPlayOpen ()
    {
        float now = Time.time;
        // Also covers a playTime of 0: the first Update finishes at once and the division below is
        // never reached.
        if(now >= playEndTime)
        {
            OnPlayOpenEnd();
            return;
        }
        
        float alpha = (now - playBeginTime) / playTime;
        // With playTime 0.1 and 0.05 s elapsed, t is 0.5 and the eased value is 0.75.
        alpha = 1 - (1 - alpha) * (1 - alpha); //easeOutQuad
        front.localScale = new Vector3(alpha, alpha, alpha);
        background.alpha = alpha;
    }
    
    void OnPlayOpenEnd ()
    {
        // The status is cleared before the callback, so a callback that starts another tween is
        // not reset to None afterwards.
        playStatus = PlayStatus.None;
        front.localScale = new Vector3(1, 1, 1);
        background.alpha = 1;
        ActionPlayEnd();
    }
    
    public void PlayClose (Action onPlayEnd)
    {
        ActionPlayEnd = onPlayEnd;
        if(background == null || front == null)
        {
            ActionPlayEnd();
            return;
        }
        
        playBeginTime = Time.time;
        playEndTime = playBeginTime + playTime;
        playStatus = PlayStatus.Close;
    
        front.localScale = new Vector3(1, 1, 1);
        background.alpha = 1;
    }
    
    void GoPlayClose ()
    {
        float now = Time.time;
        if(now >= playEndTime)
        {
            OnPlayCloseEnd();
            return;
        }
        
        // The same curve runs backwards in time: at half the duration the value is again 0.75, and
        // it falls fastest near the end.
        float alpha =  1 - (now - playBeginTime) / playTime;
        alpha = 1 - (1 - alpha) * (1 - alpha); //easeOutQuad
        front.localScale = new Vector3(alpha, alpha, alpha);
        background.alpha = alpha;
    }
    
    void OnPlayCloseEnd ()
    {
        playStatus = PlayStatus.None;
        front.localScale = new Vector3(0, 0, 0);
        background.alpha = 0;
        ActionPlayEnd();
    }
}
