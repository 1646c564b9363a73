/*
 * Downloads a JSON list of banner ads from the configured URL, creates one banner prefab per entry
 * under a parent, and, when there is more than one, rotates them by scaling the shown banner's Y
 * axis to 0 and the next one's to 1. _GetBanners runs once from Start, reads the rotation period
 * from the response's "timeout" field, and sets shouldStartAnimation only after every banner is
 * built and a further delay has passed. Update counts _timer down while that flag is set and
 * starts Animate each time it reaches zero, unless a transition is still running. Animate finds
 * banners by child index, so child i of _bannerParent is expected to be the banner built from
 * entry i.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using UTNotifications;

public class BannerAdManager : MonoBehaviour
{
    [SerializeField]
    private string url;

    [SerializeField]
    private float _transitionSpeed;

    [SerializeField]
    private GameObject _bannerPrefab;

    [SerializeField]
    private Transform _bannerParent;

    /// <summary>
    /// Number of entries under "Swish Ads"; it is the upper bound for _currentBanner in Animate.
    /// </summary>
    private int _bannerCount;
    private int _currentBanner;


    private bool shouldStartAnimation = false;

    private float _startTimer;
    /// <summary>
    /// Seconds left until the next transition; the initial 10 is replaced by the response's timeout
    /// before rotation can start.
    /// </summary>
    private float _timer = 10f;

    
    IEnumerator Start()
    {
        yield return StartCoroutine( _GetBanners() );
    }

    IEnumerator _GetBanners()
    {
        WWW www = new WWW(url);
        yield return www;

        // Only a successful response is parsed; on error no banner is created and rotation never
        // starts.
        if (string.IsNullOrEmpty(www.error) && www.isDone)
        {
            JSONNode jsonResponse = JSON.Parse(www.text);

            _bannerCount = jsonResponse["Swish Ads"].Count;
            _startTimer = jsonResponse["timeout"].AsFloat;
            _timer = _startTimer;

            // A single banner is scaled up at once, and shouldStartAnimation stays false, so it
            // never rotates.
            if (_bannerCount == 1)
            {
                SwishBannerAdInfo info = new SwishBannerAdInfo();
                info.destinationUrl = jsonResponse["Swish Ads"][0]["url"].ToString().Replace("\"", string.Empty);
                info.imageUrl = jsonResponse["Swish Ads"][0]["image"].ToString().Replace("\"", string.Empty);

                GameObject gObject = Instantiate(_bannerPrefab, _bannerPrefab.transform.position, _bannerPrefab.transform.rotation);
                gObject.transform.SetParent(_bannerParent);
                gObject.GetComponent<SwishBannerAd>().SetInfo(info);
                // Zeroing both offsets makes the banner's rect match its anchors inside the
                // parent.
                gObject.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                gObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
                gObject.transform.DOScaleY(1, 0.25f);
            }

            if (_bannerCount > 1)
            {
                for (int i = 0; i < jsonResponse["Swish Ads"].Count; i++)
                {
                    SwishBannerAdInfo info = new SwishBannerAdInfo();
                    info.destinationUrl = jsonResponse["Swish Ads"][i]["url"].ToString().Replace("\"", string.Empty);
                    info.imageUrl = jsonResponse["Swish Ads"][i]["image"].ToString().Replace("\"", string.Empty);

                    GameObject gObject = Instantiate(_bannerPrefab, _bannerPrefab.transform.position, _bannerPrefab.transform.rotation);
                    gObject.transform.SetParent(_bannerParent);
                    gObject.GetComponent<SwishBannerAd>().SetInfo(info);
                    gObject.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                    gObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);

                    // Only the first banner is scaled up here; the others keep the prefab's Y
                    // scale until Animate grows them.
                    if (i == 0)
                    {
                        gObject.transform.DOScaleY(1, 0.25f);
                    }

                    yield return new WaitForSeconds(0.25f);
                }

                // With 3 banners the loop has already waited 0.75 s, and this waits another 0.75 s
                // before rotation is allowed.
                yield return new WaitForSeconds(0.25f * _bannerCount);

                shouldStartAnimation = true;
            }
        }
    }

    bool isAnimating = false;

    void Update()
    {
        if (shouldStartAnimation == false)
            return;




        _timer -= Time.deltaTime;

        if (_timer <= 0)
        {
            if (isAnimating == false)
            {
                StartCoroutine( Animate() );
            }

            // The timer restarts even when Animate was skipped, so a skipped tick waits one full
            // period.
            _timer = _startTimer;
        }
    }

    IEnumerator Animate()
    {
        isAnimating = true;

        // With 3 banners and _currentBanner at 2, banner 2 shrinks, the index wraps to 0 and
        // banner 0 grows.
        if (_currentBanner < _bannerCount)
        {
            _bannerParent.GetChild(_currentBanner).DOScaleY(0, _transitionSpeed);
            _currentBanner++;
            if (_currentBanner >= _bannerCount)
                _currentBanner = 0;
            _bannerParent.GetChild(_currentBanner).DOScaleY(1, _transitionSpeed);
        }

        // isAnimating stays true for as long as the tweens run, which blocks overlapping
        // transitions.
        yield return new WaitForSeconds(_transitionSpeed);

        isAnimating = false;

    }
}
