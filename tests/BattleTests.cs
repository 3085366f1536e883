/*
 * xUnit tests that drive the battle scene through the stub engine and check damage, healing,
 * shields, keys and the game-over flow. Play reaches a battle the way a player does, through Main,
 * mode select and the map, while Game loads the Game scene directly with fixed settings and random
 * seed 5. Key spawns a keyboard key prefab beside the bar, and Combo and Hp decode the state that
 * the asserts read. The settings are static fields of UserData and GameManager, so each test sets
 * them before the scene runs and reads GameManager.instance only after the engine has stepped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BattleTests
{
	// The player's way in: Main, mode select, map, chapter button.
	public static GameManager Play(int chapter)
	{
		Harness.StartMain();
		// Chapter 1 leaves TutoClear false, which the tutorial test relies on when it expects
		// TutoControl.tuto to be set.
		UserData.TutoClear = chapter > 1;
		UserData.UserChapter = chapter;
		Harness.Find<MainManager>().OnPlay();
		Engine.Step();
		Harness.Find<ModeSelectPopup>().OnScenario();
		Engine.Step();
		// The button is found by name, so chapter 2 looks for "BT_Chapter_2". The short run
		// afterwards lets the Game scene load and start before GameManager.instance is read.
		Harness.Find<MapControl>().OnChapter(GameObject.Find("BT_Chapter_" + chapter));
		Engine.Run(0.1f);
		return GameManager.instance;
	}

	// A key of the keyboard at x (default: under the bar).
	public static KeyBoardControl Key(KeyBoardManager.Type type, float? x = null, bool onBoard = true)
	{
		GameManager gm = GameManager.instance;
		// The prefab path is built from the enum name: Type.Normal loads "KeyBoard/Normal". type
		// is also set on the clone itself, so the component never depends on the value stored in
		// the prefab.
		KeyBoardControl key = Object.Instantiate(Resources.Load<GameObject>("KeyBoard/" + type)).GetComponent<KeyBoardControl>();
		key.type = type;
		// Keys placed with onBoard false stay at the root, outside gm.keyBoards. The tests pass
		// false for keys at KeyBoardManager.leftPos and for the range test.
		if (onBoard)
		{
			key.transform.parent = gm.keyBoards.transform;
		}
		// y always comes from the bar, and x comes from the bar too unless one is given, so by
		// default the key sits right under it.
		key.transform.position = new Vector3(x ?? gm.bar.transform.position.x, gm.bar.transform.position.y, 0);
		return key;
	}

	static int Combo()
	{
		// The combo is kept encrypted and is decoded only here for the asserts.
		return UserData.EncToDecInt(GameManager.combo);
	}

	static int Hp(string label)
	{
		// The label reads like "103 / 200", so the first token, 103, is the current HP.
		return int.Parse(Harness.Text(label).Split(' ')[0]);
	}

	[Fact]
	public void ATapOnAKeyHitsATapOnNothingMissesAndAutoPlayTapsItself()
	{
		GameManager gm = Play(2);
		// The damage roll depends on this seed, but the test reads the number shown by the single
		// HUD label rather than predicting it.
		Engine.Seed(1);
		KeyBoardControl key = Key(KeyBoardManager.Type.Normal);
		Engine.Step();
		gm.OnAttack();
		Assert.Equal(1, Combo());
		// Single throws unless exactly one HUD number exists, which proves the tap produced one
		// hit.
		int shown = int.Parse(Object.FindObjectsOfType<HudTextControl>().Single().GetComponent<UILabel>().text);
		Engine.Run(0.5f);
		Assert.False(key);
		// 349 is the monster's starting HP in chapter 2; the formula tests further down use the
		// same value.
		Assert.Equal(349 - shown, Hp("T_MonsterHp"));

		KeyBoardControl bad = Key(KeyBoardManager.Type.NagativeBad, 0.5f);
		gm.OnSkill();
		Assert.False(gm.keyBoards.enabled);
		// The loop is capped at 100 steps. While the keyboard is disabled the bad key must not
		// move from 0.5, and once it is enabled again the key has to end up between 0.6 and 0.7.
		for (int i = 0; i < 100 && !gm.keyBoards.enabled; i++)
		{
			Assert.Equal(0.5f, bad.transform.position.x);
			Engine.Step();
		}
		Assert.InRange(bad.transform.position.x, 0.6f, 0.7f);
		bad.Disappear();
		Engine.Run(1f);
		Assert.Equal(349 - shown - CharacterControl.damage, Hp("T_MonsterHp"));
		Assert.True(gm.keyBoards.enabled && GameManager.touchEnable);

		Key(KeyBoardManager.Type.Normal);
		Engine.Step();
		gm.OnAttack();
		// With only one key on the bar the second tap hits nothing, and the combo falls back to 0.
		gm.OnAttack();
		Assert.Equal(0, Combo());
		Engine.Step();

		UserData.Auto = true;
		key = Key(KeyBoardManager.Type.Normal);
		Engine.Step();
		// With Auto on, the key is gone after a single step without any tap, and the combo counts
		// it as 1.
		Assert.False(key);
		Assert.Equal(1, Combo());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void NegativeKeysMakeTheMonsterHitAndDeathEndsInGameOverThenMain()
	{
		GameManager gm = Play(2);
		Key(KeyBoardManager.Type.NagativeBad);
		Engine.Step();
		gm.OnAttack();
		int hp = Hp("T_UserHp");
		// The user starts at 200 HP, and one bad key costs between 52 and 84 of it, so hp lies
		// between 116 and 148.
		Assert.InRange(hp, 200 - 84, 200 - 52);

		Key(KeyBoardManager.Type.NagativeBad, KeyBoardManager.leftPos.x, false);
		Engine.Step();
		Assert.InRange(Hp("T_UserHp"), hp - 84, hp - 52);

		UserData.InAppList bought = UserData.inapplist;
		bought.ContinueBonus = bought.ExpBonus = bought.EquipBonus = bought.BloodStealBonus = true;
		// Characters 1 to 13 are marked as owned and every bonus as bought, so the only offer the
		// game-over popup still has left is character 14.
		for (int i = 1; i < 14; i++)
		{
			UserData.charInfo[i].own = Common.True;
		}
		// Setting the HP to 1 makes the next monster hit fatal, which opens the game-over popup
		// within the 3 seconds run below.
		gm.character.currentHp = Lock.Encrypt("1");
		Key(KeyBoardManager.Type.NagativeBad, KeyBoardManager.leftPos.x, false);
		Engine.Run(3f);
		GameOverPopup over = Harness.Find<GameOverPopup>();
		GameObject[] offers = { over.inappAD, over.inappEXP, over.inappEquip, over.inappBlood, over.inappcharacter, over.result };
		Assert.Equal(new[] { over.inappcharacter }, offers.Where(o => o.activeSelf));
		over.OnBuy();
		Engine.Run(1f);
		Assert.Equal("Purchase: " + ShopManager.Instance.InAppList["Character14"], Engine.Records.Last(r => r.StartsWith("Purchase")));
		// The purchase is recorded but does not own character 14 by itself, so the test sets the
		// ownership by hand; after that the re-roll has nothing to offer and only the result
		// shows.
		Assert.False(UserData.EnctoDecBool(UserData.charInfo[14].own));
		UserData.charInfo[14].own = Common.True;
		over.InAppProductRandomShow();
		Assert.Equal(new[] { over.result }, offers.Where(o => o.activeSelf));
		over.OnOk();
		Engine.Step();
		Assert.Equal("Main", Application.loadedLevelName);
		Assert.Equal(HelpPopup.Situation.Lose, MainManager.situ);
		Assert.Empty(Engine.Errors);
	}

	public static GameManager Game(int chapter = 2, int artifacts = 0, int character = 0)
	{
		Harness.Start("Game");
		UserData.SelectCharacter = character;
		UserData.TutoClear = chapter > 1;
		UserData.ArtifactCount = artifacts;
		GameManager.SelectChapter = chapter;
		Engine.Seed(5);
		Engine.Run(0.1f);
		return GameManager.instance;
	}

	static void Charge(int minPoints)
	{
		// minAtk holds the points of the selected character. The InlineData below picks them so
		// that min equals max, which makes every damage roll exact.
		UserData.charInfo[UserData.SelectCharacter].minAtk = Lock.Encrypt(minPoints + "");
	}

	// Points that make min = max attack, so every roll is that value.
	[Theory]
	[InlineData(0, 5, KeyBoardManager.AttackType.Normal, 0, 15, 0)]
	[InlineData(0, 5, KeyBoardManager.AttackType.Critical, 0, 22, 0)]
	[InlineData(0, 5, KeyBoardManager.AttackType.Skill, 10, 39, 0)]
	[InlineData(1, 6, KeyBoardManager.AttackType.Skill, 10, 0, 47)]
	[InlineData(4, 9, KeyBoardManager.AttackType.Skill, 0, 10, 7)]
	public void DamageCriticalAndSkillFormulas(int character, int points, KeyBoardManager.AttackType type, int combo, int damage, int heal)
	{
		// Case by case, with 5 points character 0 deals 15 with a normal hit, 22 with a critical
		// hit and 39 with a skill at combo 10. The monster's HP must fall by exactly that much
		// from 349.
		GameManager gm = Game(2, 0, character);
		Charge(points);
		GameManager.combo = Lock.Encrypt(combo + "");
		gm.character.attackType = type;
		gm.character.Damage();
		Assert.Equal(damage, CharacterControl.damage);
		Assert.Equal(heal, CharacterControl.heal);
		Assert.Equal(349 - damage, gm.monster.currentHp.EncToDecInt());
	}

	[Fact]
	public void TutorialHitsDealTwoAndBloodStealHealsAQuarter()
	{
		GameManager gm = Game(1);
		Assert.True(TutoControl.tuto);
		gm.character.Damage();
		Assert.Equal(2, CharacterControl.damage);

		gm = Game();
		Charge(5);
		UserData.inapplist.BloodStealBonus = true;
		gm.character.currentHp = Lock.Encrypt("100");
		gm.character.Damage();
		// Blood steal heals a quarter of the damage: a hit of 15 heals 3 (rounded down), so 100
		// becomes 103.
		Assert.Equal("103 / 200", Harness.Text("T_UserHp"));
	}

	[Theory]
	[InlineData(200, 40, 200, 20)]
	[InlineData(150, 40, 190, 0)]
	[InlineData(190, 40, 200, 0)]
	public void HealBecomesAShieldOfHalfAtFullHp(int hp, int heal, int after, int shield)
	{
		GameManager gm = Game();
		gm.character.currentHp = Lock.Encrypt(hp + "");
		// At full HP, a heal of 40 becomes a shield of 20. From 150 it heals up to 190, and from
		// 190 it is capped at 200 with no shield. After 5.1 seconds any shield is gone.
		gm.character.Heal(heal);
		Assert.Equal(after, gm.character.currentHp.EncToDecInt());
		Assert.Equal(shield, gm.character.protective.EncToDecInt());
		Engine.Run(5.1f);
		Assert.Equal(0, gm.character.protective.EncToDecInt());
	}

	[Theory]
	[InlineData(30, 20, "0", 200, 10, 0)]
	[InlineData(10, 40, "0", 170, 0, 0)]
	[InlineData(0, 40, "0.25", 160, 0, 10)]
	public void ShieldAbsorbsFirstAndLifeStealHealsTheMonster(int shield, int hit, string steal, int hp, int left, int monsterHeal)
	{
		GameManager gm = Game();
		gm.character.protective = Lock.Encrypt(shield + "");
		gm.monster.bloodSteal = Lock.Encrypt(steal);
		MonsterData.minAtk = MonsterData.maxAtk = Lock.Encrypt(hit + "");
		gm.monster.currentHp = Lock.Encrypt("300");
		// A 30 shield takes the whole 20 hit and keeps 10. A 10 shield lets 30 of a 40 hit
		// through, leaving 170. A steal of 0.25 on a 40 hit gives the monster 10.
		gm.monster.Attack();
		Assert.Equal(hp, gm.character.currentHp.EncToDecInt());
		Assert.Equal(left, gm.character.protective.EncToDecInt());
		Assert.Equal(300 + monsterHeal, gm.monster.currentHp.EncToDecInt());
	}

	[Fact]
	public void ImmortalKeepsOneHpOnceAndAHoleKeyBringsTheBlackHole()
	{
		// Four artifacts give the 1200 max HP seen in the label, and the hit at 1 HP leaves the
		// character at 1 with touch still enabled.
		GameManager gm = Game(2, 4);
		gm.character.currentHp = Lock.Encrypt("1");
		gm.monster.Attack();
		Assert.Equal("1 / 1200", Harness.Text("T_UserHp"));
		Assert.True(GameManager.touchEnable);

		Key(KeyBoardManager.Type.NagativeHole, KeyBoardManager.leftPos.x, false);
		Engine.Run(2f);
		Assert.False(GameManager.touchEnable);
		Assert.Equal("Game", Application.loadedLevelName);
		Engine.Run(1f);
		Assert.Equal("Main", Application.loadedLevelName);
		Assert.Equal(HelpPopup.Situation.Lose, MainManager.situ);
	}

	[Theory]
	[InlineData(KeyBoardManager.Type.NagativeBoom)]
	[InlineData(KeyBoardManager.Type.NagativeHole)]
	public void RangeListsTheKeysNearbyAndTakesThemAlong(KeyBoardManager.Type type)
	{
		Game();
		// The owner is at 0.5, near at 0.7, far at 1.1 and leaving at 0.3. Sorted by falling x,
		// the range list must be near then leaving, and far must stay outside it.
		KeyBoardControl owner = Key(type, 0.5f, false);
		KeyBoardControl near = Key(KeyBoardManager.Type.Normal, 0.7f, false);
		KeyBoardControl far = Key(KeyBoardManager.Type.NagativeBad, 1.1f, false);
		KeyBoardControl leaving = Key(KeyBoardManager.Type.NagativeBad, 0.3f, false);
		Engine.Step();
		List<GameObject> list = type == KeyBoardManager.Type.NagativeBoom ? owner.GetComponentInChildren<BoomRangeControl>().KeyBoard : owner.GetComponentInChildren<HoleRangeControl>().KeyBoard;
		Assert.Equal(new[] { near.gameObject, leaving.gameObject }, list.OrderBy(k => -k.transform.position.x));
		// At -0.5 the key is out of range, so it must drop out of the same list instance. When the
		// owner disappears it takes near along and leaves far alone.
		leaving.transform.position = new Vector3(-0.5f, 0, 0);
		Engine.Step();
		Assert.Equal(new[] { near.gameObject }, list);
		owner.Disappear();
		Engine.Step();
		Assert.False(near);
		Assert.True(far);
	}

	[Fact]
	public void HudNumbersAddUpToTheDamage()
	{
		const int damage = 1000, count = 5;
		GameManager gm = Game();
		CharacterControl.damage = damage;
		MethodInfo set = typeof(CharacterControl).GetMethod("HudTextSetting", BindingFlags.NonPublic | BindingFlags.Instance);
		MethodInfo monsterSet = typeof(MonsterControl).GetMethod("HudTextDamageSetting", BindingFlags.NonPublic | BindingFlags.Instance);
		FieldInfo parts = typeof(CharacterControl).GetField("hudDamageArray", BindingFlags.NonPublic | BindingFlags.Instance);
		FieldInfo monsterParts = typeof(MonsterControl).GetField("hudDamageArray", BindingFlags.NonPublic | BindingFlags.Instance);
		set.Invoke(gm.character, new object[] { false });
		monsterSet.Invoke(gm.monster, new object[] { false, count, damage });
		foreach (int[] split in new[] { (int[])parts.GetValue(gm.character), (int[])monsterParts.GetValue(gm.monster) })
		{
			Assert.Equal(damage, split.Sum());
			int average = damage / split.Length;
			// 1000 split into 5 parts gives an average of 200, so every part but the last must lie
			// between 160 and 240; the last part is not checked, and all five together must sum to
			// 1000.
			Assert.All(split.Take(split.Length - 1), p => Assert.InRange(p, average - average / 5, average + average / 5));
		}
		Assert.Equal(5, ((int[])parts.GetValue(gm.character)).Length);
	}
}
