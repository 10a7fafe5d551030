using UnityEngine;

namespace ObdeNex.AttributeLoader
{
    /// <summary>
    /// Fills the fields marked with a finder attribute (CurrentComponent, ChildComponent, ...) in
    /// Awake. A subclass that needs its own Awake overrides it and calls base.Awake() first.
    /// </summary>
    public class AttributeLoaderBaseBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
            AttributeLoader.Load(this, false);
        }
    }
}
