/*
 * Fills a reward popup's labels from localized text by reward kind and hides gameplay UI while it
 * is shown. Init must run first, because it stores the treasure object and the encrypted chapter
 * that Despawn later reads. Sharing saves a screenshot as a PNG and opens a share chooser. Closing
 * restores the UI, picks the next result step and returns the treasure to its pool.
 */
using UnityEngine;
using System.Collections;

public class TreasurePopup : MonoBehaviour
{
	public UILabel t_name;
	public UILabel t_info;
	public UILabel t_statName;
	public UILabel t_statAmount;

	GameObject treasure;
	string currentChapter;	

	/// <summary>
	/// 팝업 띄울 정보로 초기화
	/// </summary>
	public void Init(GameObject treasure, int item, int currentChapter, string type = "equipitem", int amount = 0)
	{
		GameUIOnOff(false);	
		this.currentChapter = Lock.Encrypt(""+ currentChapter);

		this.treasure = treasure;
		if(type == "equipitem")
		{
			t_name.text = Localization.Get("equipitem" + item);
			// Expects at least two space-separated words: the first is the stat name, and the
			// second has a ## that is replaced by the item's drop value at index 3.
			string[] names = Localization.Get("equipiteminfo" + item).Split(' ');
			t_statName.text = names[0];
			t_statAmount.text = (names[1]).Replace("##", MonsterData.DropItem[item][3]);
			t_info.text = Localization.Get("equipiteminfo");
		}
		else if(type == "powerstone")
		{
			// Replaces ## in the label's current text, so the label must still hold its template
			// text.
			t_name.text = t_name.text.Replace("##", Localization.Get("powerstonename0") + " +" + amount);
			string[] names = Localization.Get("equipiteminfo" + item).Split(' ');
			t_statName.text = names[0];
			t_statAmount.text = (names[1]).Replace("##", MonsterData.DropItem[item][3]);			
			t_info.text = Localization.Get("powerstoneinfo");
		}
		else if(type == "dragonpiece")
		{
			// The info text moves through three stages: character 16 not yet owned, then the
			// legend sword not yet obtained, then both.
			if(!UserData.EnctoDecBool(UserData.charInfo[16].own))//이블레인 습득 전
			{
				t_info.text = Localization.Get("raininfo1");
			}
			else if(!UserData.LegendSword)
			{
				t_info.text = Localization.Get("raininfo2");
			}
			else
			{
				t_info.text = Localization.Get("raininfo3");
			}

			t_name.text = Localization.Get("dragonpiece");
			t_statName.text = t_name.text;
			t_statAmount.text = "+" + amount;
		}
	}

	public void OnShare()
	{
		StartCoroutine (ScreenCapture ());
	}

	IEnumerator ScreenCapture()
	{
		// Waiting for the end of the frame lets ReadPixels read the fully rendered screen.
		yield return new WaitForEndOfFrame();

		// capture screen shot and store file
		Texture2D capture = new Texture2D (Screen.width, Screen.height, TextureFormat.RGB24, true);
		capture.ReadPixels (new Rect (0f, 0f, Screen.width, Screen.height), 0, 0, true);
		capture.Apply();

		byte[] imgData = capture.EncodeToPNG();
		string path = Application.persistentDataPath + "/screenShot.png";
		System.IO.File.WriteAllBytes(path, imgData);

		SWorker.SocialWorker.CreateChooser("Share", path, OnResult);
		// The texture can be freed here because the chooser receives the file path, not the
		// texture.
		DestroyImmediate(capture);
	}

	public void OnBack()
	{		
		GameUIOnOff(true);
		Despawn();
		Destroy(gameObject);
	}

	void OnResult(SWorker.SocialWorkerResult res)
	{
		switch (res)
		{
			case SWorker.SocialWorkerResult.Success:
				break;
			case SWorker.SocialWorkerResult.NotAvailable:
				break;
			case SWorker.SocialWorkerResult.Error:
				break;
		}
	}

	void GameUIOnOff(bool on)
	{	
		for(int i=0; i<GameManager.instance.skilleff.Length; i++)
		{
			GameManager.instance.skilleff[i].gameObject.SetActive(on);
		}

		GameManager.instance.pl_bottom.SetActive(on);
		GameManager.instance.keyBoards.gameObject.SetActive(on);
		GameManager.instance.barBackGound.SetActive(on);
		GameManager.instance.bar.gameObject.SetActive(on);
	}

	void Despawn()
	{
		// In a raid only Talk runs, and the treasure is neither cleared nor despawned.
		if(RaidData.RaidBattle)
		{
			GameManager.gameResultSystem.Talk();
		}
		else
		{
			int currentChapter = UserData.EncToDecInt(this.currentChapter);

			GameManager.gameResultSystem.treasure = null;
			// Chapters below 11 go to dialogue. From chapter 11 on, boss stages end the game or
			// show chapter clear, and other stages run the character onward.
			if(currentChapter < 11)
			{
				GameManager.gameResultSystem.Talk();
			}
			else if(MonsterData.stageType == MonsterData.StageType.Boss)
			{
				if(MonsterData.Type=="11" && !UserData.BossClear)	//스텔라 에피소드 패턴 클리어.	
				{
					GameManager.gameResultSystem.GameEnding();
				}
				else if(MonsterData.Type=="12") //이블레인 보스 클리어
				{
					GameManager.gameResultSystem.GameEnding();
				}
				else
				{
					Common.PopupCreate("Popup_ChapterClear");
				}
			}
			else
			{
				GameManager.gameResultSystem.StartCoroutine("CharacterRun");
			}

			// Physics is turned back on before the treasure returns to the Effect pool, so a
			// reused instance starts non-kinematic.
			treasure.GetComponent<Rigidbody2D>().isKinematic = false;
			PathologicalGames.PoolManager.Pools["Effect"].Despawn(treasure.transform);	
		}
	}
}
