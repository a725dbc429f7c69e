/*
 * Play starts a timed move through the points; Update interpolates each frame and snaps to the
 * last.
 */
using UnityEngine;

public class MovePath : MonoBehaviour
{
	private Vector3[] path;
	private float totalTime;
	private float time;

	void Update()
	{
		if (path == null) return;
		time += Time.deltaTime;
		if (time >= totalTime || path.Length < 2)
		{
			transform.position = path[path.Length - 1];
			path = null;
			return;
		}
		// Example: 3 points over 2 s, at 1.5 s, gives t = 1.5: halfway between points 1 and 2.
		float t = time / totalTime * (path.Length - 1);
		int i = (int)t;
		transform.position = path[i] + (path[i + 1] - path[i]) * (t - i);
	}

	public void Play(Vector3[] path, float seconds)
	{
		this.path = path;
		totalTime = seconds;
		time = 0;
		transform.position = path[0];
	}
}
