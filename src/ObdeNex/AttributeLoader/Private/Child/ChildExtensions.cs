/*
 * The shared array search of the child finders: every match of the given type in the object and
 * its descendants.
 */
using System.Linq;
using UnityEngine;
using ObdeNex.AttributeLoader.Private;

namespace ObdeNex.AttributeLoader.Private.Child
{
    public static class ChildExtensions
    {
        public static Object[] LoadObjects(this CoreFinder core, MonoBehaviour mono,
                                            bool includeInactive, System.Type type)
        {
            if (type == typeof(GameObject))
            {
                // GameObject is not a component, so it is reached through each Transform; mono's
                // own GameObject comes first.
                return mono.GetComponentsInChildren<Transform>(includeInactive)
                            .Select((t) => t.gameObject)
                            .ToArray();
            }
            return mono.GetComponentsInChildren(type, includeInactive);
        }
    }
}
