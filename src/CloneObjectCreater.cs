/*
 * Instantiates a prefab under a parent and resets the clone's local scale, position and UI
 * anchored position, so it sits at the parent's origin.
 */
using UnityEngine;

public class CloneObjectCreater : MonoBehaviour
{
    public GameObject Create(UnityEngine.Object target, Transform parent)
    {
        if (target == null)
        {
            Debug.LogWarning("prefab is null");
            return null;
        }
        // target must be a GameObject prefab, because the as-cast makes clone null for any other
        // Object type.
        var clone = UnityEngine.Object.Instantiate(target) as GameObject;
        clone.transform.SetParent(parent);
        init(clone);
        return clone;
    }
	
	private void init(GameObject target)
    {
        target.transform.localScale = Vector3.one;
        target.transform.localPosition = Vector3.zero;
		
        if (target.GetComponent<RectTransform>() != null)
        {
            target.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        }
    }
	
}
