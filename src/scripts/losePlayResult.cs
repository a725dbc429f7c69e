using UnityEngine;
using System;
using System.Collections;

public class losePlayResult : MonoBehaviour {

	private AudioManager audioManager;

	public GameObject yelloLine;
	public GameObject girl;
	public GameObject world;
	public GameObject blackView;
	private GameObject yelloLineB;
	private GameObject girlB;
	private GameObject worldB;
	private GameObject blackViewB;
	public float delayTime;
	public float moveSpeed;
	public float shakeSpeed;
	public Font font;


	private float lastTIme;
	private float currentTime;
	
	private int lineScale = 6;
	private int reSizeY;
	private float reSizeG = 1f;
	private float reSizeW = 1f;
	private bool lineScaleChange;
	private bool girlMove;
	private bool girlShake;

	private int count = 1;
	private int leftRight = 1;
	private Vector2 targetpos;

	public AudioClip[] sound;

	private Action OnPlayEnd;

	void Awake()
	{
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
		Vector3 temp = new Vector3(0,-0.5f,-1.5f);
		yelloLineB = (GameObject)Instantiate(yelloLine,temp,transform.rotation);
		yelloLineB.transform.localScale = new Vector2(6,6);
		lineScaleChange = true;
	}

	void changeLineScale()
	{
		yelloLineB.transform.localScale = new Vector2(lineScale,lineScale);
		--lineScale;
		if (lineScale == reSizeY)
		{
			lineScale = 6;
			girlMove = true;
			lastTIme = Time.time;
			audioManager.PlaySound(SoundID.GameEndBoom);
			lineScaleChange = false;
		}
	}

	void showGirl()
	{
		Vector3 temp = new Vector3(5.5f,-11,-2f);
		girlB = (GameObject)Instantiate(girl,temp,transform.rotation);
		girlB.transform.localScale = new Vector2(reSizeG,reSizeG);
	}

	void upMove()
	{
		currentTime = Time.time;
		if(currentTime-lastTIme>0.5f)
		{
			int switch1 = 1;
			girlB.transform.position += Vector3.up * Time.deltaTime * moveSpeed * switch1;
			if(girlB.transform.position.y > -2)
			{
				switch1 = 0;
				audioManager.PlayMusic(BGMID.GameLose);
			}
			if(switch1 == 0)
			{
				girlMove = false;
				targetpos = new Vector2(girlB.transform.position.x-1f, girlB.transform.position.y-3);
				girlShake = true;
			}

		}
	}
	void shakeBaby()
	{
		switch(count)
		{
		case 1:
			girlB.transform.RotateAround(targetpos,Vector3.forward,Time.deltaTime*shakeSpeed*leftRight);
			if(girlB.transform.rotation.z>0.2f)
			{
				lastTIme = currentTime;
				count = 2;
				leftRight = -1;
			}
			break;
		case 2:
			girlB.transform.RotateAround(targetpos,Vector3.forward,Time.deltaTime*shakeSpeed*leftRight);
			if(girlB.transform.rotation.z< -0.12f)
			{
				lastTIme = currentTime;
				count = 3;
				leftRight = 1;
			}
			break;
		case 3:
			girlB.transform.RotateAround(targetpos,Vector3.forward,Time.deltaTime*shakeSpeed*leftRight);
			if(girlB.transform.rotation.z>0.1f)
			{
				lastTIme = currentTime;
				count = 4;
				leftRight = -1;
			}
			break;
		case 4:
			girlB.transform.RotateAround(targetpos,Vector3.forward,Time.deltaTime*shakeSpeed*leftRight);
			if(girlB.transform.rotation.z< -0.05f)
			{
				lastTIme = currentTime;
				count = 5;
				leftRight = 1;
			}
			break;
		case 5:
			girlB.transform.RotateAround(targetpos,Vector3.forward,Time.deltaTime*shakeSpeed*leftRight);
			if(girlB.transform.rotation.z>0)
			{
				lastTIme = currentTime;
				count = 1;
				leftRight = 1;
				girlShake = false;
				showWord();
				StartCoroutine(delay());
			}
			break;
		}

	}

	void showWord()
	{
		Vector3 temp = new Vector3(3f,2.5f,-2.5f);
		worldB = (GameObject)Instantiate(world,temp,transform.rotation);
		worldB.transform.localScale = new Vector2(reSizeW,reSizeW);
	}

	void background()
	{
		Vector3 temp = new Vector3(0.5f,0.5f,-1f);
		blackViewB = (GameObject)Instantiate(blackView,temp,transform.rotation);
		blackViewB.transform.localScale = new Vector2(1.5f,1.5f);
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
		Destroy(yelloLineB);
		Destroy(girlB);
		Destroy (worldB);
		Destroy (blackViewB);
		if(OnPlayEnd!=null)		OnPlayEnd();
	}
}
