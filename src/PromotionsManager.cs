/*
 * Opens the promotions page, fetches the list from _url and builds one PromotionsItem per entry.
 * Closing the page scales it and the description page to zero and destroys the built items.
 * IsPromotionsPageOpen follows these two calls. OpenItemDescriptionPage fills in and shows the
 * description page, and ResizePromotionsParent sets the list height from its child count.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UTNotifications;

public class PromotionsManager : MonoBehaviour {
    private static PromotionsManager _instance;

    [SerializeField] private string _url;
    [SerializeField] private Transform _promotionsPage;
    [SerializeField] private Transform _promotionsParent;
    [SerializeField] private GameObject _promotionsItemPrefab;
    [SerializeField] private float _itemHeight;
    [SerializeField] private Transform _itemDescriptionPage;
    [SerializeField] private Text _itemName;
    [SerializeField] private Text _itemDescription;

    public bool _shouldOpenAgain;
    private bool _isPromotionsPageOpen;

    public static PromotionsManager Instance {
        get { return _instance; }
    }

    public bool IsPromotionsPageOpen {
        get { return _isPromotionsPageOpen; }
    }

    void Awake() {
        if (_instance == null) {
            _instance = this;
        }
    }

    /// <summary>
    /// Earlier items are not removed here; HidePromotions removes them.
    /// </summary>
    public void DisplayPromotions() {
        _isPromotionsPageOpen = true;
        _promotionsPage.DOScale(1f, .25f);
        StartCoroutine(_GetPromotions());
    }

    public void HidePromotions() {
        _isPromotionsPageOpen = false;
        _promotionsPage.DOScale(0f, .25f);
        _itemDescriptionPage.DOScale(0f, .25f);
        // Destroy is deferred to the end of the frame, so childCount holds steady and every item
        // is removed.
        for (int i = 0; i < _promotionsParent.childCount; i++) {
            Destroy(_promotionsParent.GetChild(i).gameObject);
        }
    }

    IEnumerator _GetPromotions() {
        WWW www = new WWW(_url);
        yield return www;

        // On a network error no items are built, but the page stays open.
        if (www.error == null && www.isDone) {
            JSONNode promotions = JSON.Parse(www.text)["Promotions"];
            for (int i = 0; i < promotions.Count; i++) {
                PromotionsItemData data = new PromotionsItemData();
                data.Name = (string)promotions[i]["name"];
                data.Description = (string)promotions[i]["description"];
                data.ImageURL = (string)promotions[i]["image"];

                GameObject item = Instantiate(_promotionsItemPrefab);
                item.transform.SetParent(_promotionsParent);
                item.GetComponent<PromotionsItem>().SetItemInfo(data);
            }
        }
    }

    public void OpenItemDescriptionPage(string itemName, string description) {
        _itemName.text = itemName;
        _itemDescription.text = description;
        _itemDescriptionPage.DOScale(1f, .25f);
    }

    /// <summary>
    /// The height is the child count times _itemHeight: 3 items at 320 give 960. Items destroyed in
    /// the same frame are still counted.
    /// </summary>
    public void ResizePromotionsParent() {
        _promotionsParent.GetComponent<LayoutElement>().preferredHeight = _promotionsParent.childCount * _itemHeight;
    }
}
