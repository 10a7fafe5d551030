/*
 * Single finder that takes a GameObject or component from an object with a tag, defaulting the tag
 * to the member type's full name. Without a name path it uses LoadObject, which finds one tagged
 * object. With a name path, SingleFinder filters all tagged objects through LoadObjects.
 */
using UnityEngine;
using ObdeNex.AttributeLoader.Private;
using ObdeNex.AttributeLoader.Private.Tag;

namespace ObdeNex.AttributeLoader
{
    public class TagComponent : SingleFinder
    {
        private string tagName;

        public TagComponent(string tagName = "", string gameObjectName = "")
        {
            this.tagName = tagName;
            this.InitializeMember(gameObjectName, false);
        }

        protected override Object LoadObject(System.Type type)
        {
            if (string.IsNullOrEmpty(this.tagName))
            {
                // For a member of type UnityEngine.UI.Button the tag becomes
                // UnityEngine.UI.Button. The tag is stored, so later calls on this instance reuse
                // it.
                this.tagName = type.ToString();
            }

            var go = GameObject.FindGameObjectWithTag(this.tagName);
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

        protected override Object[] LoadObjects(System.Type type)
        {
            if (string.IsNullOrEmpty(this.tagName))
            {
                this.tagName = type.ToString();
            }
            return this.LoadObjects(type, this.tagName);
        }
    }
}
