/*
 * Stretches the referenced RectTransform over its whole parent on Start: anchors at both corners,
 * centred pivot, and zero size offset.
 */
using UnityEngine;

public class AnchorHelper : MonoBehaviour
{
	[SerializeField]
	RectTransform Rect;

	void Start()
	{
		this.Rect.anchorMin 	= new Vector2(0.0f,0.0f);
		this.Rect.anchorMax 	= new Vector2(1.0f, 1.0f);
		this.Rect.pivot 		= new Vector2 (0.5f, 0.5f);
		this.Rect.sizeDelta 	= new Vector2(0.0f, 0.0f);
	}
}
