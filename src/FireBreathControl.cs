/*
 * Keeps a fire breath on its parent's position and destroys it after two seconds, or as soon as
 * the parent is gone.
 */
using UnityEngine;

public class FireBreathControl : MonoBehaviour
{
	public Transform parent;

	void Start()
	{
		Invoke("Remove", 2f);
	}

	void Update()
	{
		if (parent)
		{
			transform.position = parent.position;
		}
		else
		{
			Remove();
		}
	}

	void Remove()
	{
		Destroy(gameObject);
	}
}
