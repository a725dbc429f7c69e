/*
 * Wraps Unity's legacy Input calls into menu-style queries: a direction with key-repeat, an
 * edge-triggered direction name, confirm, back and menu presses, and press or release from the
 * mouse or the first touch. The two direction readers keep their previous result in static fields,
 * so they only behave as described when polled repeatedly, and repeat timing is measured against
 * Time.time.
 */
using UnityEngine;

public class MyInput
{
	static private float nextKeyTime = 0.0f;
	static private float keyTimeRate = 0.5f; // 按下半秒後觸發
	static private float keyTimeContinue = 0.05f; // 開始連續觸發的間隔
	static string preKeyName = string.Empty;
	static private Vector2 preKeyVector = new Vector2(0,0);

	/// <summary>
	/// Returns the snapped direction when it should fire and (0,0) otherwise: a changed direction
	/// fires at once and arms a 0.5 s delay, then holding fires every 0.05 s. Holding right from
	/// t=1.0 fires at 1.0, is silent until 1.5, then fires at 1.5, 1.55 and so on.
	/// </summary>
	static public Vector2 GetDelayArrowKeyName()
	{
		var hor = Input.GetAxisRaw("Horizontal");
		var ver = Input.GetAxisRaw("Vertical");

		// Snaps each axis to -1, 0 or 1 with a 0.4 dead zone, so 0.3 becomes 0 and -0.7 becomes
		// -1.
		ver = ver > 0.4f ? 1 : ver < -0.4f ? -1 : 0;
		hor = hor > 0.4f ? 1 : hor < -0.4f ? -1 : 0;

		var newKeyVector = new Vector2(hor,ver);

		if(hor != 0 || ver != 0)
		{
			if(newKeyVector != preKeyVector || nextKeyTime == 0.0f || Time.time >= nextKeyTime )
			{
				if(newKeyVector != preKeyVector || nextKeyTime == 0.0f)
				{
					nextKeyTime = Time.time + keyTimeRate;
				}
				else
				{
					nextKeyTime = Time.time + keyTimeContinue;
				}
				
				preKeyVector = newKeyVector;
				return preKeyVector;
			}
		}
		else
		{
			// Releasing clears the timer but keeps preKeyVector, so pressing the same direction
			// again still fires at once through the nextKeyTime == 0 test.
			nextKeyTime = 0.0f;
		}
		return new Vector2(0,0);
	}

	static public string GetArrowKeyName()
	{
		var hor = Input.GetAxisRaw("Horizontal");
		var ver = Input.GetAxisRaw("Vertical");
		if(hor != 0 || ver != 0)
		{
			// Later tests overwrite earlier ones, so on a diagonal left or right wins, e.g.
			// up-right gives "right".
			string key = string.Empty;
			if(ver > 0)
			{
				key = "up";
			}
			if(ver < 0)
			{
				key = "down";
			}
			if(hor > 0)
			{
				key = "right";
			}
			if(hor < 0)
			{
				key = "left";
			}

			// A held direction is reported once, then empty until it changes or the axes return to
			// zero.
			if(key != preKeyName)
			{
				preKeyName = key;
				return key;
			}
			else
			{
				preKeyName = key;
				return string.Empty;
			}
		}
		else
		{
			preKeyName = string.Empty;
			return string.Empty;
		}
	}

	static public bool GetAnyKey()
	{
		var hor = Input.GetAxisRaw("Horizontal");
		var ver = Input.GetAxisRaw("Vertical");
		if(hor != 0 || ver != 0) return true;
		if (Input.GetMouseButtonDown(0) || Input.touchCount > 0 && Input.GetTouch(0).phase.Equals(TouchPhase.Began))
		{ return true; }
		return Input.anyKeyDown;
	}

	static public bool GetOK()
	{
		if(GetOkByKey() || Input.GetMouseButtonDown(0) || Input.touchCount > 0 && Input.GetTouch(0).phase.Equals(TouchPhase.Began))
		{
			return true;
		}
		return false;
	}

	static public bool GetOkByKey()
	{
		if(Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown((KeyCode)10) || Input.GetKeyDown(KeyCode.Space))
		{
			return true;
		}
		return false;
	}

	static public bool GetBackByKey()
	{
		if(Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1))
		{
			return true;
		}
		return false;
	}

	static public bool GetMenuByKey()
	{
		if(Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(KeyCode.M))
		{
			return true;
		}
		return false;
	}

	static public bool IsBtnUp()
	{
		return (Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended));
	}

	static public Vector2 GetAxis()
	{
		var hor = Input.GetAxisRaw("Horizontal");
		var ver = Input.GetAxisRaw("Vertical");
		return new Vector2(hor,ver);
	}
}
