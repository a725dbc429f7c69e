/*
 * Scrolls a label leftward, showing queued texts in turn and forever: each text goes back to the
 * queue's tail as it starts, and AddString never queues a duplicate.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoveMarquee : MonoBehaviour {
	public float speed = 120;	// px per second
	public float width = 800;	// the marquee's window
	public float charWidth = 30;

	UILabel label;
	Queue<string> texts = new Queue<string>();
	string current;
	float startX;
	float moved;

	void Awake() {
		label = GetComponent<UILabel>();
		startX = transform.localPosition.x;
	}

	void Update() {
		if (current == null) {
			if (texts.Count == 0) return;
			current = texts.Dequeue();
			texts.Enqueue(current);
			label.text = current;
			moved = 0;
		}
		moved += speed * Time.deltaTime;
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(startX - moved, pos.y, pos.z);
		// With the defaults, a 10-character text runs 800 + 10 * 30 = 1100 px, about 9.2 s at 120
		// px/s, before the next one starts back at startX.
		if (moved > width + current.Length * charWidth) current = null;
	}

	public void AddString(string text) {
		if (!texts.Contains(text)) texts.Enqueue(text);
	}
}
