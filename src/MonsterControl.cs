/*
 * Drives the enemy in a battle. It rolls the enemy's hits on the player character, reacts to hits
 * it receives, and keeps its encrypted HP, HP bar and labels in step. It also runs death and stage
 * clear. Spine animation events come back through Event, which ends combo attacks and returns the
 * skeleton to a looping Wait. The combo flag, set by PlayAnimation and cleared on the combo's END
 * event, blocks other animations in between. The static damage rolled in Damage is reused when the
 * fire breath event splits it into a run of damage numbers.
 */
using UnityEngine;
using Spine;
using System.Collections;
using PathologicalGames;
using DG.Tweening;

public class MonsterControl : MonoBehaviour
{
	public SkeletonAnimation spine;
	public UIProgressBar pb_hp;
	/// <summary>
	/// Encrypted HP string, read and changed through the decrypting helpers; seeded from
	/// MonsterData.Hp in Start and raised by life steal.
	/// </summary>
	public string currentHp;
	public UILabel t_atk;
	public UILabel t_hp;
	public UILabel t_Level;
	public UILabel t_Exp;
	public UILabel t_name;
	public KeyBoardManager.AttackType attackType = KeyBoardManager.AttackType.Normal;

	/// <summary>
	/// Encrypted life-steal fraction of dealt damage; at zero, Damage skips life steal.
	/// </summary>
	public string bloodSteal = Lock.Encrypt("0");

	/// <summary>
	/// Last damage rolled by Damage, shared statically so the combo's fire breath event can split
	/// the same amount into damage numbers.
	/// </summary>
	public static int damage = 0;

	public GameObject particle;

	/// <summary>
	/// Set by TakeDamage so HpBarRefresh knows whether the killing blow was a skill.
	/// </summary>
	bool takeSkill = false;
	string boneName;

	/// <summary>
	/// Pieces of one damage amount, filled by HudTextDamageSetting and read by HudText.
	/// </summary>
	int[] hudDamageArray;

	GameObject fb;

	public GameObject endingEffect;
	public GameObject raidlight;

	/// <summary>
	/// While true, PlayAnimation ignores every animation except Combo; it is cleared by the Combo
	/// END event.
	/// </summary>
	bool playComboAni = false;

	void	Awake() {
		spine = GetComponent< SkeletonAnimation >();
		pb_hp = GameObject.Find ("PB_MonsterHp").GetComponent< UIProgressBar >();
		t_atk = GameObject.Find ("T_MonsterAtk").GetComponent< UILabel >();
		t_Level = GameObject.Find ("T_MonsterLevel").GetComponent< UILabel >();
		t_Exp = GameObject.Find ("T_MonsterExp").GetComponent< UILabel >();
		t_name = GameObject.Find ("T_MonsterName").GetComponent< UILabel >();
		t_hp = GameObject.Find ("T_MonsterHp").GetComponent< UILabel >();
	}

	public	void	Start() {
		EventAttach ();

		t_Exp.text = UserData.EncToDecInt(MonsterData.Exp) + "Exp";
		// Shown level is the data level plus 15 per artifact, e.g. level 3 with 2 artifacts shows
		// 33.
		t_Level.text = (UserData.EncToDecInt(MonsterData.Level) + UserData.ArtifactCount*15).ToString ();
		currentHp = MonsterData.Hp;
		HpBarRefresh ();
		t_atk.text = UserData.EncToDecInt(MonsterData.minAtk) + " - " + UserData.EncToDecInt(MonsterData.maxAtk);
	}

	public	void	EventAttach() {
		spine.state.Event += Event;
	}

	void Update() {
		// Keeps an attached particle on the tracked bone every frame; boneName must be set through
		// AttachInfo first.
		if (particle) {
			BoneAttach ();
		}
	}

	/// <summary>
	/// Only the bone name is stored; BoneAttach uses it to place the particle.
	/// </summary>
	public	void	AttachInfo( string boneName, Vector3 offset ) {
		this.boneName = boneName;
	}

	void BoneAttach() {
		Vector3 posVector = Vector3.zero;
		Vector3 posOffset = spine.transform.position;
		// The bone's world coordinates are added to the skeleton's position, with depth forced to
		// 0.5 so the particle sits at a fixed z.
		posOffset.z = 0.5f;
		posVector.x = spine.skeleton.FindBone( boneName ).WorldX;
		posVector.y = spine.skeleton.FindBone( boneName ).WorldY;
		particle.transform.position = posVector +posOffset;
	}

	public	void	Event (Spine.AnimationState state, int trackIndex, Spine.Event e) {
		// Fire breath starts on the combo's Effect_0 event, only in raids 1 to 3.
		if (e.Data.ToString () == "Effect_0" && state.ToString () == "Combo") {
			if (RaidMapControl.SelectRaid == 1 || RaidMapControl.SelectRaid == 2 || RaidMapControl.SelectRaid == 3) {
				spine.timeScale = 1;

				SoundManager.PlaySFX("DragonFireBreath");

				fb = Instantiate( Resources.Load< GameObject >( "Effects/_eff/FireBreath" ));
				fb.GetComponent< FireBreathControl > ().parent = transform;

				//	camera shake
				DOTween.Shake (() => new Vector3 (0f, 0f, -5f), pNewValue => GameManager.instance.camera.transform.position = pNewValue, 1.3f, 0.05f, 10, 90, true, true).Play ();

				// The damage rolled in Breath is split into 10 numbers, shown 0.3 seconds later
				// and 0.1 seconds apart.
				int hudCount = 10;
				HudTextDamageSetting (false, hudCount, damage);
				StartCoroutine(HudText(hudCount, HudTextControl.AttackType.CriDamage, 0.3f, 0.1f));
			}
		}

		// The combo's hit reaction on the character and the combo reset happen only when the combo
		// animation ends.
		if (e.Data.ToString () == "END" && state.ToString () == "Combo") {
			playComboAni = false;
			if (RaidMapControl.SelectRaid == 1 || RaidMapControl.SelectRaid == 2 || RaidMapControl.SelectRaid == 3) {
				GameManager.instance.raidData.GetComponent<FireBreathEvent>().ComeBack();
			}

			GameManager.instance.character.TakeDamage (true);
			GameManager.ComboReset ();
		}

		// Any finished animation other than Ending returns to a looping Wait at normal speed, so a
		// Combo END also passes here; Ending is left to keep looping.
		if (e.Data.ToString () == "END" && state.ToString () != "Ending") {
			// The ended animation is read before the switch to "Wait" changes it.
			bool death = state.ToString () == "Death";
			spine.loop = true;
			spine.timeScale = 1f;
			spine.AnimationName = "Wait";

			// For boss types above 9, the first child object is hidden once the death animation
			// has finished.
			if (MonsterData.stageType == MonsterData.StageType.Boss && int.Parse (MonsterData.Type) > 9) {
				if (death) {
					if (transform.GetChild (0)) {
						transform.GetChild (0).gameObject.SetActive (false);
					}
				}
			}
		}
	}

	public	void	Attack(bool powerful = false, bool Void = false) {
		attackType = KeyBoardManager.AttackType.Normal;

		// Void skips damage, shake and sound, and only plays the attack animation.
		if ( !Void ) {

			//	damage tweening
			DOTween.Shake (() => new Vector3 (0f, 0f, -5f), pNewValue => GameManager.instance.camera.transform.position = pNewValue, 0.5f, 0.05f, 10, 90, true, true).Play ();

			Damage(powerful);
			
			GameManager.instance.character.TakeDamage(powerful);
			GameManager.ComboReset ();
			SoundManager.PlaySFX(MonsterData.attackSoundTrack);
		}

		// An attack never interrupts a running combo; otherwise one of Attack_1 to Attack_3 plays
		// at triple speed, since the integer Random.Range excludes 4.
		if (!spine.AnimationName.Contains ("Combo")) {
			spine.timeScale = 3f;
			spine.AnimationName = "Attack_" + Random.Range(1, 4);
		}

	}

	public	void	Breath() {
		attackType = KeyBoardManager.AttackType.Skill;
		Damage(false);

		spine.AnimationName = "";
		spine.timeScale = 1;

		// Breath's damage is applied at once, while the combo animation and its events show the
		// fire breath and the hit reaction.
		PlayAnimation("Combo");
	}


	public	void	Damage(bool powerful) {
		CharacterControl cha = GameManager.instance.character;
		// The roll includes maxAtk because the integer Random.Range excludes its upper bound;
		// powerful hits are 1.5 times, truncated, so 7 becomes 10.
		damage = Random.Range( UserData.EncToDecInt(MonsterData.minAtk), UserData.EncToDecInt(MonsterData.maxAtk) + 1 );
		damage = (int)(damage * (powerful ? 1.5f : 1));

		// The tutorial forces 1 damage; raid skills then override it with fixed values.
		if (TutoControl.tuto) {
			damage = 1;
		}

		if (RaidMapControl.SelectRaid == 1 && attackType == KeyBoardManager.AttackType.Skill) {
			damage = 99999;
		}
		if (RaidMapControl.SelectRaid == 2 && attackType == KeyBoardManager.AttackType.Skill) {
			damage = 499999;
		}
		if (RaidMapControl.SelectRaid == 3 && attackType == KeyBoardManager.AttackType.Skill) {
			damage = 499999;
		}

		// The amount before the shield is kept for the damage number.
		int damageT = damage;

		// The shield soaks damage first: with 30 shield and 50 damage, 20 goes through and Shield
		// is called; with 60 shield, the shield drops to 10 and nothing goes through.
		if (cha.protective.EncToDecInt () > 0) {
			if (cha.protective.EncToDecInt () >= damage) {
				cha.protective = cha.protective.EncPlus (-damage);
				damage = 0;
			}else {
				damage -= cha.protective.EncToDecInt ();
				cha.Shield ();
			}
		}

		cha.currentHp = cha.currentHp.EncPlus (-damage);

		// Touch input is turned off once the character's HP falls below 1, unless immortality is
		// on.
		if (cha.currentHp.EncToDecInt () < 1 && !GameManager.instance.ImmortalEnable) {
			GameManager.touchEnable = false;
		}


		// Skill damage and fully blocked hits show no reaction, numbers or life steal here.
		if (damage > 0 && attackType != KeyBoardManager.AttackType.Skill) {

			if (!cha.spine.AnimationName.Contains ("Attack") && !cha.spine.AnimationName.Contains ("Combo")) {
				cha.spine.AnimationName = "Damage";
			}

			// Life steal heals the monster by the rounded fraction of damage after the shield,
			// e.g. 20 damage at 0.25 heals 5.
			float blood = bloodSteal.EncToDecFloat ();

			if (blood > 0) {
				int bloodV = Mathf.RoundToInt (damage * blood);

				currentHp = currentHp.EncPlus (bloodV);

				PoolManager.Pools ["Effect"].Spawn ("HudText").GetComponent< HudTextControl > ().Spawn (bloodV, this.gameObject.transform.position, HudTextControl.AttackType.Heal, 1);

				Transform eff = PoolManager.Pools ["Effect"].Spawn ("LifeSteal", 1);
				eff.transform.position = this.gameObject.transform.position;

				HpBarRefresh ();
			}

			Vector3 pos = cha.gameObject.transform.position;

			PoolManager.Pools ["Effect"].Spawn ("HudText").GetComponent< HudTextControl > ().Spawn (damageT, pos, (powerful ? HudTextControl.AttackType.Critical : HudTextControl.AttackType.Damage), 0.8f);

			// The hit effect is jittered up to 0.12 units around a point just above the character
			// and returned to the pool after half a second.
			Transform effect = PoolManager.Pools ["Effect"].Spawn (MonsterData.ouch, new Vector3 (pos.x, pos.y + 0.1f, -1) + Random.insideUnitSphere * 0.12f, Quaternion.identity);
			PoolManager.Pools ["Effect"].Despawn (effect, 0.5f);
		}

	}


	/// <summary>
	/// Combo always plays and raises the combo flag; while that flag is up, every other request is
	/// dropped.
	/// </summary>
	public	void	PlayAnimation( string name, bool loop = false ) {
		if (name == "Combo") {
			playComboAni = true;
		} else if (playComboAni) {
			return;
		}
		spine.loop = loop;
		spine.AnimationName = name;
	}

	/// <summary>
	/// Called for the monster's own hits; the skill flag is kept for HpBarRefresh's combo-finish
	/// check.
	/// </summary>
	public	void	TakeDamage( bool skill = false ) {
		takeSkill = skill;

		// At zero HP the whole game slows to half speed for the death, and both skeletons return
		// to normal speed.
		if (currentHp.EncToDecInt () <= 0) {
			Time.timeScale = 0.5f;
			spine.timeScale = 1f;
			GameManager.instance.character.spine.timeScale = 1f;
		} else if (CharacterControl.damage > 0) {
			if (skill) {
				spine.timeScale = 1f;
			} else {
				spine.timeScale = 3f;
			}

			PlayAnimation ("Damage");

			if (MonsterData.stageType == MonsterData.StageType.Boss) {
				SoundManager.PlaySFX ("mHit" + MonsterData.hitSoundTrack);
			}

			// The skeleton tips to -10 degrees on z and back once, since two yoyo loops make one
			// round trip.
			DOTween.To (() => Quaternion.Euler (Vector3.zero), pNewValue => spine.transform.rotation = pNewValue, new Vector3 (0f, 0f, -10f), 0.15f)
				.SetEase (Ease.InOutQuart)
				.SetLoops (2, LoopType.Yoyo)
				.Play ();
		}

		HpBarRefresh ();
	}

	/// <summary>
	/// Splits damage into count pieces that sum to it. Each of the first count minus 1 pieces falls
	/// from 20 percent below the average to just under 20 percent above, and the last takes the
	/// rest. With 1000 and 10, pieces are 80 to 119 and the tenth absorbs the difference; with 30,
	/// the spread is zero, so every piece is 3.
	/// </summary>
	void HudTextDamageSetting(bool heal, int count, int damage)
	{
		hudDamageArray = new int[count];

		int dmg = damage;

		int averageindex = (dmg / count);
		
		for (int i = 0; i < count - 1; i++) {
			hudDamageArray[i] = Random.Range(averageindex - (averageindex/5), averageindex + (averageindex/5));
			dmg -= hudDamageArray[i];
		}
		
		hudDamageArray[hudDamageArray.Length - 1] = dmg;
	}


	IEnumerator HudText(int hudCount, HudTextControl.AttackType type, float startDelay, float interval)
	{
		// Heal numbers appear over the monster and all others over the character; the position is
		// taken once, before the delay.
		Vector3 v = type == HudTextControl.AttackType.Heal ? GameManager.instance.monster.gameObject.transform.position : GameManager.instance.character.gameObject.transform.position;
		
		yield return new WaitForSeconds(startDelay);
		
		// Reads hudDamageArray, so HudTextDamageSetting must run first with at least hudCount
		// entries.
		for (int i=0; i<hudCount; ++i)
		{
			PoolManager.Pools ["Effect"].Spawn ("HudText").GetComponent< HudTextControl > ().Spawn (hudDamageArray [i], v,
			                                                                                                 type, 1);
			
			yield return new WaitForSeconds(interval);
		}
		
		yield return null;
	}


	public	void	HpBarRefresh() {
		int curHp = currentHp.EncToDecInt ();

		int hp = MonsterData.Hp.EncToDecInt ();

		// At zero or less the kill is settled: a skill kill marks the combo finish and shows an
		// extra number. Then death, the boss die sound, the Die1 effect for two seconds and the
		// stage clear run, and the shown HP is clamped to 0.
		if (curHp <= 0) {
			if(takeSkill){
				GameManager.gameResultSystem.comboFinish = true;
				PoolManager.Pools ["Effect"].Spawn ("HudText").GetComponent< HudTextControl > ().Spawn (-6, GameManager.instance.monster.gameObject.transform.position, HudTextControl.AttackType.Critical, 1.5f);
			}else{
				GameManager.gameResultSystem.comboFinish = false;
			}

			Death ();

			if (MonsterData.stageType == MonsterData.StageType.Boss) {
				SoundManager.PlaySFX ("mDie" + MonsterData.dieSoundTrack);
			}

			Transform effect = PoolManager.Pools ["Effect"].Spawn ("Die1");
			effect.transform.position = new Vector3 (0.256f, 0.13f, -1);
			PoolManager.Pools ["Effect"].Despawn (effect, 2);

			GameManager.gameResultSystem.StageClear ();

			curHp = 0;
		}

		// Bar fill is current over max, e.g. 150 of 600 gives 0.25.
		pb_hp.value = (float)curHp / hp;
		t_hp.text = curHp + " / " + hp;
	}


	void Death() {
		if ( particle ) {
			Destroy(particle);
		}

		// Boss type 11 before its first clear loops Ending and shows the end effect at once; any
		// other death plays Death once, and raid battles add the effect after half a second.
		if (MonsterData.stageType == MonsterData.StageType.Boss && MonsterData.Type == "11" && !UserData.BossClear) {
			spine.loop = true;
			PlayAnimation("Ending");

			RaidDeathEffect();

		} else {
			spine.loop = false;
			spine.AnimationName = "Death";
			if (RaidData.RaidBattle) {
				Invoke ("RaidDeathEffect", 0.5f);
			}
		}
	}


	/// <summary>
	/// Called directly and by name through Invoke, so renaming it breaks the delayed raid call.
	/// </summary>
	void RaidDeathEffect(){
		endingEffect	= Instantiate( Resources.Load< GameObject >( "Effects/_eff/CharN/UI_End" ) );
	}
}
