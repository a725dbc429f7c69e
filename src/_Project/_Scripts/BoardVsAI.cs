/*
 * Drives a keyboard-controlled menu for choosing one of three AI opponents or cancelling. Awake
 * finds the buttons, photos and energy labels under a fixed scene path, and Start fills the labels
 * from the static energy tables. The owner passes two callbacks through Init, shows the board with
 * OpenBoard and passes input through UIControl. Left and right move a wrapping selection that
 * ResetSelectColor redraws. OK reports the chosen AI index or closes the board, and the cancel
 * keys close it through ShowBoardTween before the main-map callback runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoardVsAI: MonoBehaviour
{
    /// <summary>
    /// Indexed by AI level 0 to 2 and parallel to earnEnergyList; Start loops over this array's
    /// length, so the earn list and both label arrays need at least as many entries.
    /// </summary>
    public static int[] costEnergyList = {0, 10, 50};
    public static int[] earnEnergyList = {10, 30, 250};
    /// <summary>
    /// Values must stay consecutive from 0 because ChangeType steps the selection with ++ and --,
    /// and the first three equal the index handed to the connect callback.
    /// </summary>
    enum Select
    {
        AI_0 = 0,
        AI_1 = 1,
        AI_2 = 2,
        Cancel = 3
    }
    
    AudioManager audioManager;
    Dictionary<Select, UIButton> btnList = new Dictionary<Select, UIButton>();
    Dictionary<Select, GameObject> photoList = new Dictionary<Select, GameObject>();
    UILabel[] ulCostEnergy = new UILabel[3];
    UILabel[] ulEarnEnergy = new UILabel[3];
    System.Action<int> actionGoConnectToPlayVsAI;
    System.Action actionGoMainMap;
    /// <summary>
    /// Starts as AI_0, the enum's zero value, which is what Start highlights before OpenBoard ever
    /// runs.
    /// </summary>
    Select select;
    ShowBoardTween showBoardTween;
    
    
    void Awake ()
    {
        // Each lookup must find its object, or GetComponent is called on null and Awake throws;
        // the leading slash makes each path start at a root object.
        audioManager = GameObject.Find("/AudioManager").GetComponent<AudioManager>();
        string path = "/UI Root/Camera/Panel/board_vsai/front/";
        btnList[Select.AI_0] = GameObject.Find(path + "btn_ai_0").GetComponent<UIButton>();
        btnList[Select.AI_1] = GameObject.Find(path + "btn_ai_1").GetComponent<UIButton>();
        btnList[Select.AI_2] = GameObject.Find(path + "btn_ai_2").GetComponent<UIButton>();
        btnList[Select.Cancel] = GameObject.Find(path + "btn_cancel").GetComponent<UIButton>();
        photoList[Select.AI_0] = GameObject.Find(path + "btn_ai_0/photo");
        photoList[Select.AI_1] = GameObject.Find(path + "btn_ai_1/photo");
        photoList[Select.AI_2] = GameObject.Find(path + "btn_ai_2/photo");
        ulCostEnergy[0] = GameObject.Find(path + "btn_ai_0/cost_energy").GetComponent<UILabel>();
        ulCostEnergy[1] = GameObject.Find(path + "btn_ai_1/cost_energy").GetComponent<UILabel>();
        ulCostEnergy[2] = GameObject.Find(path + "btn_ai_2/cost_energy").GetComponent<UILabel>();
        ulEarnEnergy[0] = GameObject.Find(path + "btn_ai_0/earn_energy").GetComponent<UILabel>();
        ulEarnEnergy[1] = GameObject.Find(path + "btn_ai_1/earn_energy").GetComponent<UILabel>();
        ulEarnEnergy[2] = GameObject.Find(path + "btn_ai_2/earn_energy").GetComponent<UILabel>();
        showBoardTween = GetComponent<ShowBoardTween>();
    }
	
	
	void Start ()
    {
        for(int i = 0; i < costEnergyList.Length; i++)
        {
            ulCostEnergy[i].text = costEnergyList[i].ToString();
            ulEarnEnergy[i].text = earnEnergyList[i].ToString();
        }
        
        ResetSelectColor();
    }
    
    /// <summary>
    /// Must run before UIControl sees an OK or cancel key, since those invoke these delegates
    /// without a null check.
    /// </summary>
    public void Init (System.Action<int> funGoConnectToPlayVsAI, System.Action funGoMainMap)
    {
        actionGoConnectToPlayVsAI = funGoConnectToPlayVsAI;
        actionGoMainMap = funGoMainMap;
    }
    
    public void OpenBoard ()
    {
        // Every opening starts on the first AI, so the choice from a previous opening is not kept.
        select = Select.AI_0;
        ResetSelectColor();
        showBoardTween.PlayOpen(() => {
        });
    }
    
    void CloseBoard (System.Action actionAfterClose)
    {
        // The callback runs once the close tween ends, or at once if ShowBoardTween did not find
        // its child objects.
        showBoardTween.PlayClose(() => {
            actionAfterClose();
        });
    }
    
    public void UIControl ()
    {
        // All keys are ignored while a tween runs, so a close in progress cannot be restarted or
        // mixed with an OK choice.
        if(showBoardTween.IsPlaying) return;

        //direction key
        string arrow = MyInput.GetArrowKeyName();
        switch(arrow)
        {
            case "up":
            case "left":
            case "down":
            case "right":
                // Up and down also reach ChangeType, which for them only plays the hover sound and
                // redraws the unchanged highlight.
                PlayerManager.hasKeyControl = true;
                ChangeType(arrow);
                break;
        }

        //cancel key
        if(Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(KeyCode.Escape))
            CloseBoard(actionGoMainMap);

        //ok key
        if(MyInput.GetOkByKey())
        {
            switch(select)
            {
                case Select.AI_0:
                    // Picking an AI does not close the board here; the owner's callback receives
                    // the level index and decides what follows.
                    actionGoConnectToPlayVsAI(0);
                    break;
                case Select.AI_1:
                    actionGoConnectToPlayVsAI(1);
                    break;
                case Select.AI_2:
                    actionGoConnectToPlayVsAI(2);
                    break;
                case Select.Cancel:
                    CloseBoard(actionGoMainMap);
                    break;
            }
        }
    }
    
    void ChangeType (string arrow)
    {
        audioManager.PlaySound(SoundID.MouseHover);
        switch(arrow)
        {
            case "left":
                // Wraps around at both ends: from AI_2, right gives Cancel and right again gives
                // AI_0, while left from AI_0 gives Cancel.
                if(select == Select.AI_0) select = Select.Cancel;
                else select--;
                break;
            case "right":
                if(select == Select.Cancel) select = Select.AI_0;
                else select++;
                break;
        }

        ResetSelectColor();
    }
    
    void ResetSelectColor ()
    {
        // Every button is reset to its plain sprite first, so only the current selection ends up
        // with the _on variant.
        btnList[Select.AI_0].normalSprite = "btn_stage_board_ok";
        btnList[Select.AI_1].normalSprite = "btn_stage_board_ok";
        btnList[Select.AI_2].normalSprite = "btn_stage_board_ok";
        btnList[Select.Cancel].normalSprite = "btn_stage_board_cancel";
        switch(select)
        {
            case Select.AI_0:
                btnList[Select.AI_0].normalSprite = "btn_stage_board_ok_on";
                break;
            case Select.AI_1:
                btnList[Select.AI_1].normalSprite = "btn_stage_board_ok_on";
                break;
            case Select.AI_2:
                btnList[Select.AI_2].normalSprite = "btn_stage_board_ok_on";
                break;
            case Select.Cancel:
                btnList[Select.Cancel].normalSprite = "btn_stage_board_cancel_on";
                break;
        }
        // Only the selected AI shows its photo; with Cancel selected, all three photos are hidden.
        NGUITools.SetActive(photoList[Select.AI_0], select == Select.AI_0);
        NGUITools.SetActive(photoList[Select.AI_1], select == Select.AI_1);
        NGUITools.SetActive(photoList[Select.AI_2], select == Select.AI_2);
    }
}
