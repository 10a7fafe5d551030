/*
 * Extension methods that create children under a parent: new empty objects, objects carrying a
 * component, or prefab copies. Each child's local position, rotation and scale are reset to
 * identity, so it sits exactly on the parent. Also sets a layer down a whole hierarchy and builds
 * a slash-separated hierarchy path.
 */
using UnityEngine;

/// <summary>
/// ゲームオブジェクトをくっつける系
/// </summary>
public static class GameObjectExtensions
{
    public static GameObject AddChild(this GameObject self, string name = null)
    {
        var go = name == null ? new GameObject() : new GameObject(name);
        var trans = go.transform;
        // A null parent leaves the new object at the scene root, still with an identity local
        // transform.
        if (self != null)
            {
            trans.parent = self.transform;
            go.layer = self.layer;
            }
        trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.identity;
        trans.localScale = Vector3.one;
        return go;
    }

    public static T AddChild<T>(this GameObject self, string name = null) where T : Component
    {
        var go = self.AddChild(name);
        // Without a name, the child is named after the component type: AddChild<Camera>() gives a
        // child called Camera.
        if (name == null)
            go.name = Util.GetTypeName<T>();
        return go.AddComponent<T>();
    }

    public static GameObject AddChild(this GameObject self, GameObject prefab, string name = null, bool resetLayerFlag = false)
    {
        var go = Object.Instantiate(prefab);
        go.name = name == null ? prefab.name : name;
        // This reads self.layer before the null check below, so resetLayerFlag needs a non-null
        // parent. It extends the parent's layer to every descendant of the copy, while the copy's
        // own layer is set below in any case.
        if (resetLayerFlag)
            go.SetLayerRecursively(self.layer);
        var trans = go.transform;
        if (self != null)
            {
            trans.parent = self.transform;
            go.layer = self.layer;
            }
        trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.identity;
        trans.localScale = Vector3.one;
        return go;
    }

    /// <summary>
    /// Sets the layer on this object, then on each descendant, depth first.
    /// </summary>
    public static void SetLayerRecursively(this GameObject self, int layer)
    {
        self.layer = layer;
        foreach (Transform t in self.transform)
            SetLayerRecursively(t.gameObject, layer);
    }

    public static string GetPath(this GameObject self)
    {
        var sb = new System.Text.StringBuilder("/");
        sb.Append(self.name);
        // Walks up to the root, prepending each ancestor. For Hand under Arm under Root, the
        // result is /Root/Arm/Hand.
        while (self.transform.parent != null)
        {
            self = self.transform.parent.gameObject;
            sb.Insert(0, "/" + self.name);
        }
        return sb.ToString();
    }
}
