/*
 * A finder attribute that fills one member from this object's children: a GameObject member gets
 * the first direct child, and any other type gets the first match Unity finds. LoadObjects hands
 * the array search to ChildExtensions.
 */
using UnityEngine;
using ObdeNex.AttributeLoader.Private;
using ObdeNex.AttributeLoader.Private.Child;

namespace ObdeNex.AttributeLoader
{
    public class ChildComponent : SingleFinder
    {
        /// <summary>
        /// shortcut for GetComponentInChildren
        /// </summary>
        public ChildComponent(bool includeInactive = false)
        {
            this.InitializeMember(string.Empty, includeInactive);
        }

        /// <summary>
        /// shortcut for GetComponentsInChildren
        /// </summary>
        public ChildComponent(string gameObjectName, bool includeInactive = false)
        {
            this.InitializeMember(gameObjectName, includeInactive);
        }

        protected override Object LoadObject(System.Type type)
        {
            if (type == typeof(GameObject))
            {
                // Only the first direct child is taken, never a deeper descendant, and a childless
                // object gives null.
                return this.mono.transform.childCount == 0 ? null : this.mono.transform.GetChild(0).gameObject;
            }
            // Unity checks this object itself before its children, and this overload skips
            // inactive children.
            return this.mono.GetComponentInChildren(type);
        }

        protected override Object[] LoadObjects(System.Type type)
        {
            return this.LoadObjects(this.mono, this.includeInactive, type);
        }
    }
}
