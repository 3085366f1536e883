// Stand-in for 2D Toolkit: a sprite that holds its colour.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	public Color color = Color.white;
}
