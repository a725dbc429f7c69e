/*
 * Once at Start, enlarges the orthographic camera size when the screen is narrower than the target
 * aspect.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]

public class AutoResizeCamera : MonoBehaviour
{	
	public float targetWidth = 16.0f;
	public float targetHeight = 9.0f;
	
	void Start() 
	{
		float targetaspect = targetWidth / targetHeight;
		float windowaspect = (float)Screen.width / (float)Screen.height;
		float scaleheight = windowaspect / targetaspect;
		Camera camera = GetComponent<Camera>();
		if (scaleheight < 1.0f)  
		{
			// E.g. a 4:3 screen against 16:9 gives 0.75, so the size becomes size/0.75.
			camera.orthographicSize /= scaleheight;
		}
	}
}
