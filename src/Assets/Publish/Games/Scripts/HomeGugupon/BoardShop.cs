/*
 * Runs a two-item diamond shop panel that can be driven by arrow keys or mouse clicks. Awake
 * caches the buttons and per-item labels in dictionaries keyed by Select, and OpenBoard fills the
 * labels from the inspector arrays and PlayerManager.netInfo before playing the open tween. The
 * owner calls UIControl each frame to move the highlight, buy or close. Buying hands a fixed item
 * id and its price to MirenorManager, and closing runs the callback given to Init once the close
 * tween ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoardShop : MonoBehaviour {

	private AudioManager audioManager;
	private MitvManager mitvManager;
	private MirenorManager mirenorManager;

	/// <summary>
	/// All of these dictionaries share the Select key, but only Buy_0 and Buy_1 have item labels;
	/// Cancel appears only in btnList.
	/// </summary>
	private Dictionary<Select, UIButton> btnList = new Dictionary<Select, UIButton>();
	private Dictionary<Select, UILabel> itemCountOrigin = new Dictionary<Select, UILabel>();//折扣前數量
	private Dictionary<Select, UILabel> itemCount = new Dictionary<Select, UILabel>();
	private Dictionary<Select, UILabel> costCount = new Dictionary<Select, UILabel>();
	private Dictionary<Select, UILabel> unit = new Dictionary<Select, UILabel>();
	private Dictionary<Select, GameObject> first_only = new Dictionary<Select, GameObject>();

	/// <summary>
	/// These arrays are indexed in step with Select, so index 0 feeds Buy_0 and index 1 feeds
	/// Buy_1. diamondNumList may hold at most two entries, and the other arrays need at least as
	/// many.
	/// </summary>
	public int[] diamondNumList;//鑽石數量
	public int[] diamondSaleNumList;//折扣後數量
	public int[] moneyCostList;//花費現金
	/// <summary>
	/// This is the keyboard highlight. It starts as Buy_0, the enum default, and each OpenBoard
	/// sets it back to Buy_0.
	/// </summary>
	private Select select;

	private UILabel uiPlayerDiamond;

	/// <summary>
	/// Member order matters, because ChangeType steps with ++ and -- and OpenBoard casts the array
	/// indexes 0 and 1 to this enum.
	/// </summary>
	private enum Select {
		Buy_0,
		Buy_1,
		Cancel
	}

	private System.Action actionGoMainMap;

	private ShowBoardTween showBoardTween;

	private void Awake() {
		audioManager = GameObject.Find("/AudioManager").GetComponent<AudioManager>();
		mitvManager = GameObject.Find("/MitvManager").GetComponent<MitvManager>();
		mirenorManager = GameObject.Find("/MirenorManager").GetComponent<MirenorManager>();

		string prefix = "front/";
		btnList[Select.Buy_0] = transform.Find(prefix + "btn_buy_0").gameObject.GetComponent<UIButton>();
		btnList[Select.Buy_1] = transform.Find(prefix + "btn_buy_1").gameObject.GetComponent<UIButton>();
		btnList[Select.Cancel] = transform.Find(prefix + "btn_cancel").gameObject.GetComponent<UIButton>();

		itemCountOrigin[Select.Buy_0] = transform.Find(prefix + "item_0/item_count_origin").gameObject.GetComponent<UILabel>();
		itemCount[Select.Buy_0] = transform.Find(prefix + "item_0/item_count").gameObject.GetComponent<UILabel>();
		costCount[Select.Buy_0] = transform.Find(prefix + "item_0/cost_count").gameObject.GetComponent<UILabel>();
		unit[Select.Buy_0] = transform.Find(prefix + "item_0/unit").gameObject.GetComponent<UILabel>();
		first_only[Select.Buy_0] = transform.Find(prefix + "item_0/first_only").gameObject;

		itemCountOrigin[Select.Buy_1] = transform.Find(prefix + "item_1/item_count_origin").gameObject.GetComponent<UILabel>();
		itemCount[Select.Buy_1] = transform.Find(prefix + "item_1/item_count").gameObject.GetComponent<UILabel>();
		costCount[Select.Buy_1] = transform.Find(prefix + "item_1/cost_count").gameObject.GetComponent<UILabel>();
		unit[Select.Buy_1] = transform.Find(prefix + "item_1/unit").gameObject.GetComponent<UILabel>();
		first_only[Select.Buy_1] = transform.Find(prefix + "item_1/first_only").gameObject;

		uiPlayerDiamond = transform.Find(prefix + "txt_player_diamond").gameObject.GetComponent<UILabel>();

		UIEventListener.Get(btnList[Select.Buy_0].transform.gameObject).onClick = ButtonClick;
		UIEventListener.Get(btnList[Select.Buy_1].transform.gameObject).onClick = ButtonClick;
		UIEventListener.Get(btnList[Select.Cancel].transform.gameObject).onClick = ButtonClick;

		showBoardTween = GetComponent<ShowBoardTween>();
	}

	void Start () {
		ResetSelectColor();
	}

	/// <summary>
	/// Call this before any close from UIControl or ButtonClick, because CloseBoard invokes the
	/// stored callback without a null check.
	/// </summary>
	public void Init(System.Action funGoMainMap) {
		actionGoMainMap = funGoMainMap;
	}

	public void OpenBoard() {
		select = Select.Buy_0;

		uiPlayerDiamond.text = PlayerManager.netInfo.diamond.ToString();

		// When paymentFlag is true, only the regular amount is shown. When it is false, the
		// first_only badge appears, itemCountOrigin shows the regular amount and itemCount shows
		// the sale amount; for example, lists {100,…} and {150,…} give "x 100" and "x 150" for
		// Buy_0.
		if (PlayerManager.netInfo.paymentFlag) {
			for (int i = 0; i < diamondNumList.Length; i++) {
				NGUITools.SetActive(first_only[(Select)i], false);
				NGUITools.SetActive(itemCountOrigin[(Select)i].transform.gameObject, false);
				itemCount[(Select)i].text = "x " + diamondNumList[i].ToString();
			}
		}
		else {
			for (int i = 0; i < diamondNumList.Length; i++) {
				NGUITools.SetActive(first_only[(Select)i], true);
				NGUITools.SetActive(itemCountOrigin[(Select)i].transform.gameObject, true);
				itemCountOrigin[(Select)i].text = "x " + diamondNumList[i].ToString();
				itemCount[(Select)i].text = "x " + diamondSaleNumList[i].ToString();
			}
		}

		for (int i = 0; i < diamondNumList.Length; i++) {
			costCount[(Select)i].text = moneyCostList[i].ToString();
			unit[(Select)i].text = "RMB";
		}

		ResetSelectColor();
		showBoardTween.PlayOpen(()=>{});
	}

	public void CloseBoard(System.Action actionAfterClose) {
		showBoardTween.PlayClose(()=>{
			actionAfterClose.Invoke();
		});
	}

	public void UIControl() {
		// All input is ignored while a tween runs, so a close or purchase cannot start
		// mid-animation.
		if (showBoardTween.IsPlaying) return;

		string arrow = MyInput.GetArrowKeyName();
		switch (arrow) {
		case "up":
		case "left":
		case "down":
		case "right":
			// Left and right also reach ChangeType, where they only play the hover sound and
			// refresh the sprites.
			PlayerManager.hasKeyControl = true;
			ChangeType(arrow);
			break;
		}

		if (Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(KeyCode.Escape)) {
			CloseBoard(actionGoMainMap);
		}

		// Confirm acts on the keyboard highlight; mouse clicks go through ButtonClick and ignore
		// the highlight.
		if (MyInput.GetOkByKey()) {
			switch (select) {
			case Select.Buy_0:
				GoBuyItem(ItemSelect.Item_0);
				break;
			case Select.Buy_1:
				GoBuyItem(ItemSelect.Item_1);
				break;
			case Select.Cancel:
				CloseBoard(actionGoMainMap);
				break;
			}
		}
	}

	private void ButtonClick(GameObject button) {
		switch (button.name) {
		case "btn_buy_0":
			GoBuyItem(ItemSelect.Item_0);
			break;
		case "btn_buy_1":
			GoBuyItem(ItemSelect.Item_1);
			break;
		case "btn_cancel":
			CloseBoard(actionGoMainMap);
			break;
		}
	}

	private void ChangeType(string arrow) {
		audioManager.PlaySound(SoundID.MouseHover);
		switch (arrow) {
		case "up":
			// The selection wraps around: up from Buy_0 goes to Cancel and down from Cancel goes
			// to Buy_0. Otherwise the enum steps by one, so down from Buy_1 (1) gives Cancel (2).
			if (select == Select.Buy_0) select = Select.Cancel;
			else select--;
			break;
		case "down":
			if (select == Select.Cancel) select = Select.Buy_0;
			else select++;
			break;
		}
		ResetSelectColor();
	}

	private void ResetSelectColor() {
		// All three buttons are first cleared to their plain sprite, so exactly one carries the
		// _on variant afterwards.
		btnList[Select.Buy_0].normalSprite = "btn_stage_board_ok";
		btnList[Select.Buy_1].normalSprite = "btn_stage_board_ok";
		btnList[Select.Cancel].normalSprite = "btn_stage_board_cancel";
		switch (select) {
		case Select.Buy_0:
			btnList[Select.Buy_0].normalSprite = "btn_stage_board_ok_on";
			break;
		case Select.Buy_1:
			btnList[Select.Buy_1].normalSprite = "btn_stage_board_ok_on";
			break;
		case Select.Cancel:
			btnList[Select.Cancel].normalSprite = "btn_stage_board_cancel_on";
			break;
		}
	}

	private enum ItemSelect {
		Item_0,
		Item_1
	}

	private void GoBuyItem(ItemSelect itemSelect) {
		audioManager.PlaySound(SoundID.MouseClick);
		switch (itemSelect) {
		case ItemSelect.Item_0:
			// This passes a fixed item id together with the displayed price from moneyCostList;
			// the diamond label is not updated here.
			mirenorManager.Java_Buy("ggpitem002", moneyCostList[0]);
			break;
		case ItemSelect.Item_1:
			mirenorManager.Java_Buy("ggpitem003", moneyCostList[1]);
			break;
		}
	}
}
