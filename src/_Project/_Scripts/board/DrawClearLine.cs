using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DrawClearLine : MonoBehaviour {

	public float stayTime = 1.0f;
	public float unitLength = 0.645f;
	public float reSize = 1.01f;
	public float DrawLineTime = 0.1f;
	public GameObject lineObjects;
	public AudioClip[] sound;

	private float fixScale;
	private List<GameObject> onBoardLineObjs = new List<GameObject>(); 

	void Awake () {
		fixScale = unitLength / lineObjects.renderer.bounds.size.x * reSize ;
	}

	private float lastTime;
	private float currentTime;

	private float totalDist;
	private int totalmove;
	private float nowPos;
	private float zRotate;

	private int len;
	private int i;
	private int count;
	private bool startDraw;

	private Vector2 nowPoint;
	private Vector2[] tempPoints;
	private Vector2 add;

	private System.Action OnPlayEnd;

	// Update is called once per frame
	void Update () 
	{
		if (startDraw) {		
			currentTime = Time.time;
			if (currentTime - lastTime > DrawLineTime
			    && nowPos + unitLength/2 < totalDist) 
			{

				GameObject line = (GameObject)Instantiate (lineObjects, nowPoint, this.transform.rotation);
				line.transform.localScale = new Vector2 (fixScale, fixScale);
				line.transform.Rotate (0, 0, zRotate);
				onBoardLineObjs.Add(line);
				nowPos += unitLength;
				nowPoint += add;
				count++;

				if (count == totalmove) {		
					AudioSource.PlayClipAtPoint (sound[1], new Vector3 (0, 0));
					i++;
					startDraw = false; //ループ終了
					count = 0;
					Draw (tempPoints);
				}
			
				if (len - 1 == i && len > 2) {
					i = 0;
					StartCoroutine (waitDelLine ());
				}
			}
		}
	}

	IEnumerator waitDelLine ()
	{
		yield return new WaitForSeconds (stayTime);
		startDraw = false; //ループ終了
		DelLine ();
	}

	public void Draw (Vector2[] points, System.Action callback)
	{
		OnPlayEnd = callback;
		i = count = 0;
		AudioSource.PlayClipAtPoint (sound[0], new Vector3 (0, 0));
		Draw (points);
	}

	private void Draw (Vector2[] points)
	{
		tempPoints = points;
		len = points.Length;

		if (len == 2 && i == 0)
			StartCoroutine (waitDelLine ());

		if (len < 2) {
			StartCoroutine (waitDelLine ());
			return;
		}

		if (i == len - 1)
			return;

		Vector2 dist = points [i + 1] - points [i];
		totalDist = Vector2.Distance (points [i + 1], points [i]);
		totalmove = (int)(totalDist / unitLength);

		if (dist.x > 0) {
			add = new Vector2 (unitLength, 0);
			zRotate = 0;
		} else if (dist.x < 0) {
			add = new Vector2 (-unitLength, 0);
			zRotate = 0;
		} else if (dist.y > 0) {
			add = new Vector2 (0, unitLength);
			zRotate = 90;
		} else if (dist.y < 0) {
			add = new Vector2 (0, -unitLength);
			zRotate = 90;
		}
		
		nowPos = 0;
		nowPoint = points [i] + add / 2;  //始点はpoint1+radius		
		lastTime = Time.time;
		startDraw = true; //ループ開始
	}

	private void DelLine ()
	{
		foreach (GameObject obj in onBoardLineObjs) {
			Destroy (obj);
		}
		onBoardLineObjs.Clear ();

		AudioSource.PlayClipAtPoint (sound[2], new Vector3 (0, 0));
		OnPlayEnd ();
	}
}
