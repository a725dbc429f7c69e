/*
 * Plays sound effects and background music through two AudioSources found under the AudioManager
 * object in Awake, using a SoundID or BGMID cast to an index into the clip arrays. PlayMusic
 * records the current track so SetMusicMode can restart it when music is turned back on.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour 
{
	public AudioClip[] sound;
	public AudioClip[] music;

	//The source were I want the sound to Play
	private AudioSource bgmSource;
	private AudioSource soundSource;

	private BGMID nowPlayBGMID;

	void Awake()
	{
		bgmSource = GameObject.Find ("AudioManager/BgmSource").GetComponent<AudioSource>();
		soundSource = GameObject.Find ("AudioManager/SoundSource").GetComponent<AudioSource>();
	}
	
	public void PlaySound(SoundID s)
	{
		soundSource.PlayOneShot(sound[ (int)s ]);
	}

	public void PlayMusic(BGMID m)
	{
		if( bgmSource.isPlaying )
		{
			// Asking for the track that is already playing returns early, so that track does not
			// restart.
			if(nowPlayBGMID == m)		return;
			bgmSource.Stop();
		}

		bgmSource.clip = music[(int)m];
		bgmSource.Play();
		bgmSource.loop = IsMusicLoop(m);
		nowPlayBGMID = m;
	}

	public void StopMusic()
	{
		bgmSource.Stop();
	}

	// 設定關閉與開啟音效
	public void SetSoundMode(AudioMode mode)
	{
		switch(mode)
		{
		case AudioMode.OFF:	soundSource.volume = 0;		break;
		case AudioMode.ON:	soundSource.volume = 1;		break;
		}
	}

	// 設定關閉與開啟音樂
	public void SetMusicMode(AudioMode mode)
	{
		switch(mode)
		{
		case AudioMode.OFF:	bgmSource.volume = 0;		StopMusic();		break;
		case AudioMode.ON:	
			bgmSource.volume = 1;	
			// Restarts the last requested track; before any PlayMusic call this is the default
			// BGMID value.
			if(bgmSource.isPlaying==false)		PlayMusic(nowPlayBGMID);
			break;
		}
	}


	private bool IsMusicLoop(BGMID m)
	{
		switch(m)
		{
		case BGMID.GameWin:
		case BGMID.GameLose:
		case BGMID.TitleStory:
			return false;

		default:
			return true;
		}
	}
}
