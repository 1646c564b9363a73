/*
 * Shows one promotion tile. Setting its data starts an image download, which becomes the sprite.
 * The manager then resizes the promotions parent. Opening the description passes the stored name
 * and text to the manager.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PromotionsItem : MonoBehaviour
{
	[SerializeField] private Image _image;

	private PromotionsItemData _data;
	private bool _isImageLoaded;


	public void SetItemInfo ( PromotionsItemData data )
	{
		_data = data;
		StartCoroutine( _LoadImage() );
	}

	public void OpenDescription ()
	{
		PromotionsManager.Instance.OpenItemDescriptionPage( _data.Name , _data.Description );
	}

	IEnumerator _LoadImage ()
	{
		// The scale tween runs before the download, so the tile appears even if the image fails to
		// load.
		RecheckScale();

		
		WWW www = new WWW( _data.ImageURL );
		yield return www;
		
		if(www.error == null && www.isDone)
		{
			Texture2D texture = www.texture;
			_image.sprite = Sprite.Create( texture , new Rect( 0.0f , 0.0f , texture.width , texture.height ), new Vector2( 0.5f , 0.5f ) );
			_isImageLoaded = true;
			PromotionsManager.Instance.ResizePromotionsParent();
			RecheckScale();
		}	
	}

	private void RecheckScale ()
	{
		transform.DOScale( new Vector2( 1f , 1f ) , 0.25f );
	}
}
