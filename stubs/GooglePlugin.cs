// Stand-in for GooglePlugin, the leaderboard and achievements service: nothing is sent anywhere; it keeps the best
// score submitted and the achievements unlocked.
using System.Collections.Generic;
using UnityEngine;

public class GooglePlugin : MonoBehaviour
{
	public int bestScore;
	public SortedSet<int> achievements = new SortedSet<int>();

	public void SubmitScore(int score)
	{
		if (score > bestScore)
			bestScore = score;
	}

	public void unlockAchievement1() => achievements.Add(1);
	public void unlockAchievement2() => achievements.Add(2);
	public void unlockAchievement3() => achievements.Add(3);
	public void unlockAchievement4() => achievements.Add(4);
	public void unlockAchievement5() => achievements.Add(5);
}
