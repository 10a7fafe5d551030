/*
 * Collects objects that carry a tag. For a GameObject type it returns the tagged GameObjects
 * themselves; for a component type, it returns the matching component on each tagged object that
 * has one. Objects lacking the component are dropped with a warning, so the result can be shorter
 * than the tagged set.
 */
using System.Linq;
using UnityEngine;
using ObdeNex.AttributeLoader.Private;

namespace ObdeNex.AttributeLoader.Private.Tag
{
    public static class TagComponentsExtensions
    {
        public static Object[] LoadObjects(this CoreFinder coreFinder, System.Type type, string tagName)
        {
            if (type == typeof(GameObject))
            {
                return GameObject.FindGameObjectsWithTag(tagName);
            }

            return GameObject.FindGameObjectsWithTag(tagName)
                        .Where((go) =>
                        {
                            var c = go.GetComponent(type);
                            // The component is fetched twice: once here to filter, and once in
                            // Select to return it.
                            if (c != null)
                            {
                                return true;
                            }

                            Debug.LogWarning(string.Format("Don't contain component. GameObject Name: {0} Component Type: {1} ",
                                                            go.name, type));
                            return false;
                        })
                        .Select((go) => go.GetComponent(type))
                        .ToArray();
        }
    }
}
