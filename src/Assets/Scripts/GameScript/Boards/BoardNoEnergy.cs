/*
 * Runs a two-button dialog with a diamond button and a cancel button. OpenBoard sets whether the
 * diamond button buys or uses diamonds. Buying closes the dialog and runs the shop callback, while
 * using calls the stage callback at once without closing. Cancel, Back and Escape close the dialog
 * and run the main-map callback. The owner supplies the three callbacks through Init and must call
 * UIControl every frame for keyboard input.
 */
using UnityEngine;

using System.Collections.Generic;

public class BoardNoEnergy : MonoBehaviour
{
    private AudioManager audioManager;

    /// <summary>
    /// ChangeType steps through these values with ++ and --, so their order sets the left and right
    /// focus order.
    /// </summary>
    private enum Select
    {
        Diamond,
        Cancel
    }

    private Select select;
    private Dictionary<Select, UIButton> btnList = new Dictionary<Select, UIButton>();

    /// <summary>
    /// Chooses both the diamond button's sprite and which callback it triggers.
    /// </summary>
    private bool IsBuyDiamond;
    private System.Action actionGoStage;
    private System.Action actionGoBoardShop;
    private System.Action actionGoMainMap;
    private ShowBoardTween showBoardTween;

    private void Awake()
    {
        audioManager = GameObject.Find("/AudioManager").GetComponent<AudioManager>();

        string path = "/UI Root/Camera/Panel/board_noenergy/front/";
        btnList[Select.Diamond] = GameObject.Find(path + "btn_diamond").GetComponent<UIButton>();
        btnList[Select.Cancel] = GameObject.Find(path + "btn_cancel").GetComponent<UIButton>();

        UIEventListener.Get(btnList[Select.Diamond].transform.gameObject).onClick = ButtonClick;
        UIEventListener.Get(btnList[Select.Cancel].transform.gameObject).onClick = ButtonClick;

        showBoardTween = GetComponent<ShowBoardTween>();
    }

    private void Start()
    {
        // Before any OpenBoard call, select is Diamond, the first enum value, and IsBuyDiamond is
        // false, so the use sprites are shown.
        ResetSelectColor();
    }

    public void Init(System.Action funGoStage, System.Action funGoBoardShop, System.Action funGoMainMap)
    {
        actionGoStage = funGoStage;
        actionGoBoardShop = funGoBoardShop;
        actionGoMainMap = funGoMainMap;
    }

    public void OpenBoard(bool setBuyDiamond)
    {
        select = Select.Diamond;
        IsBuyDiamond = setBuyDiamond;
        ResetSelectColor();

        showBoardTween.PlayOpen(()=>{});
    }

    private void CloseBoard(System.Action actionAfterClose)
    {
        showBoardTween.PlayClose(()=>
        {
            actionAfterClose();
        }
        );
    }

    public void UIControl()
    {
        if (showBoardTween.IsPlaying)
            return;

        string arrow = MyInput.GetArrowKeyName();
        // All four arrows play the hover sound and set hasKeyControl, but only left and right
        // change focus in ChangeType.
        switch (arrow)
        {
            case "up":
            case "left":
            case "down":
            case "right":
                PlayerManager.hasKeyControl = true;
                ChangeType(arrow);
                break;
        }

        if (Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(KeyCode.Escape))
        {
            CloseBoard(actionGoMainMap);
        }

        if (MyInput.GetOkByKey())
        {
            switch (select)
            {
                case Select.Diamond:
                    // The use path calls actionGoStage directly, without the close tween.
                    if (IsBuyDiamond)
                        CloseBoard(actionGoBoardShop);
                    else
                        actionGoStage();
                    break;
                case Select.Cancel:
                    CloseBoard(actionGoMainMap);
                    break;
            }
        }
    }

    private void ButtonClick(GameObject button)
    {
        switch (button.name)
        {
            case "btn_diamond":
                if (IsBuyDiamond)
                    CloseBoard(actionGoBoardShop);
                else
                    actionGoStage();
                break;
            case "btn_cancel":
                CloseBoard(actionGoMainMap);
                break;
        }
    }

    private void ChangeType(string arrow)
    {
        audioManager.PlaySound(SoundID.MouseHover);
        switch (arrow)
        {
            case "left":
                // With two values, left and right both toggle focus: left from Diamond wraps to
                // Cancel, and left from Cancel steps back to Diamond.
                if (select == Select.Diamond) select = Select.Cancel; else select--;
                break;
            case "right":
                if (select == Select.Cancel) select = Select.Diamond; else select++;
                break;
        }
        ResetSelectColor();
    }

    private void ResetSelectColor()
    {
        // Both buttons first get their plain sprite, which for the diamond button depends on
        // IsBuyDiamond; then the focused one gets its "_on" sprite.
        btnList[Select.Diamond].normalSprite = IsBuyDiamond ? "btn_buy_diamond" : "btn_use_diamond";
        btnList[Select.Cancel].normalSprite = "btn_stage_board_cancel";

        switch (select)
        {
            case Select.Diamond:
                btnList[Select.Diamond].normalSprite = IsBuyDiamond ? "btn_buy_diamond_on" : "btn_use_diamond_on";
                break;
            case Select.Cancel:
                btnList[Select.Cancel].normalSprite = "btn_stage_board_cancel_on";
                break;
        }
    }
}
