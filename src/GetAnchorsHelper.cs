/*
 * Reports the width and height of a serialized target's RectTransform and of the object named
 * Canvas, both as Vector2 in rect units.
 */
using UnityEngine;

public class GetAnchorsHelper : MonoBehaviour {
    [SerializeField]
    private GameObject target;

    public Vector2 TargetRect()
    {
        var rect = target.GetComponent<RectTransform>().rect;
        return new Vector2(rect.width, rect.height);
    }

    public Vector2 CanvasRect()
    {
        // GameObject.Find matches only an active object with exactly this name.
        var rect = GameObject.Find("Canvas").GetComponent<RectTransform>().rect;
        return new Vector2(rect.width, rect.height);
    }
}
