/*
 * Parses a reward string like "a/3" into item ID and count.
 */
using UnityEngine;

public struct DailyReward
{
	public string RewardItemID;
	public int Count;

	public DailyReward(string data)
	{
		string[] split = data.Split('/');

		RewardItemID = split[0];

		Count = int.Parse(split[1]);
	}
}
