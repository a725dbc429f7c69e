/*
 * Sets its UISprite to "boss_" plus the two-digit ID: 7 gives "boss_07".
 */
using UnityEngine;

public class SetBossPhoto : MonoBehaviour {
	public void SetBossID(int id) {
		GetComponent<UISprite>().spriteName = "boss_" + id.ToString("00");
	}
}
