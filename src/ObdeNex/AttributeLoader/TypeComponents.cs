/*
 * Collection finder that gathers every loaded object of the element type, optionally filtered by a
 * name path.
 */
using UnityEngine;
using ObdeNex.AttributeLoader.Private;

namespace ObdeNex.AttributeLoader
{
    public class TypeComponents : MultipleFinder
    {
        public TypeComponents(string gameObjectName = "")
        {
            this.InitializeMember(gameObjectName, false);
        }

        protected override Object[] LoadObjects(System.Type type)
        {
            return Object.FindObjectsOfType(type);
        }
    }
}
