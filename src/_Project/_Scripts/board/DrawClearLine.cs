/*
 * Animates a line along a list of points by placing copies of lineObjects one unitLength apart,
 * one every DrawLineTime seconds. The public Draw plays the start sound and resets the counters.
 * The private Draw sets up one segment at a time, and Update places the pieces. When a segment is
 * full, Update advances segmentIndex and calls the private Draw again. After the last segment,
 * waitDelLine waits stayTime, destroys every piece, plays the third sound and invokes the
 * callback. sound must therefore hold at least three clips.
 */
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
		// Scales the prefab so that its rendered width times reSize equals unitLength, which lets
		// neighbouring pieces overlap slightly; a width of 0.5 gives 0.645 / 0.5 × 1.01 ≈ 1.303.
		fixScale = unitLength / lineObjects.renderer.bounds.size.x * reSize ;
	}

	private float lastTime;
	private float currentTime;

	private float totalDist;
	private int totalmove;
	private float nowPos;
	private float zRotate;

	private int len;
	private int segmentIndex;
	private int count;
	private bool startDraw;

	private Vector2 nowPoint;
	private Vector2[] pathPoints;
	private Vector2 step;

	private System.Action OnPlayEnd;

	// Update is called once per frame
	void Update () 
	{
		if (startDraw) {		
			currentTime = Time.time;
			// With totalDist 2.0 and unitLength 0.645, totalmove is 3. Pieces go at nowPos 0,
			// 0.645 and 1.29, and the third one reaches count == totalmove.
			if (currentTime - lastTime > DrawLineTime
			    && nowPos + unitLength/2 < totalDist) 
			{

				GameObject line = (GameObject)Instantiate (lineObjects, nowPoint, this.transform.rotation);
				line.transform.localScale = new Vector2 (fixScale, fixScale);
				line.transform.Rotate (0, 0, zRotate);
				onBoardLineObjs.Add(line);
				nowPos += unitLength;
				nowPoint += step;
				count++;

				if (count == totalmove) {		
					AudioSource.PlayClipAtPoint (sound[1], new Vector3 (0, 0));
					segmentIndex++;
					startDraw = false; //ループ終了
					count = 0;
					Draw (pathPoints);
				}
			
				// For paths of three or more points, deletion is scheduled once the last segment
				// finishes; two-point paths schedule it in Draw instead.
				if (len - 1 == segmentIndex && len > 2) {
					segmentIndex = 0;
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
		segmentIndex = count = 0;
		AudioSource.PlayClipAtPoint (sound[0], new Vector3 (0, 0));
		Draw (points);
	}

	private void Draw (Vector2[] points)
	{
		pathPoints = points;
		len = points.Length;

		// For two points the stayTime countdown starts when drawing begins, not after it ends.
		if (len == 2 && segmentIndex == 0)
			StartCoroutine (waitDelLine ());

		if (len < 2) {
			StartCoroutine (waitDelLine ());
			return;
		}

		if (segmentIndex == len - 1)
			return;

		// The sign of x is checked first, so only segments with equal x values are drawn
		// vertically.
		Vector2 direction = points [segmentIndex + 1] - points [segmentIndex];
		totalDist = Vector2.Distance (points [segmentIndex + 1], points [segmentIndex]);
		totalmove = (int)(totalDist / unitLength);

		if (direction.x > 0) {
			step = new Vector2 (unitLength, 0);
			zRotate = 0;
		} else if (direction.x < 0) {
			step = new Vector2 (-unitLength, 0);
			zRotate = 0;
		} else if (direction.y > 0) {
			step = new Vector2 (0, unitLength);
			zRotate = 90;
		} else if (direction.y < 0) {
			step = new Vector2 (0, -unitLength);
			zRotate = 90;
		}
		
		nowPos = 0;
		// The first piece is centred half a unit past the segment's start point.
		nowPoint = points [segmentIndex] + step / 2;  //始点はpoint1+radius		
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
