/*
 * Holds which character the character popup is browsing. It wraps around the roster on next and
 * prev, and redraws the popup through CharacterPopup.popup after each change.
 */
using UnityEngine;

/// <summary>
/// The character browsed in Popup_Character (starts at the selected one).
/// </summary>
public class SelectCharacterScrolling : MonoBehaviour
{
	public int index;

	void Awake()
	{
		index = UserData.SelectCharacter;
	}

	public void OnNext()
	{
		Move(1);
	}

	public void OnPrev()
	{
		Move(-1);
	}

	void Move(int step)
	{
		int count = UserData.charInfo.Length;
		// Adding count keeps the index non-negative: with 17 characters, stepping back from 0
		// gives 16.
		index = (index + step + count) % count;
		CharacterPopup.popup.GetComponent<CharacterPopup>().CharacterInfoSetting();
	}

	public void SelectCharacter()
	{
		// Only an owned character can become the selected one, and the setter saves it.
		if (UserData.EnctoDecBool(UserData.charInfo[index].own))
		{
			UserData.SelectCharacter = index;
		}
		CharacterPopup.popup.GetComponent<CharacterPopup>().CharacterInfoSetting();
	}
}
