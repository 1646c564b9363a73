/// <summary>
/// Plain holder for one leaderboard row's name, score and prize text.
/// </summary>
public class LeaderboardItemData
{
	public string FullName;
	public string TotalScore;
	public string Prize;
}
