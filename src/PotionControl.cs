/*
 * Runs a pooled health potion drop. After a launch and a landing on the floor, it heals the
 * character by a tenth of max HP, capped at max. It then fades and rises while the HP bar counts
 * up, and returns itself to the pool when the tween ends. The first OnEnable only arms the launch,
 * so later enables fly out.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using DG.Tweening;

public	class	PotionControl : MonoBehaviour
{
	bool onlyOne = false;

	/// <summary>
	/// The first enable only arms the flag; each later enable resets the bounce guard and throws
	/// the potion up with a random force.
	/// </summary>
	void OnEnable()
	{
		if (onlyOne)
		{
			oneBounce = false;
			GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(-40, 10), Random.Range(150, 200)));
		}
		else
		{
			onlyOne = !onlyOne;
		}
	}

	bool oneBounce = false;

	void OnCollisionEnter2D(Collision2D col) {
		if (col.gameObject.name == "Col_Floor") {
			// Only the first floor contact schedules pickup, 1.5 to 2 seconds later.
			if ( !oneBounce ) {
				oneBounce = true;
				Invoke( "AutoGet", Random.Range( 1.5f, 2.0f ) );
			}
		}
	}

	int cureHP = 0;
	int agoHp = 0;

	/// <summary>
	/// Reward must run before Increase, which counts up from the old HP by the amount Reward
	/// records.
	/// </summary>
	void AutoGet() {
		Reward ();

		GetTweenPlay();
		StartCoroutine(Increase());
	}

	public	void	GetTweenPlay() {
		GetComponent<Rigidbody2D>().isKinematic = true;
		
		DOTween.To(() => Color.white, pNewValue => GetComponent< tk2dSprite >().color = pNewValue, new Color(1, 1, 1, 0), 1);
		
		Vector3 pos = transform.position + Vector3.up * 0.2f;
		
		DOTween.To(() => transform.position, pNewValue => transform.position = pNewValue, pos, 1)
			.OnComplete(TweenComplete);
	}

	void Reward() {
		int maxHp = UserData.GetHp ();

		// Heal is a tenth of max HP, capped: with max 250 at 240 HP, 25 becomes 10 and HP is set
		// to 250.
		cureHP = Mathf.FloorToInt (maxHp * 0.1f);
		agoHp = GameManager.instance.character.currentHp.EncToDecInt ();

		if (agoHp + cureHP > maxHp) {
			cureHP = maxHp - agoHp;
			GameManager.instance.character.currentHp = Lock.Encrypt("" + maxHp);
		} else {
			UserData.EncPlus ( ref GameManager.instance.character.currentHp, cureHP );
		}

	}

	void	TweenComplete() {
		GetComponent< tk2dSprite >().color = new Color(1, 1, 1, 1);
		GetComponent<Rigidbody2D>().isKinematic = false;
		SoundManager.StopSFXObject (GameManager.LoopSound);
		// The despawn stops Increase, so the bar and label are set to the healed value here.
		GameManager.instance.character.HpBarRefresh ();
		PoolManager.Pools["Effect"].Despawn(transform);
	}

	IEnumerator Increase() {

		int incValue = cureHP; // 증가 시킬 양
		int percent = UserData.GetHp (); // 퍼센트 기준량. (100%일 때의 수량)

		SoundManager.PlaySFXLoop (GameManager.LoopSound, "GoldIncrease");

		UILabel t_hp = GameManager.instance.character.t_hp;

		// Counts by 10 while more than 10 remain, then by 1, one step per frame, so 25 takes 7
		// frames.
		while (incValue > 0) {
			if (incValue > 10) {
				incValue -= 10;
				agoHp += 10;
			} else {
				incValue -= 1;
				agoHp += 1;
			}
			
			GameManager.instance.character.pb_hp.value = (float)agoHp / percent;
			t_hp.text = agoHp + " / " + percent;

			yield return null;
		}

		SoundManager.StopSFXObject (GameManager.LoopSound);

	}

}
