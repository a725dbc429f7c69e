/*
 * Shows the story screen: it starts the story music and a fade-in, then on any key fades out and
 * loads the HomeGugupon scene.
 */
using UnityEngine;

public class BoardStory : MonoBehaviour {

	private AudioManager audioManager;
	private PlayFadeInOut panelBlack;

	void Awake () {
		audioManager = GameObject.Find("/AudioManager").GetComponent<AudioManager>();
		panelBlack = GameObject.Find("/MovieControl/UI Root/Camera/PanelBlack").GetComponent<PlayFadeInOut>();
	}

	void Start () {
		audioManager.PlayMusic(BGMID.TitleStory);
		panelBlack.PlayFadeIn();
	}

	void Update() {
		// Input is ignored until the fade finishes.
		if (panelBlack.isPlaying) return;
		UIControl();
	}

	public void UIControl() {
		if (MyInput.GetAnyKey()) {
			panelBlack.PlayFadeOut(GoLogin);
		}
	}

	public void GoLogin() {
		Application.LoadLevel("HomeGugupon");
	}
}
