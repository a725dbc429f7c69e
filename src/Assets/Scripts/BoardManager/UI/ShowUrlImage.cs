/*
 * Shows an image from a URL on the attached UITexture. A texture already stored in CacheUrlImage
 * for that URL is used at once; otherwise a coroutine downloads the image, stores it in the cache
 * and fades it in. Show depends on Awake having fetched the UITexture first.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 将指定网路图片显示在UITexture上的脚本
/// </summary>
public class ShowUrlImage : MonoBehaviour {

    private UITexture mUITexture;

    private void Awake() {
        mUITexture = GetComponent<UITexture>();
	}

    /// <summary>
    /// 指定图片地址
    /// </summary>
    public void Show(string url) {
        if (url == string.Empty || mUITexture == null) {
            return;
        }

        Texture cacheTexture = CacheUrlImage.GetImage(url);
        if (cacheTexture != null) {
            mUITexture.mainTexture = cacheTexture;
        } else {
            StartCoroutine(ShowPhoto(url));
        }
    }

    private IEnumerator ShowPhoto(string url) {
        WWW www = new WWW(url);
        yield return www;
        // On a download error the texture stays unchanged and nothing is cached.
        if (!string.IsNullOrEmpty(www.error)) yield break;
        mUITexture.mainTexture = www.texture;

        CacheUrlImage.SetImage(url, www.texture);

        StartCoroutine(PlayTweenAlpha());   //播放隐现动画
    }

    /// <summary>
    /// 固定规则的简易隐现动画
    /// </summary>
    private IEnumerator PlayTweenAlpha() {
        mUITexture.alpha = 0f;

        const float totalTime = 1f;                     //动画总时长
        const float perTime = 0.02f;                    //每帧
        int total = Mathf.FloorToInt(totalTime / perTime);  //总次数

        for (int i = 0; i < total; i++) {
            yield return new WaitForSeconds(perTime);
            // Alpha climbs from 0 to (total-1)/total, so the loop never reaches full opacity
            // itself.
            mUITexture.alpha = i / (float)total;
        }

        // This sets full opacity after the last step.
        mUITexture.alpha = 1;
    }
}
