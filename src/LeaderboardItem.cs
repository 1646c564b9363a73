/*
 * Fills one leaderboard row's four Unity UI Text fields from a rank and a data record.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LeaderboardItem : MonoBehaviour
{
	[SerializeField] private Text _fullname;
	[SerializeField] private Text _score;
	[SerializeField] private Text _rankNumber;
	[SerializeField] private Text _prize;

	/// <summary>
	/// The rank is printed as passed, so callers decide whether counting starts at 0 or 1.
	/// </summary>
	public void SetInfo ( int rankNumber , LeaderboardItemData data )
	{
		_rankNumber.text = rankNumber.ToString ();
		_fullname.text   = data.FullName; 
		_score.text      = data.TotalScore;
		_prize.text 	 = data.Prize;
	}

	IEnumerator _LoadImage ( string url )
	{
		WWW www = new WWW( url );
		yield return www;

		if( www.error == null && www.isDone)
		{
		}	
	}

}
