// Stands in for NGUI (Tasharen's UI kit): widgets keep their state, nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public float alpha { get => color.a; set => color.a = value; }
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIButton : MonoBehaviour
{
	string sprite;
	public string normalSprite {
		get => sprite;
		set {
			sprite = value;
			var s = GetComponent<UISprite>();
			if (s != null) s.spriteName = value;
		}
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onClick;
	public static UIEventListener Get(GameObject go) => go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
	public static bool GetActive(GameObject go) => go != null && go.activeInHierarchy;
}

public static class NGUIDebug
{
	public static void Log(params object[] objs) => Debug.Log(string.Join(" ", objs));
}

public class TweenAlpha : MonoBehaviour
{
	public float from = 1, to = 1, duration = 1;
	float factor;

	float value {
		set {
			var w = GetComponent<UIWidget>();
			if (w != null) w.alpha = value;
		}
	}

	public void ResetToBeginning()
	{
		factor = 0;
		value = from;
	}

	public void PlayForward() => enabled = true;

	void Update()
	{
		factor = duration > 0 ? Mathf.Clamp01(factor + Time.deltaTime / duration) : 1;
		value = Mathf.Lerp(from, to, factor);
		if (factor >= 1) enabled = false;
	}
}
