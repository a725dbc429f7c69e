/*
 * Pulses this object's x and y scale between minScale and maxScale, spending cycleTime seconds on
 * each direction and keeping z at 1. The mode starts at its default, ScaleUp, after Awake sets the
 * minimum.
 */
using UnityEngine;

public class ScaleInOut : MonoBehaviour 
{
	private enum Mode
	{
		ScaleUp,
		ScaleDown
	};

	private Transform tran;
	private Mode mode;
	private float switchTime;

	public float maxScale = 0.8f;
	public float minScale = 0.6f;
	public float cycleTime = 1.5f;

	void Awake () 
	{
		tran = transform;
		switchTime = Time.time + cycleTime;
		SetScale( minScale );
	}
	
	void Update () 
	{
		switch(mode)
		{
		case Mode.ScaleUp:		GoScaleUp();		break;
		case Mode.ScaleDown:		GoScaleDown();		break;
		}
	}

	private void GoScaleUp()
	{
		if(Time.time >= switchTime)
		{
			// Snaps to the exact end value before reversing, so frame-timing overshoot never
			// carries into the next phase.
			SetScale( maxScale );
			switchTime = Time.time + cycleTime;
			mode = Mode.ScaleDown;
		}
		else 
		{
			// Fraction of the phase elapsed: with the defaults 0.6, 0.8 and 1.5, at 0.75 s this
			// gives 0.5 and scale 0.7.
			float percent = 1 - (switchTime - Time.time)/cycleTime;
			float newscale = (maxScale-minScale)*percent+minScale;
			SetScale(newscale);
		}

	}
	private void GoScaleDown()
	{
		if(Time.time >= switchTime)
		{
			SetScale( minScale );
			switchTime = Time.time + cycleTime;
			mode = Mode.ScaleUp;
		}
		else 
		{
			float percent = 1 - (switchTime - Time.time)/cycleTime;
			float newscale = (minScale-maxScale)*percent+maxScale;
			SetScale(newscale);
		}
	}

	private void SetScale(float s)
	{
		tran.localScale = new Vector3(s,s,1);
	}
}
