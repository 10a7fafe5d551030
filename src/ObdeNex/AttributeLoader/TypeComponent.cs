/*
 * Single finder that takes an object of the member's type from the loaded scene. With a name path,
 * SingleFinder filters all such objects instead.
 */
using UnityEngine;
using ObdeNex.AttributeLoader.Private;

namespace ObdeNex.AttributeLoader
{
    public class TypeComponent : SingleFinder
    {
        public TypeComponent(string gameObjectName = "")
        {
            this.InitializeMember(gameObjectName, false);
        }
        protected override Object LoadObject(System.Type type)
        {
            return Object.FindObjectOfType(type);
        }

        protected override Object[] LoadObjects(System.Type type)
        {
            return Object.FindObjectsOfType(type);
        }
    }
}
