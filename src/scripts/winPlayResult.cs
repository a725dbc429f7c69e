/*
 * Runs the win sequence with the same flag-per-stage pattern driven from Update. Play stores a
 * callback and creates a dark overlay. After one second a character is spawned below the screen
 * and a banner image appears at scale 6, shrinking by one per frame to 1. The character then rises
 * and swings about a pivot, win music starts, and on the next frame the callback is invoked.
 */
using UnityEngine;
using System;
using System.Collections;

public class winPlayResult : MonoBehaviour {

	private AudioManager audioManager;

	private Action OnPlayEnd;

	public GameObject winJpg;
	public GameObject boy;
	public GameObject word;
	public GameObject blackView;
	public Font font;
	public float moveSpeed;
	public float shakeSpeed;
	public AudioClip[] sound;

	private GameObject winJpgClone;
	private GameObject boyClone;
	private GameObject blackViewClone;
	private Vector2 shakePivot;
	private float lastTime;
	private float currentTime;
	private int winJpgScale = 6;
	private bool startChange;
	private bool startMove;
	private bool startShake;
	private bool showBlack;
	private bool startRemove;
	private int count = 1;
	private int leftRight = 1;

	void Awake()
	{
		// Requires a scene object named AudioManager, or GetComponent is called on null and
		// throws.
		audioManager = GameObject.Find("AudioManager").GetComponent<AudioManager>();
	}

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {



		if(startChange == true)			changeWinJpgScale();
		else if(startMove == true)		moveUp();
		else if(startShake == true)		shake();
		else if(showBlack == true)		creatBlack();
		else if(startRemove == true)	blink();
	}

	public void Play(Action callback)
	{
		OnPlayEnd = callback;
		creatBlack();
	}

	void creatWinJpg()
	{
		winJpgClone = (GameObject)Instantiate(winJpg,new Vector3(0,0,-2),transform.rotation);
		winJpgClone.transform.localScale = new Vector2(winJpgScale,winJpgScale);
		startChange = true;
	}

	void changeWinJpgScale()
	{
		// Starting from 6, the banner reaches 1 on the fifth call, and the second check then fires
		// in that same call.
		if(winJpgScale>1)
		{
			--winJpgScale;
			winJpgClone.transform.localScale = new Vector2(winJpgScale,winJpgScale);
			// Every shrink step also places the banner at a fixed position left of centre.
			winJpgClone.transform.position = new Vector3(-2,0.5f,-1.5f);
		}
				if( winJpgScale==1)
				{
					// Only the field is reset to 6 for the next Play; the clone keeps scale 1.
					winJpgScale = 6;
					audioManager.PlaySound(SoundID.GameEndBoom);
					lastTime = Time.time;
					startMove = true;
					startChange = false;
				}
	}
	
	void moveUp()
	{
		currentTime = Time.time;
		// Rising starts half a second after the banner finishes, at moveSpeed units per second,
		// and stops once y passes -3.
		if(currentTime-lastTime>0.5f)
		{
			boyClone.transform.position += Vector3.up * Time.deltaTime * moveSpeed;
			if(boyClone.transform.position.y > -3)
			{
				// The pivot sits 2.5 units directly below the character.
				shakePivot = new Vector2(boyClone.transform.position.x,boyClone.transform.position.y-2.5f);
				startShake = true;
				startMove = false;
			}
		}
	}
	void shake()
	{
		switch(count)
		{
		// Same five-swing sequence as the lose result: the quaternion z component must pass 0.2,
		// -0.12, 0.1, -0.05 and finally 0, reversing direction at each.
		case 1:
			boyClone.transform.RotateAround(shakePivot,Vector3.forward,Time.deltaTime*shakeSpeed*leftRight);
			if(boyClone.transform.rotation.z>0.2f)
			{
				lastTime = currentTime;
				count = 2;
				leftRight = -1;
			}
			break;
		case 2:
			boyClone.transform.RotateAround(shakePivot,Vector3.forward,Time.deltaTime*shakeSpeed*leftRight);
			if(boyClone.transform.rotation.z< -0.12f)
			{
				lastTime = currentTime;
				count = 3;
				leftRight = 1;
			}
			break;
		case 3:
			boyClone.transform.RotateAround(shakePivot,Vector3.forward,Time.deltaTime*shakeSpeed*leftRight);
			if(boyClone.transform.rotation.z>0.1f)
			{
				lastTime = currentTime;
				count = 4;
				leftRight = -1;
			}
			break;
		case 4:
			boyClone.transform.RotateAround(shakePivot,Vector3.forward,Time.deltaTime*shakeSpeed*leftRight);
			if(boyClone.transform.rotation.z< -0.05f)
			{
				lastTime = currentTime;
				count = 5;
				leftRight = 1;
			}
			break;
		case 5:
			boyClone.transform.RotateAround(shakePivot,Vector3.forward,Time.deltaTime*shakeSpeed*leftRight);
			if(boyClone.transform.rotation.z>0)
			{
				audioManager.PlayMusic(BGMID.GameWin);
				lastTime = currentTime;
				count = 1;
				leftRight = 1;
				startShake = false;
				showBlinkWord();
			}
			break;
		}

	}

	void creatBlack()
	{
		blackViewClone = (GameObject)Instantiate(blackView,new Vector3(0.5f,0.5f,-1),transform.rotation);
		blackViewClone.transform.localScale = new Vector2(1.5f,1.5f);
		StartCoroutine(wait());
	}

	void showBlinkWord()
	{
		lastTime = Time.time;
		startRemove = true;
	}

	private IEnumerator  wait()
	{
		yield return new WaitForSeconds(1f);
		boyClone = (GameObject)Instantiate(boy,new Vector3(6.5f,-12.5f,-2),transform.rotation);
		creatWinJpg();
	}

	void blink()
	{
		// Cleared first, so Update reaches this stage only once per sequence.
		startRemove = false;
		if(OnPlayEnd!=null)		OnPlayEnd();
	}
}
