/*
 * Collects objects from a MonoBehaviour's own GameObject up through its ancestors. For a
 * GameObject type it maps each Transform on that path to its GameObject; otherwise it returns
 * components of the given type. includeInactive decides whether inactive objects count.
 */
using System.Linq;
using UnityEngine;
using ObdeNex.AttributeLoader.Private;

namespace ObdeNex.AttributeLoader.Private.Parent
{
    public static class ParentExtensions
    {
        public static Object[] LoadObjects(this CoreFinder core, MonoBehaviour mono,
                                            bool includeInactive, System.Type type)
        {
            if (type == typeof(GameObject))
            {
                return mono.GetComponentsInParent<Transform>(includeInactive)
                            .Select((t) => t.gameObject)
                            .ToArray();
            }
            return mono.GetComponentsInParent(type, includeInactive);
        }
    }
}
