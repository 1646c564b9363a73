/*
 * Shows and hides a leaderboard panel by scaling it, and fills it from two HTTP requests.
 * DisplayLeaderboard starts two independent coroutines. One downloads the ranking JSON and adds
 * one row per "Leaderboard" entry. The other runs only when the login manager reports a login: it
 * requests the user's own rank with the stored token and writes a sentence to _userMessage.
 * HideLeaderboard stops both coroutines and destroys the rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UTNotifications;
using DG.Tweening;
using UnityEngine.UI;

public class LeaderboardManager : MonoBehaviour
{
#pragma warning disable 0414		
	[SerializeField] private string    _url;
	[SerializeField] private string 	_userRankUrl;
	[SerializeField] private Transform _leaderboardMainPage;
	[SerializeField] private Transform _leaderboardParent;
	[SerializeField] private GameObject _leaderboardPrefab;

	[SerializeField] private Text _userMessage;

#pragma warning restore 0414


	public void DisplayLeaderboard ()
	{
		_leaderboardMainPage.DOScale ( 1f , 0.25f );
		GetUsers ();
		GetLoggedInUserRank();
	}

	public void HideLeaderboard ()
	{
		_leaderboardMainPage.DOScale ( 0f , 0.25f );
		// Stopping coroutines first halts any row creation still in progress, so no rows appear
		// after the loop clears the parent.
		StopAllCoroutines ();
		for ( int i = 0; i < _leaderboardParent.childCount ; i++ )
		{
			// Destroy takes effect at frame end, so childCount doesn't shrink during the loop and
			// every index stays valid.
			Destroy (_leaderboardParent.GetChild (i).gameObject);
		}
	}

	private void GetLoggedInUserRank ()
	{
		if (LoginManager.Instance.IsLoggedIn) {
			StartCoroutine( _GetLoggedInUserRank () ); 

		}
		else {
			_userMessage.text = "Please log in to see your current ranking.";
		}
	}

	IEnumerator _GetLoggedInUserRank ()
	{
		// The token is appended as-is, so _userRankUrl must already end with a query separator
		// such as "?" or "&".
		string completeUrl = _userRankUrl + "token=" + Persistence.UserToken; 
		WWW www = new WWW( completeUrl );
		yield return www;

		if( www.error == null && www.isDone)
		{
			// A body containing "Invalid" is treated as a rejected token and forces a logout
			// instead of being parsed.
			if (!www.text.Contains ("Invalid"))
			{
				JSONNode response = JSONNode.Parse( www.text );

				if (response ["Leaderboard"].Count > 0) {
					// The first entry is taken as this user's row, and Replace strips the double
					// quotes from each serialized value.
					string rank = response ["Leaderboard"][0]["rank"].ToString().Replace("\"", string.Empty);
					string lastname = response ["Leaderboard"] [0] ["lastname"].ToString ().Replace("\"", string.Empty);
					string fullname =   response ["Leaderboard"] [0] ["firstname"].ToString ().Replace("\"", string.Empty) + (string.IsNullOrEmpty(lastname) ? string.Empty : " " + lastname[0] + ".");

					string totalScore = response ["Leaderboard"] [0] ["totalscore"].ToString ().Replace("\"", string.Empty);
					_userMessage.text = "Your current rank is " + rank + " and your score is " + totalScore + ".";
				
				}
				else {
					_userMessage.text = "You account is either not yet subscribed or doesn't have any score recorded yet.";
				}
			}
			else {
				HoopsGameManager.Instance.ForceLogout ();
			}

		
		}
	}

	private void GetUsers ()
	{
		StartCoroutine (_GetUsers ());
	}

	IEnumerator _GetUsers ()
	{
		WWW www = new WWW(_url);
		yield return www;

		if(www.error == null && www.isDone)
		{
			JSONNode jsonResponse = JSONNode.Parse(www.text);
			if(jsonResponse["Leaderboard"].Count > 0)
			{
				for(int i = 0; i < jsonResponse["Leaderboard"].Count ; i++)
				{
					// Rows appear one by one, 0.15 seconds apart, so 10 entries take 1.5 seconds
					// to fill in.
					yield return new WaitForSeconds(0.15f);
					string lastname = jsonResponse["Leaderboard"][i]["lastname"].ToString().Replace("\"", string.Empty);
					// A first name plus the last-name initial, e.g. "Ann" and "Lee" give "Ann L.",
					// while an empty last name gives just "Ann".
					string fullname =   jsonResponse["Leaderboard"][i]["firstname"].ToString().Replace("\"", string.Empty) + (string.IsNullOrEmpty(lastname) ? string.Empty : " " + lastname[0] + ".");
					
					string totalScore = jsonResponse["Leaderboard"][i]["totalscore"].ToString().Replace("\"", string.Empty);
					string prize = jsonResponse["Leaderboard"][i]["prize"].ToString().Replace("\"", string.Empty);

					if(string.IsNullOrEmpty(prize))
					{
						prize = "TBA";
					}

					LeaderboardItemData leaderboardData = new LeaderboardItemData();
					leaderboardData.FullName = fullname;
					leaderboardData.TotalScore = totalScore;
					leaderboardData.Prize = prize;

					GameObject leaderboardItemObj = Instantiate(_leaderboardPrefab);
					leaderboardItemObj.SetActive(true);
					leaderboardItemObj.transform.SetParent(_leaderboardParent);
					LeaderboardItem leaderboardItem = leaderboardItemObj.GetComponent<LeaderboardItem>();
					// The displayed rank is list position plus one, so the server's order sets the
					// ranking.
					leaderboardItem.SetInfo(i + 1, leaderboardData);

					LayoutElement lElement = leaderboardItemObj.GetComponent<LayoutElement>();
					// Integer division of the screen height, e.g. 1080 gives 90.
					lElement.preferredHeight = Screen.height / 12;

				}
			}
		}
	}

	IEnumerator LoadImage ( Image image , string url )
	{
		WWW www = new WWW( url );
		yield return www;
		
		if( www.error == null && www.isDone)
		{
			// A white colour shows the downloaded sprite untinted.
			image.color = Color.white;
			image.sprite = Sprite.Create( www.texture , new Rect( 0.0f , 0.0f , www.texture.width , www.texture.height ), new Vector2( 0.5f , 0.5f ) );
		}
	}
}
