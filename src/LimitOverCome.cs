/*
 * Tracks five encrypted upgrade counters for one character and turns them into stat bonuses.
 * OverCome raises one counter picked at random and saves the character list. Price grows with the
 * combined count, and each bonus method turns a count into a flat amount.
 */
using UnityEngine;
using System;

[Serializable]
public class LimitOverCome {

	public string atk;
	public string hp;
	public string cri;
	public string cp;
	public string evs;

	public LimitOverCome()
	{
		atk = Lock.Encrypt("0");
		hp = Lock.Encrypt("0");
		cri = Lock.Encrypt("0");
		cp = Lock.Encrypt("0");
		evs = Lock.Encrypt("0");
	}

	public string OverCome()
	{
		// Range(0, 100) yields 0 to 99, so the cut points give attack 30%, health 30%, critical
		// 10%, cp 20% and evasion 10%.
		int rand = UnityEngine.Random.Range(0, 100);
		string kind = "";
		if (rand < 30)
		{
			UserData.EncPlus(ref atk, 1);
			kind = "SP_Dmg";
		}
		else if (rand < 60)
		{
			UserData.EncPlus(ref hp, 1);
			kind = "SP_Hp";
		}
		else if (rand < 70)
		{
			UserData.EncPlus(ref cri, 1);
			kind = "SP_Cri";
		}
		else if (rand < 90)
		{
			UserData.EncPlus(ref cp, 1);
			kind = "SP_Cp";
		}
		else
		{
			UserData.EncPlus(ref evs, 1);
			kind = "SP_Evs";
		}
		UserData.ClassDataSave(UserData.charInfo, "charInfo");
		return kind;
	}

	public int Price()
	{
		// Each upgrade already taken adds 50, so with 3 taken the price is 250.
		return 100 + (TotalOverComeCount() * 50);
	}

	public int Atk(int count = 0)
	{
		int atkoc = UserData.EncToDecInt(atk);
		// A nonzero count replaces the stored value, so a caller can preview a bonus for any
		// count; zero means use the stored count.
		if(count != 0)
			atkoc = count;
		int result = 0;
		for (int i = 1; i <= atkoc; i++)
		{
			// Step i adds 5 + 5i, so three upgrades give 10 + 15 + 20 = 45; Hp uses steps of 50
			// the same way, so three give 100 + 150 + 200 = 450.
			result += 5 + (i * 5);
		}
		return result;
	}

	public int Hp(int count = 0)
	{
		int hpoc = UserData.EncToDecInt(hp);
		if (count != 0)
			hpoc = count;
		int result = 0;
		for (int i = 1; i <= hpoc; i++)
		{
			result += 50 + (i * 50);
		}
		return result;
	}

	public int Cri(int count = 0)
	{
		int cricoc = UserData.EncToDecInt(cri);
		if (count != 0)
			cricoc = count;
		int result = 0;
		for (int i = 1; i <= cricoc; i++)
		{
			result += 2;
		}
		return result;
	}

	public int Cp(int count = 0)
	{
		int cpoc = UserData.EncToDecInt(cp);
		if (count != 0)
			cpoc = count;
		int result = 0;
		for (int i = 1; i <= cpoc; i++)
		{
			result += 5;
		}
		return result;
	}

	public int Evs(int count = 0)
	{
		int evsoc = UserData.EncToDecInt(evs);
		if (count != 0)
			evsoc = count;
		int result = 0;
		for (int i = 1; i <= evsoc; i++)
		{
			result += 1;
		}
		return result;
	}

	public int TotalOverComeCount()
	{
		return UserData.EncToDecInt(atk) + UserData.EncToDecInt(hp) + UserData.EncToDecInt(cri) + UserData.EncToDecInt(cp) + UserData.EncToDecInt(evs);
	}

}
