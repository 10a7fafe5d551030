/*
 * Single finder that looks upward through the hierarchy for either a component or a GameObject.
 * With neither a name nor includeInactive, SingleFinder calls LoadObject. With either one, it
 * takes the first match from LoadObjects, which the Parent extension supplies by walking from this
 * object upward.
 */
using UnityEngine;
using ObdeNex.AttributeLoader.Private;
using ObdeNex.AttributeLoader.Private.Parent;

namespace ObdeNex.AttributeLoader
{
    public class ParentComponent : SingleFinder
    {
        /// <summary>
        /// shortcut for GetComponentInParent
        /// </summary>
        public ParentComponent(bool includeInactive = false)
        {
            this.InitializeMember(string.Empty, includeInactive);
        }

        /// <summary>
        /// shortcut for GetComponentsInParent
        /// </summary>
        public ParentComponent(string gameObjectName, bool includeInactive = false)
        {
            this.InitializeMember(gameObjectName, includeInactive);
        }

        protected override Object LoadObject(System.Type type)
        {
            if (type == typeof(GameObject))
            {
                // For a GameObject member, the result is the direct parent, or null at the
                // hierarchy root.
                return this.mono.transform.parent == null ? null : this.mono.transform.parent.gameObject;
            }
            return this.mono.GetComponentInParent(type);
        }

        protected override Object[] LoadObjects(System.Type type)
        {
            // This resolves to the ParentExtensions extension method, because the instance
            // overload takes only a Type.
            return this.LoadObjects(this.mono, this.includeInactive, type);
        }
    }
}
