/*
 * Runs the title screen and login. Start hides both boards and registers On_S2C for server
 * replies. It then either opens the first-login profile board, whose confirm calls GoLoginMirenor,
 * or logs in straight away with the saved profile. A successful login reply sets isLoginOk, fades
 * the screen in, shows the background and starts the flashing prompt; any other reply opens the
 * system message board, whose confirm quits. Update routes input to the system message board
 * first, then the profile board, and otherwise to this screen's own keys.
 */
using UnityEngine;


public class BoardHome : MonoBehaviour
{
    /// <summary>
    /// The prompt shows for the first second of each cycle and hides until 1.5 seconds, so 1.2
    /// seconds after baseTime it is hidden.
    /// </summary>
    private const float showTime = 1f;
    private const float hideTime = 1.5f;

    private AudioManager audioManager;

    private GameObject txt_anykey;
    private UILabel version;
    private GameObject background;

    private MirenorManager mirenorManager;

    private GameObject boardFirstMirenor;
    private BoardFirstMirenor firstMirenor;
    private GameObject boardSysMessage;
    private PlayFadeInOut panelBlack;
    private float baseTime;
    /// <summary>
    /// Set only by the S2C_Login reply; it gates both the prompt flash and the move to the main
    /// map.
    /// </summary>
    private bool isLoginOk;

    void Awake()
    {
        audioManager = GameObject.Find("/AudioManager").GetComponent<AudioManager>();
        boardSysMessage = GameObject.Find("UI Root/Camera/BoardSysMessage");

        panelBlack = GameObject.Find("/UI Root/Camera/PanelBlack").GetComponent<PlayFadeInOut>();

        boardFirstMirenor = GameObject.Find("UI Root/Camera/Panel/boardFirstMirenor");
        firstMirenor = boardFirstMirenor.GetComponent<BoardFirstMirenor>();

        mirenorManager = GameObject.Find("/MirenorManager").GetComponent<MirenorManager>();

        string path = "/UI Root/Camera/Panel/board_home/";
        txt_anykey = GameObject.Find(path + "txt_anykey");
        version = GameObject.Find(path + "version").GetComponent<UILabel>();
        background = GameObject.Find("/background");
    }

    void Start()
    {
        // The background stays fully transparent until the login reply sets alpha to 1.
        background.renderer.material.color = new Color(1, 1, 1, 0f);
        SetSysBoardVisible(null);
        SetBoardVisible(null);
        NetInfo.SetConnectEndFunction(On_S2C);
        version.text = "v" + Version.versionFromClient;
        txt_anykey.GetComponent<UILabel>().text = "登入中...";
        audioManager.StopMusic();

        // isFirst also loads the saved nickname and URL that GoLoginMirenor sends.
        if (firstMirenor.isFirst())
        {
            audioManager.PlayMusic(BGMID.TitleLogin);
            boardFirstMirenor.GetComponent<BoardFirstMirenor>().Init(GoLoginMirenor);
            GoBoardFirstMirenor();
        }
        else
        {
            GoLoginMirenor();
        }
    }

    void Update()
    {
        // All input is ignored while the black panel fades.
        if (panelBlack.isPlaying)
            return;

        TextFlash();

        // The system message board takes priority over the profile board, and the profile board
        // over this screen.
        GameObject sysBoard = GetSysBoardVisible();
        if (sysBoard == boardSysMessage)
        {
            boardSysMessage.GetComponent<BoardSysMessage>().UIControl();
        }
        else
        {
            GameObject board = GetBoardVisible();
            if (board == boardFirstMirenor)
            {
                boardFirstMirenor.GetComponent<BoardFirstMirenor>().UIControl();
            }
            else
            {
                UIControl();
            }
        }
    }

    public void UIControl()
    {
        // Back or Escape quits even before login finishes.
        if (Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(KeyCode.Escape))
        {
            GoQuit();
        }

        if (MyInput.GetOK() && isLoginOk)
            GoMainMap();
    }

    private void GoMainMap()
    {
        audioManager.PlaySound(SoundID.MouseClick);
        // The scene loads only after the fade-out completes.
        panelBlack.PlayFadeOut(() => Application.LoadLevel("StageGugupon"));
    }

    private void GoQuit()
    {
        audioManager.PlaySound(SoundID.MouseClick);
        Application.Quit();
    }

    private void TextFlash()
    {
        if (!isLoginOk) return;

        float time = Time.time - baseTime;
        if (time < showTime)
        {
            NGUITools.SetActive(txt_anykey, true);
        }
        else if (time < hideTime)
        {
            NGUITools.SetActive(txt_anykey, false);
        }
        else
        {
            // The frame that passes hideTime only resets the clock, so the prompt stays hidden
            // until the next frame starts a new cycle.
            baseTime = Time.time;
        }
    }

    private void SetSysBoardVisible(GameObject p)
    {
        NGUITools.SetActive(boardSysMessage, boardSysMessage == p);
    }

    private GameObject GetSysBoardVisible()
    {
        if (NGUITools.GetActive(boardSysMessage))
            return boardSysMessage;

        return null;
    }

    private void ShowErrorMessage(string message)
    {
        SetSysBoardVisible(boardSysMessage);
        // The message board's confirm action is GoQuit, so any error shown here ends the game.
        boardSysMessage.GetComponent<BoardSysMessage>().Init(GoQuit, Code2Message(message));
        boardSysMessage.GetComponent<BoardSysMessage>().OpenBoard();
    }

    private void ShowWaiting()
    {
        SetSysBoardVisible(boardSysMessage);
        boardSysMessage.GetComponent<BoardSysMessage>().Wait();
    }

    private string Code2Message(string code)
    {
        // Only these two codes are translated; any other text, including messages already built in
        // On_S2C, passes through unchanged.
        if (code == "S2C_Error")
        {
            return "游戏登入失败";
        }
        else if (code == "SocketError")
        {
            return "游戏连线失败";
        }
        else return code;
    }

    private void On_S2C(string act)
    {
        switch (act)
        {
            case "S2C_Login":
                isLoginOk = true;
                SetSysBoardVisible(null);
                audioManager.PlayMusic(BGMID.TitleLogin);
                panelBlack.PlayFadeIn();
                background.renderer.material.color = new Color(1, 1, 1, 1f);
                txt_anykey.GetComponent<UILabel>().text = "<点任意键继续>";
                break;
            default:
                string message = act;
                // Only S2C_Error replies with these two error codes get special text.
                if (act == "S2C_Error" && PlayerManager.netInfo.errorCode == CMD.ERR_VERSION)
                {
                    message = "版本错误，请下载更新档";
                }
                else if (act == "S2C_Error" && PlayerManager.netInfo.errorCode == CMD.ERR_LOGIN_CLOSE)
                {
                    message = "为了提供给玩家更好的游戏体验，《示例团队咕咕碰》目前正在进行升级维护中，" +
                        "暂时停止登入与游戏开局，造成不便之处敬请见谅。" +
                        "如有疑问请至微信example_service联络客服人员。\n\n" +
                        "《示例团队》系列游戏制作团队敬上。";
                }
                else
                {
                    string loginName = PlayerManager.netInfo.loginname;
                    // The length check keeps Substring from throwing on short names; for a
                    // matching name, the part after the first five characters is shown.
                    if (loginName.Length >= 5 && loginName.Substring(0, 5) == "mitv_")
                    {
                        message = "测试版本UID管制中\nUID:" + loginName.Substring(5) + "\n请洽示例团队商务人员";
                    }
                }
                // Every reply other than S2C_Login ends here.
                ShowErrorMessage(message);
                break;
        }
    }

    private void SetBoardVisible(GameObject p)
    {
        // Passing null hides the profile board; passing it shows it.
        NGUITools.SetActive(boardFirstMirenor, boardFirstMirenor == p);
    }

    private GameObject GetBoardVisible()
    {
        if (NGUITools.GetActive(boardFirstMirenor))
            return boardFirstMirenor;

        return null;
    }

    private void GoLoginMirenor()
    {
        SetBoardVisible(null);
        // Uses the nickname and URL from the profile board, whether just chosen or loaded by
        // isFirst.
        mirenorManager.Login(firstMirenor.GetLoginNickname, firstMirenor.GetLoginPhotoUrl, On_S2C);
    }

    private void GoBoardFirstMirenor()
    {
        SetBoardVisible(boardFirstMirenor);
        boardFirstMirenor.GetComponent<BoardFirstMirenor>().OpenBoard();
    }
}
