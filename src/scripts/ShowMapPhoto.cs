/*
 * Fetches the image at a URL and, if one comes back, puts it on the renderer's material.
 */
using UnityEngine;

public class ShowMapPhoto : MonoBehaviour
{
	public void Show(string url)
	{
		StartCoroutine(CacheUrlImage.LoadUrls(new string[] { url }, delegate()
		{
			Texture image = CacheUrlImage.GetImage(url);
			if (image != null)
				GetComponent<Renderer>().material.mainTexture = image;
		}));
	}
}
