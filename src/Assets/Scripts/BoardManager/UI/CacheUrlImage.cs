/*
 * Keeps downloaded textures in a static map keyed by URL; LoadUrls fetches each nonempty, uncached
 * URL one after another, stores only error-free results, then calls done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class CacheUrlImage {
	static Dictionary<string, Texture> images = new Dictionary<string, Texture>();

	public static Texture GetImage(string url) {
		Texture image = null;
		// A null URL gives null without reaching TryGetValue.
		if (url != null) images.TryGetValue(url, out image);
		return image;
	}

	public static void SetImage(string url, Texture image) {
		images[url] = image;
	}

	public static IEnumerator LoadUrls(string[] urls, System.Action done) {
		foreach (string url in urls) {
			if (string.IsNullOrEmpty(url) || GetImage(url) != null) continue;
			WWW www = new WWW(url);
			yield return www;
			if (string.IsNullOrEmpty(www.error)) SetImage(url, www.texture);
		}
		done();
	}
}
