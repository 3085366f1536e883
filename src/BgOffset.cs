using UnityEngine;

public class BgOffset : MonoBehaviour {

	public float speed = 0.2f;
	private float offset = 0f;

	// Update is called once per frame
	void Update () 
	{
		offset += Time.deltaTime * speed;
		// Wrapping with % 1 keeps the offset between 0 and 1 for the repeating texture; the
		// running offset keeps growing.
		GetComponent<Renderer>().material.mainTextureOffset = new Vector2(offset % 1f, 0);
	}
}
