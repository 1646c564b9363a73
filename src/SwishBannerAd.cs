/*
 * Shows a clickable image banner from a serialized record: SetInfo makes the button open the
 * destination link and starts a coroutine that downloads the image into the Image component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SwishBannerAdInfo
{
    public string destinationUrl;
    public string imageUrl;
}


public class SwishBannerAd : MonoBehaviour
{
    public void SetInfo( SwishBannerAdInfo info )
    {
        // Each call adds another listener and earlier ones stay attached.
        GetComponent<Button>().onClick.AddListener(delegate () { OnBannerPressed(info.destinationUrl); });
        StartCoroutine(GetImage(info.imageUrl));
    }

    IEnumerator GetImage(string url)
    {
        WWW www = new WWW(url);

        yield return www;

        // On a download error the current sprite is left as it is.
        if (string.IsNullOrEmpty(www.error) && www.isDone)
        {
            // The sprite covers the whole texture, with its pivot at the centre.
            Sprite s = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
            GetComponent<Image>().sprite = s;
        }
    }

    void OnBannerPressed(string url)
    {
        Application.OpenURL(url);
    }
}
