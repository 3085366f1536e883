using UnityEngine;

public class TestMode : MonoBehaviour
{
	public string type = "0";
	public int level = 1;

	public void MonsterInit()
	{
		// type is a stage code as in StageTypeDB: a TypeDB index, "b<boss>", "r" or "e".
		MonsterData.Type = type;
		MonsterData.Level = Lock.Encrypt(level.ToString());
	}
}
