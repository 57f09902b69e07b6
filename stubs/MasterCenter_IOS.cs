// Plain stand-in for the ads, Game Center leaderboard and store-link service: each call only logs
// itself.
using UnityEngine;

public class MasterCenter_IOS
{
	public static MasterCenter_IOS Instance = new MasterCenter_IOS();

	public void HideBanner() => Debug.Log("HideBanner");
	public void ShowBanner() => Debug.Log("ShowBanner");
	public void ShowAdmobAds() => Debug.Log("ShowAdmobAds");
	public void ShowMoreGames() => Debug.Log("ShowMoreGames");
	public void RateApp() => Debug.Log("RateApp");
	public void Leaderboard_Publish(int score) => Debug.Log("Leaderboard_Publish " + score);
	public void Leaderboard_ShowLeaderboard() => Debug.Log("Leaderboard_ShowLeaderboard");
}
