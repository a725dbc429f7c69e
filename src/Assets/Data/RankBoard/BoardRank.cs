/*
 * Fills and shows a ranking board from PlayerManager.netInfo: ten top-rank rows plus a row for the
 * current player. Awake gathers every object tagged TopRank once, and the row setters then find
 * widgets among them by name, such as Name3 or photo_3. OpenBoard reloads the data each time
 * before it plays the open tween. Cancel is the only selectable control, so UIControl just
 * repaints on arrow keys. Escape, Backspace or the OK key close the board and run the Init
 * callback after the close tween.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BoardRank : MonoBehaviour {

  /// <summary>
  /// myColor marks the current player in the top list and in their own row. defaultColor is used
  /// for other players and for empty rows.
  /// </summary>
  public Color myColor;
  public Color friendColor;
  public Color defaultColor;

  enum Select
  {
		Cancel
	}

  Select select = Select.Cancel;

	Dictionary<Select, UIButton> btnList = new Dictionary<Select, UIButton>();

  Action actionGoMainMap;
  private ShowBoardTween showBoardTween;

  GameObject[] topRankObjs;
  UILabel myRankNum;
  UILabel myRankName;
  UILabel myRankStage;
  UILabel myRankScore;
  GameObject myPhoto;

  void Awake() {
    string path = "/UI Root/Camera/Panel/board_rank/front/";
    btnList[Select.Cancel] = GameObject.Find(path + "btn_cancel").GetComponent<UIButton>();

    // This list is collected once, so the setters do not see labels or photos that are created or
    // retagged later.
    topRankObjs = GameObject.FindGameObjectsWithTag("TopRank");
    
    myRankNum = GameObject.Find(path + "MyRank").GetComponent<UILabel>();
    myRankName = GameObject.Find(path + "MyName").GetComponent<UILabel>();
    myRankStage = GameObject.Find(path + "MyStage").GetComponent<UILabel>();
    myRankScore = GameObject.Find(path + "MyScore").GetComponent<UILabel>();

    myPhoto = GameObject.Find(path + "MyPhoto");

    showBoardTween = GetComponent<ShowBoardTween>();
  }
  
  void Start() {
    ResetSelectColor();
  }
  
  public void Init(Action funGoMainMap) {
    this.actionGoMainMap = funGoMainMap;
	}

  public void OpenBoard() {
    select = Select.Cancel;
    ResetSelectColor();

    ReloadRank();

    showBoardTween.PlayOpen(() => {
    });
  }

  private void CloseBoard(Action actionAfterClose) {
    showBoardTween.PlayClose(() => {
      actionAfterClose();
		});
  }

  public void UIControl() {
    if(showBoardTween.IsPlaying) {
      return;
    }
    
    string arrow = MyInput.GetArrowKeyName();
    switch(arrow) {
      case NewInput.UP: case NewInput.LEFT:
			case NewInput.DOWN: case NewInput.RIGHT:
					PlayerManager.hasKeyControl = true;
			  	ChangeType(arrow);
				break;
		}

    if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Backspace)) {
			CloseBoard(actionGoMainMap);
		}

    if(MyInput.GetOkByKey()) {
      switch(select) {
        case Select.Cancel:
          CloseBoard(actionGoMainMap);
          break;
      }
    }
  }

	/// <summary>
	/// Cancel is the only selectable control, so arrow keys just repaint the highlight.
	/// </summary>
	private void ChangeType(string arrow) {
    ResetSelectColor();
	}

	private void ResetSelectColor() {
    btnList[Select.Cancel].normalSprite = "btn_stage_board_cancel";

		switch(select) {
      case Select.Cancel:
        btnList[Select.Cancel].normalSprite = "btn_stage_board_cancel_on";
      break;
		}
	}

  /// <summary>
  /// Reads the first ten entries of the top lists, so each list must hold at least ten items. A
  /// topPid of 0 or less marks an empty slot, and that row is cleared and given defaultColor. A
  /// slot that holds the player's own pid takes its name and photo from the login data and is
  /// coloured myColor.
  /// </summary>
  private void ReloadRank() {
    for (int i = 0; i < 10; i++) {
      int topPid = PlayerManager.netInfo.topPidList[i];
      Color tColor = defaultColor;
      string tName = string.Empty;
      string tStage = string.Empty;
      string tScore = string.Empty;
      string tPhotoUrl = string.Empty;
      if(topPid > 0) {
        tStage = PlayerManager.netInfo.topStageList[i].ToString();
        tScore = PlayerManager.netInfo.topScoreList[i].ToString();

        if(topPid == PlayerManager.netInfo.pid) {
          tName = PlayerManager.netInfo.nickname;
          tColor = myColor;
          tPhotoUrl = PlayerManager.netInfo.loginphotoUrl;
        } else {
          tName = PlayerManager.netInfo.topNicknameList[i];
          tPhotoUrl = PlayerManager.netInfo.playerInfo[topPid].photo_url;
        }
      }
      
      SetTopRankText("Name" + i.ToString(), tName, tColor);
      SetTopRankText("Stage" + i.ToString(), tStage);
      SetTopRankText("Score" + i.ToString(), tScore);
      SetTopRankImage("photo_" + i.ToString(), tPhotoUrl);
    }

    // my is zero-based, so a value of 0 is shown as rank 1.
    myRankNum.text = (PlayerManager.netInfo.my + 1).ToString();
    myRankName.text = PlayerManager.netInfo.nickname;
    myRankName.color = myColor;
    myRankStage.text = PlayerManager.netInfo.lastStage.ToString();
    myRankScore.text = PlayerManager.netInfo.totalScore.ToString();
    myPhoto.GetComponent<ShowUrlImage>().Show(PlayerManager.netInfo.loginphotoUrl);
  }

  /// <summary>
  /// Sets the first tagged object whose name matches, and changes nothing if none matches. Only the
  /// name label gets a colour, through the overload below.
  /// </summary>
  private void SetTopRankText(string name, string value) {
    foreach(var obj in topRankObjs) {
      if(obj.name == name) {
        var label = obj.GetComponent<UILabel>();
        label.text = value;
        break;
      }
    }
  }

  private void SetTopRankText(string name, string value, Color color) {
    foreach(var obj in topRankObjs) {
      if(obj.name == name) {
        var label = obj.GetComponent<UILabel>();
        label.text = value;
        label.color = color;
        break;
      }
    }
  }

  private void SetTopRankImage(string name, string url) {
    foreach(var obj in topRankObjs) {
      if(obj.name == name) {
	      var showImage = obj.GetComponent<ShowUrlImage>();
				showImage.Show(url);
        break;
      }
    }
  }
}
