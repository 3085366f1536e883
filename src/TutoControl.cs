using UnityEngine;

public class TutoControl : MonoBehaviour
{
	public static bool tuto = false;

	CharacterControl hooked;

	void Awake()
	{
		tuto = false;
	}

	void Update()
	{
		// The tutorial is chapter 1 until its boss is set up (UserData.TutoClear).
		bool now = GameManager.SelectChapter == 1 && !UserData.TutoClear && !RaidData.RaidBattle;
		CharacterControl character = GameManager.instance.character;
		if (character && (character != hooked || now != tuto))
		{
			tuto = now;
			hooked = character;
			Spine.AnimationState state = character.spine.state;
			state.Event -= character.Event;
			state.Event -= character.TutoEvent;
			state.Event -= Hit;
			if (tuto)
			{
				state.Event += character.TutoEvent;
				state.Event += Hit;
			}
			else
			{
				state.Event += character.Event;
			}
		}
	}

	// TutoEvent only plays the skill, so the plain attack's hit lands here.
	void Hit(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if (state.ToString().Contains("Attack") && e.Data.ToString() == "Effect_0")
		{
			GameManager.instance.monster.TakeDamage();
		}
	}
}
