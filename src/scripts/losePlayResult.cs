/*
 * Runs the lose sequence as a chain of per-frame stages. Play stores a callback and lays down a
 * dark overlay. One second later a yellow line appears at scale 6 and a character spawns below the
 * screen. Each stage sets the next stage's flag and clears its own, and Update checks the flags in
 * order, so one stage runs per frame: shrink, rise, then swing. After the swing a message appears,
 * and after delayTime every clone is destroyed and the callback runs.
 */
using UnityEngine;
using System;
using System.Collections;

public class losePlayResult : MonoBehaviour {

	private AudioManager audioManager;

	public GameObject yelloLine;
	public GameObject girl;
	public GameObject world;
	public GameObject blackView;
	private GameObject yelloLineClone;
	private GameObject girlClone;
	private GameObject worldClone;
	private GameObject blackViewClone;
	public float delayTime;
	public float moveSpeed;
	public float shakeSpeed;
	public Font font;


	private float lastTime;
	private float currentTime;
	
	/// <summary>
	/// Steps down by one each frame, so the shrink lasts a fixed number of frames rather than a
	/// fixed time.
	/// </summary>
	private int lineScale = 6;
	private int lineEndScale;
	private float girlScale = 1f;
	private float worldScale = 1f;
	private bool lineScaleChange;
	private bool girlMove;
	private bool girlShake;

	private int count = 1;
	private int leftRight = 1;
	private Vector2 shakePivot;

	public AudioClip[] sound;

	private Action OnPlayEnd;

	void Awake()
	{
		// Needs a scene object named AudioManager; without one, Find returns null and GetComponent
		// throws.
		audioManager = GameObject.Find("AudioManager").GetComponent<AudioManager>();
	}

	// Use this for initialization
	void Start () {
		
	}
	
	public void Play(Action callback)
	{
		OnPlayEnd = callback;
		background ();
	}
	// Update is called once per frame
	void Update () {

		if(lineScaleChange == true)			changeLineScale();
		else if(girlMove == true)     upMove();
		else if(girlShake == true)     shakeBaby();
	}

	void showYelloLine()
	{
		yelloLineClone = (GameObject)Instantiate(yelloLine,new Vector3(0,-0.5f,-1.5f),transform.rotation);
		yelloLineClone.transform.localScale = new Vector2(6,6);
		lineScaleChange = true;
	}

	void changeLineScale()
	{
		yelloLineClone.transform.localScale = new Vector2(lineScale,lineScale);
		--lineScale;
		// lineEndScale is never assigned and stays 0, so scales 6 through 1 are shown over six
		// frames. After the sixth frame lineScale reaches 0 and is reset to 6.
		if (lineScale == lineEndScale)
		{
			lineScale = 6;
			girlMove = true;
			lastTime = Time.time;
			audioManager.PlaySound(SoundID.GameEndBoom);
			lineScaleChange = false;
		}
	}

	void showGirl()
	{
		girlClone = (GameObject)Instantiate(girl,new Vector3(5.5f,-11,-2f),transform.rotation);
		girlClone.transform.localScale = new Vector2(girlScale,girlScale);
	}

	void upMove()
	{
		currentTime = Time.time;
		// Waits half a second after the line stops shrinking, then the character rises at
		// moveSpeed units per second.
		if(currentTime-lastTime>0.5f)
		{
			int moving = 1;
			girlClone.transform.position += Vector3.up * Time.deltaTime * moveSpeed * moving;
			if(girlClone.transform.position.y > -2)
			{
				moving = 0;
				audioManager.PlayMusic(BGMID.GameLose);
			}
			if(moving == 0)
			{
				girlMove = false;
				// The swing pivot sits 1 unit left of and 3 below where the character stops.
				shakePivot = new Vector2(girlClone.transform.position.x-1f, girlClone.transform.position.y-3);
				girlShake = true;
			}

		}
	}
	void shakeBaby()
	{
		// Five alternating swings compare the rotation quaternion's z component, not an angle in
		// degrees, with a shrinking bound: above 0.2, below -0.12, above 0.1, below -0.05, then
		// back above 0.
		switch(count)
		{
		case 1:
			girlClone.transform.RotateAround(shakePivot,Vector3.forward,Time.deltaTime*shakeSpeed*leftRight);
			if(girlClone.transform.rotation.z>0.2f)
			{
				lastTime = currentTime;
				count = 2;
				leftRight = -1;
			}
			break;
		case 2:
			girlClone.transform.RotateAround(shakePivot,Vector3.forward,Time.deltaTime*shakeSpeed*leftRight);
			if(girlClone.transform.rotation.z< -0.12f)
			{
				lastTime = currentTime;
				count = 3;
				leftRight = 1;
			}
			break;
		case 3:
			girlClone.transform.RotateAround(shakePivot,Vector3.forward,Time.deltaTime*shakeSpeed*leftRight);
			if(girlClone.transform.rotation.z>0.1f)
			{
				lastTime = currentTime;
				count = 4;
				leftRight = -1;
			}
			break;
		case 4:
			girlClone.transform.RotateAround(shakePivot,Vector3.forward,Time.deltaTime*shakeSpeed*leftRight);
			if(girlClone.transform.rotation.z< -0.05f)
			{
				lastTime = currentTime;
				count = 5;
				leftRight = 1;
			}
			break;
		case 5:
			girlClone.transform.RotateAround(shakePivot,Vector3.forward,Time.deltaTime*shakeSpeed*leftRight);
			if(girlClone.transform.rotation.z>0)
			{
				lastTime = currentTime;
				count = 1;
				leftRight = 1;
				girlShake = false;
				showWord();
				// count and leftRight are already back at 1, so a later Play swings from the first
				// stage again.
				StartCoroutine(delay());
			}
			break;
		}

	}

	void showWord()
	{
		worldClone = (GameObject)Instantiate(world,new Vector3(3f,2.5f,-2.5f),transform.rotation);
		worldClone.transform.localScale = new Vector2(worldScale,worldScale);
	}

	void background()
	{
		blackViewClone = (GameObject)Instantiate(blackView,new Vector3(0.5f,0.5f,-1f),transform.rotation);
		blackViewClone.transform.localScale = new Vector2(1.5f,1.5f);
		StartCoroutine(wait());
	}

	private IEnumerator wait()
	{
		yield return new WaitForSeconds(1f);
		showYelloLine();
		showGirl();
	}

	private IEnumerator delay()
	{
		yield return new WaitForSeconds(delayTime);
		Destroy(yelloLineClone);
		Destroy(girlClone);
		Destroy (worldClone);
		Destroy (blackViewClone);
		if(OnPlayEnd!=null)		OnPlayEnd();
	}
}
