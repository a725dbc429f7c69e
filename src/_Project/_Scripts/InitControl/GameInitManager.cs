/*
 * Boot-scene controller that gathers five manager objects and keeps them alive across scene loads.
 * After the logo time it fades the screen to black and then loads the Story scene.
 */
using UnityEngine;
using System.Collections;

public class GameInitManager: MonoBehaviour
{
    StageManager     stageManager;
    AudioManager     audioManager;
    MitvManager      mitvManager;
    MirenorManager     mirenorManager;
    Net              netManager;
    PlayFadeInOut    panelBlack;
    
    
    public float waitLogoSec = 2;


    void Awake ()
    {
        stageManager = GameObject.Find("/StageManager").GetComponent<StageManager>();
        audioManager = GameObject.Find("/AudioManager").GetComponent<AudioManager>();
        mitvManager  = GameObject.Find("/MitvManager").GetComponent<MitvManager>();
        mirenorManager = GameObject.Find("/MirenorManager").GetComponent<MirenorManager>();
        netManager   = GameObject.Find("/NetManager").GetComponent<Net>();
        panelBlack   = GameObject.Find("/UI Root/Camera/PanelBlack").GetComponent<PlayFadeInOut>();
    }
    
    IEnumerator Start ()
    {
        // Marked in Start, after the Awake lookups have run, so these managers survive when
        // LoadLevel replaces the scene.
        DontDestroyOnLoad(stageManager.transform.gameObject);
        DontDestroyOnLoad(audioManager.transform.gameObject);
        DontDestroyOnLoad(mitvManager.transform.gameObject);
        DontDestroyOnLoad(mirenorManager.transform.gameObject);
        DontDestroyOnLoad(netManager.transform.gameObject);
        yield return new WaitForSeconds(waitLogoSec);       
        panelBlack.PlayFadeOut(GoStory);
    }
    
    void GoStory ()
    {
        // Runs only as the fade-out's completion callback; the name must match a scene included in
        // the build.
        Application.LoadLevel("Story");
    }
}
