/*
 * Runs the first-login profile board, where the player picks a nickname and a photo URL. Start
 * loads the nickname parts and the URL list from data tables and waits for CacheUrlImage to load
 * the URLs. It then shows a random photo and a random name, and sets isReadyLoadUrls, which gates
 * input. Mouse clicks come through ButtonClick. The owner must call UIControl every frame to
 * handle keyboard input. Confirming saves the nickname and URL as one tab-separated file under
 * persistentDataPath, plays the close tween and then runs the callback given to Init. isFirst
 * reads that file back to decide whether the board is needed.
 */
using UnityEngine;

using Random = UnityEngine.Random;

using System.IO;
using System.Collections.Generic;

public class BoardFirstMirenor : MonoBehaviour
{
    private AudioManager audioManager;

    /// <summary>
    /// Left and Right only key the arrow buttons; keyboard focus only moves between RandomName and
    /// Ok.
    /// </summary>
    private enum Select
    {
        Left,
        Right,
        RandomName,
        Ok
    }

    private Select select = Select.RandomName;
    private Dictionary<Select, UIButton> btnList = new Dictionary<Select, UIButton>();
    private GameObject photoImage;
    private GameObject photoNum;
    private UILabel nickname;
    private System.Action actionGoMainMap;

    /// <summary>
    /// An empty value means not chosen yet; isFirst relies on this.
    /// </summary>
    private string loginNickname = string.Empty;
    private string loginPhotoUrl = string.Empty;

    public string GetLoginNickname { get { return loginNickname; } }
    public string GetLoginPhotoUrl { get { return loginPhotoUrl; } }

    private ShowBoardTween showBoardTween;

    private string[] firstNickName;
    private string[] lastNickName;
    private string[] photoUrls;
    /// <summary>
    /// Starts at -1 so the first SetPhotoUrl(index) call, whose index is at least 0, never matches
    /// and always displays a photo.
    /// </summary>
    private int nowSelectPhotoIndex = -1;

    private void Awake()
    {
        audioManager = GameObject.Find("/AudioManager").GetComponent<AudioManager>();

        string path = "/UI Root/Camera/Panel/boardFirstMirenor/front/";

        btnList[Select.Left] = GameObject.Find(path + "btn_left").GetComponent<UIButton>();
        btnList[Select.Right] = GameObject.Find(path + "btn_right").GetComponent<UIButton>();
        btnList[Select.RandomName] = GameObject.Find(path + "btn_change_nickname").GetComponent<UIButton>();
        btnList[Select.Ok] = GameObject.Find(path + "btn_ok").GetComponent<UIButton>();

        photoImage = GameObject.Find(path + "photo_image");
        photoNum = GameObject.Find(path + "txt_photo_num");
        nickname = GameObject.Find(path + "txt_nickname").GetComponent<UILabel>();

        // All four buttons share one handler that dispatches on the GameObject name, so the scene
        // object names must match the case labels in ButtonClick.
        UIEventListener.Get(btnList[Select.Left].transform.gameObject).onClick = ButtonClick;
        UIEventListener.Get(btnList[Select.Right].transform.gameObject).onClick = ButtonClick;
        UIEventListener.Get(btnList[Select.RandomName].transform.gameObject).onClick = ButtonClick;
        UIEventListener.Get(btnList[Select.Ok].transform.gameObject).onClick = ButtonClick;

        showBoardTween = GetComponent<ShowBoardTween>();
    }

    private void Start()
    {
        // Both tables must load before the coroutine starts, because its callback indexes
        // photoUrls and the name arrays.
        LoadNicknameFromFile();
        LoadPhotoUrlFromFile();

        StartCoroutine(CacheUrlImage.LoadUrls(photoUrls, () =>{
            // Random.Range with ints excludes the upper bound, so the index falls between 0 and
            // Length - 1.
            SetPhotoUrl(Random.Range(0, photoUrls.Length));
            ChangeNickname();
            ResetSelectColor();

            // Set last, so UIControl and the Ok button stay inert until a photo and name are
            // already shown.
            isReadyLoadUrls = true;
        }));
    }

    void Update()
    {
        Vector2 axis = MyInput.GetAxis();
        // The arrow buttons show their highlighted sprite while the axis is held in their
        // direction, whatever the focus.
        btnList[Select.Left].normalSprite = axis.x < 0 ? "button_left_on" : "button_left";
        btnList[Select.Right].normalSprite = axis.x > 0 ? "button_right_on" : "button_right";
    }

    public void Init(System.Action funGoMainMap)
    {
        actionGoMainMap = funGoMainMap;
    }

    public void OpenBoard()
    {
        select = Select.RandomName;
        ResetSelectColor();

        showBoardTween.PlayOpen(()=>{});
    }

    private void CloseBoard(System.Action actionAfterClose)
    {
        // Saves before the close animation starts, so the file is written by the time
        // actionAfterClose runs.
        WriteMirenorLoginInfo();

        showBoardTween.PlayClose(()=>
        {
            actionAfterClose();
        }
        );
    }

    private bool isReadyLoadUrls;

    public void UIControl()
    {
        // Ignores keys while the tween plays or before the URL load finishes.
        if (showBoardTween.IsPlaying || !isReadyLoadUrls)
            return;

        string arrow = MyInput.GetArrowKeyName();
        switch (arrow)
        {
            case "up":
            case "down":
                // Only up and down set hasKeyControl; left and right just change the photo.
                PlayerManager.hasKeyControl = true;
                ChangeType(arrow);
                break;
            case "left":
                ChangePrewPhoto();
                break;
            case "right":
                ChangeNextPhoto();
                break;
        }

        if (MyInput.GetOkByKey())
        {
            // The OK key acts only on the two focusable buttons; with the default focus it rerolls
            // the name.
            switch (select)
            {
                case Select.RandomName:
                    ChangeNickname();
                    break;
                case Select.Ok:
                    CloseBoard(actionGoMainMap);
                    break;
            }
        }
    }

    private void ButtonClick(GameObject button)
    {
        switch (button.name)
        {
            case "btn_left":
                ChangePrewPhoto();
                break;
            case "btn_right":
                ChangeNextPhoto();
                break;
            case "btn_change_nickname":
                ChangeNickname();
                break;
            case "btn_ok":
                // Only Ok waits for the URL load; the other buttons act at once.
                if (!isReadyLoadUrls) break;
                CloseBoard(actionGoMainMap);
                break;
        }
    }

    private void ChangeType(string arrow)
    {
        audioManager.PlaySound(SoundID.MouseHover);
        switch (arrow)
        {
            case "up":
            case "down":
                // Up and down both toggle focus between RandomName and Ok.
                if (select == Select.Ok) select = Select.RandomName; else if (select == Select.RandomName) select = Select.Ok;
                break;
        }
        ResetSelectColor();
    }

    private void ResetSelectColor()
    {
        // Both buttons first get their plain sprite, then only the focused one gets the "_on"
        // sprite.
        btnList[Select.RandomName].normalSprite = "button_yes";
        btnList[Select.Ok].normalSprite = "btn_stage_board_ok";

        switch (select)
        {
            case Select.RandomName:
                btnList[Select.RandomName].normalSprite = "button_yes_on";
                break;
            case Select.Ok:
                btnList[Select.Ok].normalSprite = "btn_stage_board_ok_on";
                break;
        }
    }

    private void ChangeNickname()
    {
        loginNickname = GetRandomNickname();
        nickname.text = loginNickname;
    }

    private void LoadNicknameFromFile()
    {
        CExcel excel = new CExcel("data/MirenorNickname");

        List<string> firstNickNameList = new List<string>();
        List<string> lastNickNameList = new List<string>();
        // Each row gives a first part then a last part, and reading stops at the first empty cell.
        // For example, a row with a first part but an empty last part adds only the first part, so
        // the two arrays can differ in length.
        do
        {
            string first = excel.ReadStr();
            if (first == string.Empty) break;
            firstNickNameList.Add(first);

            string last = excel.ReadStr();
            if (last == string.Empty) break;
            lastNickNameList.Add(last);
        } while (excel.LineChangeNext());

        firstNickName = firstNickNameList.ToArray();
        lastNickName = lastNickNameList.ToArray();

        excel = null;
    }

    private void LoadPhotoUrlFromFile()
    {
        CExcel excel = new CExcel("data/PhotoUrl");

        List<string> photoUrlList= new List<string>();
        do
        {
            string url = excel.ReadStr();
            if (url == string.Empty) break;
            photoUrlList.Add(url);
        } while (excel.LineChangeNext());

        photoUrls = photoUrlList.ToArray();

        excel = null;
    }

    private string GetRandomNickname()
    {
        // The two parts are drawn independently, so 3 first parts and 4 last parts give 12
        // possible names.
        return firstNickName[Random.Range(0, firstNickName.Length)] + lastNickName[Random.Range(0, lastNickName.Length)];
    }

    private void SetPhotoUrl()
    {
        loginPhotoUrl = photoUrls[nowSelectPhotoIndex];

        photoImage.GetComponent<ShowUrlImage>().Show(loginPhotoUrl);

        // The "00" format pads to two digits, so index 4 of 12 URLs shows "05/12".
        photoNum.GetComponent<UILabel>().text = (nowSelectPhotoIndex + 1).ToString("00") + "/" + photoUrls.Length.ToString("00");
    }

    private void SetPhotoUrl(int index)
    {
        if (index == nowSelectPhotoIndex)
            return;

        nowSelectPhotoIndex = index;

        SetPhotoUrl();
    }

    private void ChangeNextPhoto()
    {
        ChangePhoto(1);
    }

    private void ChangePrewPhoto()
    {
        ChangePhoto(-1);
    }

    private void ChangePhoto(int addIndex)
    {
        // Wraps both ways: with 5 URLs, going left from 0 gives 4 and going right from 4 gives 0.
        nowSelectPhotoIndex += addIndex;

        if (nowSelectPhotoIndex < 0)
            nowSelectPhotoIndex = photoUrls.Length - 1;
        else
            if (nowSelectPhotoIndex >= photoUrls.Length)
                nowSelectPhotoIndex = 0;

        SetPhotoUrl();
    }


    /// <summary>
    /// Besides answering, this loads any saved nickname and URL into the fields that BoardHome
    /// passes to login.
    /// </summary>
    public bool isFirst()
    {
        ReadMirenorLoginInfo();

        return loginNickname == string.Empty || loginPhotoUrl == string.Empty;
    }

    private void WriteMirenorLoginInfo()
    {
        string filePath = Application.persistentDataPath + "/MirenorLoginInfo";

        // Stored as nickname, a tab, then the URL; ReadMirenorLoginInfo splits on that tab.
        string data = loginNickname + "\t" + loginPhotoUrl;
        // Any write error is swallowed and the board closes anyway.
        try
        {
            File.WriteAllText(filePath, data);
        }
        catch (System.Exception) { }
    }

    private void ReadMirenorLoginInfo()
    {
        string filePath = Application.persistentDataPath + "/MirenorLoginInfo";

        string data = string.Empty;
        // A missing file leaves both fields unchanged. A file with no tab sets the nickname, then
        // throws on the URL, so the URL stays empty and isFirst returns true.
        try
        {
            data = File.ReadAllText(filePath);

            string[] dataLine = data.Split('\t');

            loginNickname = dataLine[0];
            loginPhotoUrl = dataLine[1];
        }
        catch (System.Exception) { }
    }
}
