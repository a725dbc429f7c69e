/*
 * Shows a welcome board and records that it was shown. Awake finds the audio manager, the ok
 * button and the ShowBoardTween on this object. OpenBoard writes the current time to a file under
 * the persistent data path, then plays the open tween. The ok button, Backspace, Escape or the ok
 * key each play the close tween, then run the callback passed to Init, so Init must be called
 * before the board can close. ReadFirstInfo reports whether that file can be read, which tells
 * whether the board was opened before.
 */
using UnityEngine;
using System;
using System.IO;


public class BoardWelcome: MonoBehaviour
{
    AudioManager audioManager;
    Action actionGoMainMap;
    UIButton btn_ok;
    ShowBoardTween showBoardTween;

 
    void Awake ()
    {
        string strPath = "/UI Root/Camera/Panel/board_welcome/front/";
        audioManager = GameObject.Find("/AudioManager").GetComponent<AudioManager>();
        btn_ok = GameObject.Find(strPath + "btn_welcome_ok").GetComponent<UIButton>();
        // Assigning onClick replaces any handler already set, so ButtonClick is the only click
        // handler on the ok button.
        UIEventListener.Get(btn_ok.transform.gameObject).onClick = ButtonClick;
        showBoardTween = GetComponent<ShowBoardTween>();
    }
	
	void Start ()
    {
	
	}
    
    public void Init (Action funGoMainMap)
    {
        actionGoMainMap = funGoMainMap;
    }

    public void UIControl ()
    {
        // Input is ignored while a tween is playing, so key presses during the open or close
        // animation start nothing.
        if(showBoardTween.IsPlaying) return;

        //cancel key
        if(Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(KeyCode.Escape))
            CloseBoard(actionGoMainMap);

        //ok key
        if(MyInput.GetOkByKey())
            CloseBoard(actionGoMainMap);
    }

    private void ButtonClick (GameObject button)
    {
        switch(button.name)
        {
            case "btn_welcome_ok":
                CloseBoard(actionGoMainMap);
                break;
        }
    }

    public void OpenBoard ()
    {
        WriteFirstInfo();
        showBoardTween.PlayOpen(() => {
        });
    }
    
    void CloseBoard (Action actionAfterClose)
    {
        showBoardTween.PlayClose(() => {
            actionAfterClose();
        });
    }
    
    bool WriteFirstInfo ()
    {
        // This must stay the same path that ReadFirstInfo reads.
        string destPath = Application.persistentDataPath + "/FirstInfo";

        string strNow = DateTime.Now.ToString();

        try
        {
            File.WriteAllText(destPath, strNow);
            return true;
        }
        catch(Exception)
        {
            return false;
        }
    }
    
    public bool ReadFirstInfo ()
    {
        string readPath = Application.persistentDataPath + "/FirstInfo";
        try
        {
            // The text itself is discarded, so true means only that the file exists and could be
            // read.
            File.ReadAllText(readPath);
            return true;
        } catch (Exception)
        {
            return false;
        }
    }
}
