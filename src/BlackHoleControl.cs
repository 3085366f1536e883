/*
 * On start, adds an Animation component to the game manager's character and plays the BlackHole
 * clip on it, loaded from Resources. It also starts the looping Magnet sound. Nothing happens when
 * there is no GameManager instance.
 */
using UnityEngine;
using DG.Tweening;

public class BlackHoleControl : MonoBehaviour
{
	void Start()
	{
		if (GameManager.instance)
		{
			GameManager.instance.character.gameObject.AddComponent<Animation>();
			GameManager.instance.character.GetComponent<Animation>().AddClip(Resources.Load<AnimationClip>("Animation/BlackHole"), "BlackHole");
			GameManager.instance.character.GetComponent<Animation>().Play("BlackHole");

			SoundManager.PlaySFXLoop(GameManager.LoopSound, "Magnet", true, float.MaxValue, float.MaxValue, 0, null, SoundDuckingSetting.DoNotDuck, 0, 1);
		}
	}
}
