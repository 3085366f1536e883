/*
 * Runs the player character during a stage: it plays Spine animations, answers Spine animation
 * events by spawning pooled effects and applying skill outcomes, and keeps the character's HP bar
 * and stat labels current. Attack, AttackCritical and Skill1 first call Damage, which fills the
 * static damage and heal fields and takes HP from the monster at once. The animation they then
 * start raises events that Event handles, and Event reads those same static values to show
 * floating numbers, heal, stun or knock back keys. HP lives in currentHp and protective as strings
 * passed through Lock.Encrypt and read with UserData.EncToDecInt. Most HP changes end in
 * HpBarRefresh, which also handles death and the one-time immortal revive.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Spine;
using PathologicalGames;

public class CharacterControl : MonoBehaviour
{
	/// <summary>
	/// Cast to int for the hit sound name in TakeDamage, so Male, Female and Elder give "Hit0",
	/// "Hit1" and "Hit2"; reordering these changes which sound plays.
	/// </summary>
	enum Gender
	{
		Male,
		Female,
		Elder,
	}
	
	/// <summary>
	/// AttackSoundName also prefixes the attack animation names, giving "Attack_1" to "Attack_3";
	/// Event reads that trailing digit back to pick an attack effect.
	/// </summary>
	public const string AttackSoundName = "Attack_";
	public const string CriticalSoundName = "Critical_";
	public const string SkillSoundName = "Skill_";

	/// <summary>
	/// Static and shared by every instance: Damage writes damage and heal when an attack starts,
	/// and Event and HudTextSetting read them later when the animation events fire.
	/// </summary>
	public static int damage = 0, heal = 0;
	public static float stun = 0;
	public SkeletonAnimation spine;
	public UIProgressBar pb_hp;
	/// <summary>
	/// protective is a shield amount that appears only in the HP label text and is never subtracted
	/// from or added to currentHp here.
	/// </summary>
	public string currentHp,protective= Lock.Encrypt("0");
	/// <summary>
	/// Numbering starts at 1 because Init casts the integer in attribute column 0, so 2 is Heal, 3
	/// is Stun, 4 is Single and 5 is BloodSucking.
	/// </summary>
	public enum SkillType
	{
		Normal = 1,
		Heal, 
		Stun,
		Single,
		BloodSucking
	}
	public SkillType skillType;
	public KeyBoardManager.AttackType attackType = KeyBoardManager.AttackType.Normal;
	public GameObject[] weaponEffect = new GameObject[3];
	/// <summary>
	/// When positive, Init adds the gap between the current max HP and this old max to currentHp,
	/// then clears it.
	/// </summary>
	public int agoMaxHP = 0;
	
	/// <summary>
	/// Counts of floating numbers shown on a skill's Effect_0 and Effect_1 events; their sum sizes
	/// hudDamageArray.
	/// </summary>
	int hudCount1 = 0, hudCount2 = 0;
	public UILabel t_name, t_atk, t_Level, t_evasion, t_critical, t_criticalpower, t_hp;
	Gender gender;
	int[] hudDamageArray;
	Vector3 startPos;
	public string attackSound, criticalSound;
	public string[] skillSound;
	/// <summary>
	/// Both come from '/'-split attribute columns; skill lookups reach index 5 when the combo is
	/// above 19.
	/// </summary>
	string[] m_AttackInfoArray, m_SkillInfoArray;
	Transform shield;
	/// <summary>
	/// Only the Game scene binds UI labels and subscribes Event, and it starts currentHp at full
	/// max HP; TutoEvent is not subscribed here.
	/// </summary>
	void Awake()
	{
		if (Application.loadedLevelName == "Game")
		{
			spine = GetComponent<SkeletonAnimation>();
			spine.state.Event += Event;
			pb_hp = GameObject.Find("PB_UserHp").GetComponent<UIProgressBar>();
			t_atk = GameObject.Find("T_UserAtk").GetComponent<UILabel>();
			t_name = GameObject.Find("T_CharName").GetComponent<UILabel>();
			t_Level= GameObject.Find("T_UserLevel").GetComponent<UILabel>();
			t_evasion =  GameObject.Find("T_UserEvasion").GetComponent<UILabel>();
			t_critical =  GameObject.Find("T_UserCritical").GetComponent<UILabel>();
			t_criticalpower = GameObject.Find("T_UserCriticalPower").GetComponent<UILabel>();
			t_hp =  GameObject.Find("T_UserHp").GetComponent<UILabel>();
			currentHp = Lock.Encrypt( UserData.GetHp()+ "");
		}

	}
	void Start () {
		// Saved before any tween moves the character; TakeDamage shakes away from this point and
		// back.
		startPos = transform.position;
		if(Application.loadedLevelName == "Game"){
			Init();
		}
		int selectChar = UserData.SelectCharacter;
	        if (selectChar == 1 || selectChar == 2 || selectChar == 4 || selectChar == 5 || selectChar == 7||selectChar == 14)
	        {
			gender = Gender.Female;
		}
		else if(selectChar == 8 || selectChar == 13)
		{
			gender = Gender.Elder;
		}
		else
		{

			gender = Gender.Male;
		}
		// Attribute columns 9 and 10 hold the HUD counts, 11 and 12 the effect lists, and 13 to 15
		// the sound names; column 15 needs at least two '/'-separated entries for Event's skill
		// sounds.
		hudCount1 = int.Parse(UserData.characterAttribute[selectChar][9]);
		hudCount2 = int.Parse(UserData.characterAttribute[selectChar][10]);
		
		attackSound = UserData.characterAttribute[selectChar][13];
		criticalSound = UserData.characterAttribute[selectChar][14];
		skillSound = UserData.characterAttribute[selectChar][15].Split('/');
		m_AttackInfoArray = UserData.characterAttribute[selectChar][11].Split('/');
		m_SkillInfoArray = UserData.characterAttribute[selectChar][12].Split('/');
	}

	public void PlayAnimation(string name, bool loop = false)
	{
		// Loop is set before the name so that it applies to the animation the name assignment
		// starts.
		spine.loop = loop;
		spine.AnimationName = name;
	}

	public void StatusReset()
	{
		GameManager.ComboReset();
		GameManager.instance.Silent();
	}

	/// <summary>
	/// Does the same visuals as Event's combo branch but skips damage numbers and skill outcomes.
	/// Combo above 19 picks index 4, above 9 picks 2, otherwise 0; combo 15 uses
	/// m_SkillInfoArray[2] and then [3]. Only Effect_0 is wrapped, so a short array silently skips
	/// that effect.
	/// </summary>
	public void TutoEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if(state.ToString().Contains("Combo") && e.Data.ToString().Contains("Effect"))
		{
			DOTween.Shake(() => new Vector3(0f, 0f, -5f), pos => GameManager.instance.camera.transform.position = pos, 0.5f, 0.1f, 10, 90f, true, true).Play();

			int combo = 0;
			if(UserData.EncToDecInt(GameManager.combo) > 19)
			{
				combo = 4;
			}
			else if(UserData.EncToDecInt(GameManager.combo) > 9)
			{
				combo = 2;
			}
			if(e.Data.ToString() == "Effect_0")
			{				
				try{
					StartCoroutine(AttackEffect("Skill"+ m_SkillInfoArray[combo]));
					SoundManager.PlaySFX(SkillSoundName+skillSound[0]);
				}
				catch{}
			}
			else if(e.Data.ToString() == "Effect_1"){
				StartCoroutine(AttackEffect("Skill"+ m_SkillInfoArray[combo+1]));
				SoundManager.PlaySFX(SkillSoundName+skillSound[1]);
				GameManager.touchEnable = true;
				GameManager.instance.monster.TakeDamage();
			}			
		}


		if(e.Data.ToString() == "END"){
			spine.loop = true;
			spine.timeScale = 1;
			spine.AnimationName = "Wait";
			GameManager.instance.comboBlackBG.SetActive(false);
		}
	}

	public void Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		// The last character of the state text is parsed as the attack number, defaulting to 1;
		// "Attack_3" spawns "Atk" plus m_AttackInfoArray[2].
		if(state.ToString().Contains("Attack") && e.Data.ToString().Contains("Effect_0"))
		{
			int attackCount;
			if(!int.TryParse( state.ToString().Substring(state.ToString().Length-1,1), out attackCount)){
				attackCount = 1;
			}
			StartCoroutine(AttackEffect("Atk"+ m_AttackInfoArray[attackCount-1]));
			GameManager.instance.monster.TakeDamage();
		}

		if(state.ToString().Contains("Combo") && e.Data.ToString().Contains("Effect")){
			DOTween.Shake(() => new Vector3(0f, 0f, -5f), pos => GameManager.instance.camera.transform.position = pos, 0.5f, 0.1f, 10, 90f, true, true).Play();

			// Read as a float so stunTime keeps fractions; combo 12 gives 2.4 seconds.
			float combo = UserData.EncToDecFloat(GameManager.combo);

			int comboGraphic = 0;
			if(combo > 19) {
				comboGraphic = 4;
			} else if(combo > 9) {
				comboGraphic = 2;
			}
			
			if(e.Data.ToString() == "Effect_0"){
				try{
					StartCoroutine(AttackEffect("Skill"+ m_SkillInfoArray[comboGraphic]));
					SoundManager.PlaySFX(SkillSoundName+skillSound[0]);
					// Splits the whole skill total across both effect events before any numbers
					// are shown.
					HudTextSetting(skillType == SkillType.Heal);
					// For a Heal skill Damage has set damage to 0, so only the heal branch shows
					// numbers.
					if(hudCount1 > 0 && damage > 0)
					{
						StartCoroutine(HudText(0, hudCount1, HudTextControl.AttackType.Skill));
					}
					if(hudCount1 > 0 && skillType == SkillType.Heal)
					{
						StartCoroutine(HudText(0, hudCount1, HudTextControl.AttackType.Heal));
					}
					
					if(skillType != SkillType.Heal)
					{
						if(GameManager.instance.monster.spine.AnimationName != "Combo")
						{
						GameManager.instance.monster.spine.timeScale = 3;
						GameManager.instance.monster.PlayAnimation("Damage");
						}
					}

					
				} catch{
				}
			}
			else if(e.Data.ToString() == "Effect_1"){
				// The second half of the skill applies its outcome and then resets the combo,
				// after combo has already been read above.
				StartCoroutine(AttackEffect("Skill"+ m_SkillInfoArray[comboGraphic+1]));
				SoundManager.PlaySFX(SkillSoundName+skillSound[1]);
				GameManager.touchEnable = true;
				if(skillType == SkillType.Stun)
				{
					KeyBoardManager.stop = true;
					// Stun length is combo/5 capped at 3: combo 10 stuns for 2 seconds and combo
					// 20 for 3. Skill1 cancels a pending Stun so a new skill restarts it.
					float stunTime = combo / 5f;
					if(stunTime > 3f)
					{
						stunTime = 3f;
					}
					Invoke("Stun", stunTime);
				}
				else
				{
					GameManager.instance.KeyBoardUnPause();
					KeyBoardManager.stop = false;
				}
				GameObject[] negativeKeys = GameObject.FindGameObjectsWithTag("NagativeKeyBoard");
				if(skillType != SkillType.Stun){
					foreach(GameObject negativeKey in negativeKeys){

						// Push is random 0.1–0.15 plus min(combo,20)×0.03; combo 8 adds 0.24 and
						// combo 30 adds 0.6.
						negativeKey.GetComponent<KeyBoardControl>().KnockBack(UnityEngine.Random.Range(0.1f,0.15f)+(combo>20 ? 20 : combo)*0.03f);
					}
				}
				if(skillType == SkillType.Single){
					foreach(GameObject negativeKey in negativeKeys){

						KeyBoardControl eachKeyboard = negativeKey.GetComponent<KeyBoardControl>();
						// Without the power skill flag only the two shield key types vanish; with
						// it every key whose type name lacks "Boss" vanishes.
						bool powerSkillCheck = UserData.EnctoDecBool(GameManager.powerSkill);
						if(!powerSkillCheck)
						{
							if(eachKeyboard.type == KeyBoardManager.Type.NagativeShield || eachKeyboard.type == KeyBoardManager.Type.NagativeFastShield)
							{
							eachKeyboard.Disappear();
							}	
						}
							
						else
						{
							if(!eachKeyboard.type.ToString().Contains("Boss"))
							{
								eachKeyboard.Disappear();
							}
						}
					}
				}
				// Cleared 0.4 seconds later, after the loop above has read it.
				Invoke("PowerSkillOff", 0.4f);
				if(skillType == SkillType.Heal){
					Heal(heal);
					// Heal numbers use the remaining indices from hudCount1 up to the sum.
					StartCoroutine(HudText(hudCount1, hudCount1+hudCount2, HudTextControl.AttackType.Heal));
				}
				else if(skillType == SkillType.BloodSucking)
				{
					BloodSucking(heal);
				}
				if(damage > 0)
				{
					StartCoroutine(HudText(hudCount1, hudCount1+hudCount2));
				}
				
						
				// The boolean flag is passed to the monster before the combo resets.
				GameManager.instance.monster.TakeDamage(true);
				GameManager.ComboReset();
			}
		}

		// Returns to a looping Wait at normal speed after any animation's END event.
		if(e.Data.ToString() == "END"){
			spine.timeScale = 1;
			PlayAnimation("Wait", true);
			GameManager.instance.comboBlackBG.SetActive(false);
		}
	}

	void PowerSkillOff()
	{
		GameManager.powerSkill = Common.False;
	}

	/// <summary>
	/// Splits the total into hudCount1+hudCount2 parts. All but the last are random within ±20% of
	/// the average (the integer upper bound is exclusive), and the last takes the remainder so the
	/// parts still add to the total. Damage 1000 over 5 parts gives four values in 160–239 and the
	/// rest to the fifth.
	/// </summary>
	void HudTextSetting(bool heal = false)
	{
		int sum = hudCount1 + hudCount2;
		hudDamageArray = new int[sum];

		int sumDamage = damage;
		if(heal)	sumDamage = CharacterControl.heal;
		int avrDamage = sumDamage / sum;
		for(int i = 0; i < sum-1; i++)
		{
			hudDamageArray[i] = UnityEngine.Random.Range(avrDamage-(avrDamage/5), avrDamage+(avrDamage/5));
			sumDamage -= hudDamageArray[i];
		}
		hudDamageArray[hudDamageArray.Length-1] = sumDamage;
	}

	/// <summary>
	/// Spawns one number every 0.2 seconds from start up to hudCount-1; heals appear over the
	/// character and everything else over the monster.
	/// </summary>
	IEnumerator HudText(int start, int hudCount, HudTextControl.AttackType type = HudTextControl.AttackType.Skill)
	{
		Vector3 pos = type == HudTextControl.AttackType.Heal ? GameManager.instance.character.gameObject.transform.position : GameManager.instance.monster.gameObject.transform.position;
		for(int i = start; i < hudCount; i++)
		{
			PoolManager.Pools["Effect"].Spawn("HudText").GetComponent<HudTextControl>().Spawn(hudDamageArray[i], pos, type, 1f);
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	public void HpMax()
	{
		// Does not refresh the bar; HpBarRefresh calls this and then updates the display itself.
		currentHp = Lock.Encrypt(UserData.GetHp()+ "");
	}

	public void Init()
	{
		int[] levelInfo = UserData.UserLevelExpDemandExp();
		t_Level.text = levelInfo[0].ToString();

		MainManager.Refresh();

		// If max HP rose from 500 to 600, currentHp gains 100.
		if(agoMaxHP > 0)
		{
			int hp = (UserData.GetHp() - agoMaxHP);
			UserData.EncPlus(ref currentHp, hp);
			agoMaxHP = 0;
		}


		t_name.text = Localization.Get("charname"+UserData.SelectCharacter );
		// Labels show the base stat in colour tags followed by the summed equipment, artifact and
		// overcome bonus.
		t_atk.text =  "[ffff00]"+UserData.GetMinAtk()+" - " + UserData.GetMaxAtk()+"[-] [00ff00](+" + (UserData.equipItem.MinAtk(true) +Artifact.Atk() + UserData.charInfo[UserData.SelectCharacter].overcome.Atk(0)) +")[-]";
		t_critical.text =" " + string.Format("{0:N1}", UserData.GetCri())+ "% [00ff00](+"+ (UserData.equipItem.Cri(true) +Artifact.Cri() + UserData.charInfo[UserData.SelectCharacter].overcome.Cri(0)) +")[-]";
		t_criticalpower.text = " "+string.Format("{0:N1}", UserData.GetCp()) +"% [00ff00](+"+ (UserData.equipItem.Cp(true) +Artifact.Cp() + UserData.charInfo[UserData.SelectCharacter].overcome.Cp(0)) +")[-]";
		t_evasion.text = " "+UserData.GetEvs().ToString("N1") +"% [00ff00](+"+ (UserData.equipItem.Evs(true) +Artifact.Evs() + UserData.charInfo[UserData.SelectCharacter].overcome.Evs(0)) +")[-]";
		

		skillType = (SkillType)int.Parse(UserData.characterAttribute[UserData.SelectCharacter][0]);
		HpBarRefresh();
	}

	IEnumerator AttackEffect(string effectName)
	{
		// Despawn is scheduled for 2 seconds later; the coroutine only yields once.
		Transform temp = PoolManager.Pools["CharEffect"].Spawn(effectName);
		PoolManager.Pools["CharEffect"].Despawn(temp, 2f);
		yield return null;
	}

	public void Attack()
	{
		attackType = KeyBoardManager.AttackType.Normal;
		// The integer range excludes 4, so this is 1 to 3.
		int random = UnityEngine.Random.Range(1,4);
		Damage();
		spine.timeScale = 3;
		// Blanking the name first makes a repeat of the same attack name count as a change.
		spine.AnimationName = "";
		spine.AnimationName = AttackSoundName+random;
	}

	public void AttackCritical()
	{
		attackType = KeyBoardManager.AttackType.Critical;
		int random = UnityEngine.Random.Range(1,4);
		Damage();
		spine.timeScale = 3;
		spine.AnimationName = "";
		spine.AnimationName = AttackSoundName+random;
	}

	public void Skill1()
	{
		GameManager.instance.comboBlackBG.SetActive(true);
		spine.timeScale = 1;
		attackType = KeyBoardManager.AttackType.Skill;

		// Skill damage is computed from the combo at this moment, before the combo animation
		// plays.
		Damage();
		if(skillType == SkillType.Stun)	CancelInvoke("Stun");
		spine.AnimationName = "Combo";
	}

	public void Damage()
	{
		int minAtk = UserData.GetMinAtk();
		int maxAtk = UserData.GetMaxAtk();
		
		// This local shadows the static field until the result is assigned below.
		int damage = 0;

		if(attackType != KeyBoardManager.AttackType.Skill){
			damage = UnityEngine.Random.Range(minAtk, maxAtk+1);
		}
		else{
			// Skill rolls use the upper half of the range: min 100 and max 200 roll 150 to 200.
			damage = UnityEngine.Random.Range((maxAtk-minAtk)/2+minAtk, maxAtk+1);
		}
		float HudSize = 1f;
		if(attackType == KeyBoardManager.AttackType.Normal){
			CharacterControl.damage = damage;
		}
		else if(attackType == KeyBoardManager.AttackType.Critical){
			// Critical scales by crit power percent: a roll of 150 with 200% gives 300.
			CharacterControl.damage = (int)(damage * UserData.GetCp() *0.01f);
			HudSize = 1.2f;
		}
		else if(attackType == KeyBoardManager.AttackType.Skill){
			// Equals roll × ((combo+5)^1.9 × 0.01) × column-1 multiplier + multiplier × 0.5; combo
			// 5, roll 200 and multiplier 1 give 200 × 0.794 + 0.5, rounded to 159.
			CharacterControl.damage = Mathf.RoundToInt(damage *
			 (Mathf.Pow(UserData.EncToDecFloat(GameManager.combo) + 5f, 1.9f) * 0.01f) *
			float.Parse(UserData.characterAttribute[UserData.SelectCharacter][1]) +
			float.Parse(UserData.characterAttribute[UserData.SelectCharacter][1]) * 0.5f);
			CharacterControl.heal = 0;
			if(skillType == SkillType.Heal)
			{
				CharacterControl.heal = Mathf.RoundToInt(damage * (Mathf.Pow(UserData.EncToDecFloat(GameManager.combo) + 5f, 1.9f) * 0.01f) *
				float.Parse(UserData.characterAttribute[UserData.SelectCharacter][1]) +
				float.Parse(UserData.characterAttribute[UserData.SelectCharacter][1]) * 0.5f);
				// A Heal skill moves the whole amount to heal and deals no damage.
				CharacterControl.damage = 0;
			}
			else if(skillType == SkillType.BloodSucking)
			{
				// BloodSucking keeps its damage and heals with an extra 0.6 factor on the main
				// term.
				CharacterControl.heal = Mathf.RoundToInt(damage * (Mathf.Pow(UserData.EncToDecFloat(GameManager.combo) + 5f, 1.9f) * 0.01f) *
				float.Parse(UserData.characterAttribute[UserData.SelectCharacter][1])*0.6f +
				float.Parse(UserData.characterAttribute[UserData.SelectCharacter][1]) * 0.5f);
			}
			HudSize = 1.2f;
		}
		
		if(TutoControl.tuto)
		{
			CharacterControl.damage = 2;
		}

		// The monster's HP drops as soon as the attack starts; the animation only shows it
		// afterwards.
		GameManager.instance.monster.currentHp = UserData.EncPlus( GameManager.instance.monster.currentHp, - CharacterControl.damage);
		if(UserData.EncToDecInt(GameManager.instance.monster.currentHp) <= 0){
			GameManager.touchEnable = false;
		}
		// Skill numbers are left to Event, so only normal and critical hits show one number here.
		if(CharacterControl.damage > 0 && attackType != KeyBoardManager.AttackType.Skill)
		{
			PoolManager.Pools["Effect"].Spawn("HudText").GetComponent<HudTextControl>()
			.Spawn(CharacterControl.damage, 
			GameManager.instance.monster.gameObject.transform.position,
			 attackType==KeyBoardManager.AttackType.Normal ? HudTextControl.AttackType.Normal : HudTextControl.AttackType.Skill, HudSize);

			 //피흡 인앱 보상
			 if(UserData.inapplist.BloodStealBonus)
			 {
				// Integer division: 99 damage heals 24.
				int bloodBonus = CharacterControl.damage / 4;
				currentHp = UserData.EncPlus(currentHp, bloodBonus);
				PoolManager.Pools["Effect"].Spawn("HudText").GetComponent<HudTextControl>()
				.Spawn(bloodBonus, 
				GameManager.instance.character.gameObject.transform.position,
				HudTextControl.AttackType.Heal);
				PoolManager.Pools["Effect"].Spawn("LifeSteal", 1f);
				 HpBarRefresh();
			 }
		}
	}
	
	public void TakeDamage(bool powerful = false)
	{
		// At zero HP without immortality, global time slows to half and both skeletons return to
		// normal speed.
		if(UserData.EncToDecInt(currentHp) <= 0 && !GameManager.instance.ImmortalEnable)
		{
			Time.timeScale = 0.5f;
			spine.timeScale = 1f;
			GameManager.instance.monster.spine.timeScale = 1f;
		}
		else
		{
			spine.timeScale = 3;
			GameManager.instance.monster.spine.timeScale = 3;
		}
		if(MonsterControl.damage > 0)
		{
			// The flinch plays only when the character is not mid-attack or mid-combo; two Yoyo
			// loops move it toward the offset and back.
			if(!GameManager.instance.character.spine.AnimationName.Contains("Attack") && !GameManager.instance.character.spine.AnimationName.Contains("Combo")){
				spine.AnimationName = "Damage";
				DOTween.To(() => startPos, pos => spine.transform.position = pos, new Vector3(-0.31f, -0.06f, 0f), 0.15f).SetEase(Ease.InQuart).SetLoops(2, LoopType.Yoyo).Play();
				DOTween.To(() => Quaternion.Euler(Vector3.zero), rot => spine.transform.rotation = rot, new Vector3(0f, 0f, 10f), 0.15f).SetEase(Ease.InOutQuart).SetLoops(2, LoopType.Yoyo).Play();
				SoundManager.PlaySFX("Hit"+(int)gender);
			}
		}
		HpBarRefresh();
	}

	public void Heal(int heal)
	{
		// Each heal restarts the 5-second timer that ends the shield.
		CancelInvoke("Shield");
		Invoke("Shield", 5f);
		
		// At full HP the heal becomes a shield of half its amount and replaces any earlier value;
		// 300 gives 150.
		if(UserData.EncToDecInt(currentHp) == UserData.GetHp()){
			if(!PoolManager.Pools["Effect"].IsSpawned(shield))
				shield = PoolManager.Pools["Effect"].Spawn("Shield");
			protective = Lock.Encrypt(""+heal/2);
		}
		else{
			currentHp = UserData.EncPlus(currentHp, heal);
		}
		HpBarRefresh();
	}

	public void Shield()
	{
		// The shield effect is despawned only when one was stored.
		if(shield){
			PoolManager.Pools["Effect"].Despawn(shield);
		}
		protective = Lock.Encrypt("0");
		HpBarRefresh();
	}

	public void BloodSucking(int heal)
	{
		PoolManager.Pools["Effect"].Spawn("HudText").GetComponent<HudTextControl>()
			.Spawn(heal, 
			GameManager.instance.character.gameObject.transform.position,
			HudTextControl.AttackType.Heal);
		// Overflow above max is clipped by HpBarRefresh.
		currentHp = UserData.EncPlus(currentHp, heal);
		HpBarRefresh();
	}

	public void HpBarRefresh()
	{
		int sumCurrentHp = UserData.EncToDecInt(currentHp);
		int sumMaxHp = UserData.GetHp();
		
		// Death plays the animation, stops GameManager coroutines and starts StageOver;
		// immortality instead survives at 1 HP once and is then switched off.
		if(sumCurrentHp <= 0 && !GameManager.instance.ImmortalEnable)
		{
			spine.loop = false;
			spine.timeScale = 1;
			spine.AnimationName = "Death";

			PoolManager.Pools["Effect"].Spawn("Die1", 2);			

			GameManager.instance.StopAllCoroutines();


			GameManager.gameResultSystem.StartCoroutine("StageOver");
			
			
			if(GameManager.instance.raidData){
				GameManager.instance.raidData.GetComponent<FireBreathEvent>().AllStop();
			}
			sumCurrentHp = 0;
		}
		else if(sumCurrentHp <= 0 && GameManager.instance.ImmortalEnable)
		{
			GameManager.instance.ImmortalEnable = false;
			currentHp = Lock.Encrypt("1");
			sumCurrentHp = 1;
		}
		// Clamps stored HP to max before the bar ratio is computed.
		if(sumCurrentHp > sumMaxHp){
			HpMax();
			sumCurrentHp = sumMaxHp;
		}
		pb_hp.value = (float)sumCurrentHp/sumMaxHp;

		// The label adds the shield amount, so it can read above max while the bar stays at full.
		t_hp.text = (sumCurrentHp+UserData.EncToDecInt(protective))+ " / " + sumMaxHp;
	}

	void Stun()
	{
		KeyBoardManager.stop = false;
		// If the monster has died, touchEnable is false and the keyboard stays paused.
		if (GameManager.touchEnable)
		{
			GameManager.instance.KeyBoardUnPause();
		}
	}

	
	void BlackHoleComplete(){
		// Stops the loop sound, marks the result as a loss and returns to the Main scene after one
		// second.
		SoundManager.StopSFXObject(GameManager.LoopSound);
		SoundManager.PlaySFX("BeltBackward", false, .2f);
		MainManager.situ = HelpPopup.Situation.Lose;
		Invoke("LoadLevel", 1f);
	}
	
	void LoadLevel(){
		Application.LoadLevel("Main");
	}
}
