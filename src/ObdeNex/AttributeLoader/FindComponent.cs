/*
 * Single finder that resolves a member from the scene object with a given name. It returns the
 * GameObject itself when the member is a GameObject, and otherwise the component of the member's
 * type on it. A missing component logs a warning and yields null, as does a missing object.
 */
using UnityEngine;
using ObdeNex.AttributeLoader.Private;

namespace ObdeNex.AttributeLoader
{
    public class FindComponent : SingleFinder
    {
        private string gameObjectName;

        public FindComponent(string gameObjectName)
        {
            this.gameObjectName = gameObjectName;
        }
        protected override Object LoadObject(System.Type type)
        {
            var go = GameObject.Find(this.gameObjectName);
            if (go != null)
            {
                if (type == typeof(GameObject))
                {
                    return go;
                }

                var ret = go.GetComponent(type);
                if (ret)
                {
                    return ret;
                }

                Debug.LogWarning(string.Format("Don't contain component. GameObject Name: {0} Component Type: {1} ",
                                                go.name, type));
            }

            return null;
        }
    }
}
