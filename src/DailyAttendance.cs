using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class DailyAttendance
{
	private List<string[]> m_CSVDailyData;

	/// <summary>
	/// Day count
	/// </summary>
	private int m_DailyCount;
	public int DailyCount
	{
		get
		{
			return m_DailyCount;
		}
	}

	/// <summary>
	/// Reward Cycle Count
	/// </summary>
	private uint m_DailyCycleCount;

	public DailyAttendance()
	{
		m_DailyCycleCount = 0;
		m_CSVDailyData = CSVLoader.LoadCSVtoList(Resources.Load<TextAsset>("DailyDB").text);
		UserData.DataLoad(ref m_DailyCount, "DailyCount");
		UserData.DataLoad(ref m_DailyCycleCount, "DailyCycleCount");
	}

	public uint DailyReward()
	{
		// Whole days between the stored last-play time and the current time; both are kept
		// encrypted and must parse as dates.
		int DayDistance = (Convert.ToDateTime(Lock.Decrypt(UserData.currentTime)) - Convert.ToDateTime(Lock.Decrypt(UserData.time))).Days;//day's count between current time and last played time
		
		// A gap of 0 days or 2+ days both reset the streak, so only a login on the very next day
		// advances it.
		if (DayDistance != 1)//if it's not continuous, it's initialized
		{
			m_DailyCount = 0;
		}
		else //it's continuous, Daily plus
		{
			m_DailyCount++;
		}

		uint rewardCount = (uint)m_DailyCount;//if initialzed, it is 0

		// The row is the streak day and the column picks the first-cycle reward until one full
		// cycle is done, then the second column for every later cycle.
		string rewardStr = m_CSVDailyData[m_DailyCount][m_DailyCycleCount > 0 ? 1 : 0];// if we get reward second time, so we should read second cell, else read first cell
		DailyReward RewardSetup = new DailyReward(rewardStr);

		if (RewardSetup.RewardItemID.Equals("C"))
		{
			bool already = UserData.EnctoDecBool(UserData.charInfo[RewardSetup.Count].own);
			GachaControl.select = Lock.Encrypt(RewardSetup.Count.ToString());
			GachaControl.already = Lock.Encrypt(already.ToString());
			if (already)
			{
				// An already owned character is turned into experience instead of a duplicate.
				UserData.EncPlus(ref UserData.charInfo[RewardSetup.Count].exp, UserData.UserLevelExpDemandExp(RewardSetup.Count)[2]);
			}
			else
			{
				UserData.charInfo[RewardSetup.Count].own = Common.True;
			}
			Common.PopupCreate("Popup_SoloCharacter");
		}
		else if (RewardSetup.RewardItemID.Equals("G")) //Gold
		{
			UserData.UserGold += RewardSetup.Count;
			MainManager.Refresh();
		}
		Complete();
		return rewardCount;
	}

	public DailyReward[] GetDailyRewardInfo()
	{
		List<DailyReward> rewards = new List<DailyReward>();
		int cycle = (m_DailyCycleCount > 0 ? 1 : 0);
		int count, size;
		for (count = 0, size = m_CSVDailyData.Count; count < size; count++)
		{
			rewards.Add(new DailyReward(m_CSVDailyData[count][cycle]));// if we get reward second time, so we should read second cell, else read first cell
		}
		return rewards.ToArray();
	}

	public void Complete()
	{
		// After the seventh day (index 6) the count is set to -1 so the next continuous login
		// lands on row 0, and the cycle counter moves on.
		if (m_DailyCount == 6)
		{
			m_DailyCount = -1;
			m_DailyCycleCount++;
		}
		// Character data is saved here because a character reward may have changed ownership or
		// experience.
		UserData.ClassDataSave(UserData.charInfo, "charInfo");
		UserData.DataSave(m_DailyCount, "DailyCount");
		UserData.DataSave(m_DailyCycleCount, "DailyCycleCount");
	}

}
