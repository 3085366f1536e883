/*
 * Holds the dialogue text, speaker name and boss name labels.
 */
using UnityEngine;

public	class	TalkControl : MonoBehaviour
{
	public	UILabel t_talk;
	public	UILabel t_name;

	public	UILabel t_bossname;
}
