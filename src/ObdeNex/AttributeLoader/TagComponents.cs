/*
 * Collection finder over all objects with a tag, defaulting the tag to the element type's full
 * name and optionally filtering by a name path.
 */
using UnityEngine;
using ObdeNex.AttributeLoader.Private;
using ObdeNex.AttributeLoader.Private.Tag;

namespace ObdeNex.AttributeLoader
{
    public class TagComponents : MultipleFinder
    {
        private string tagName;

        public TagComponents(string tagName = "", string gameObjectName = "")
        {
            this.tagName = tagName;
            this.InitializeMember(gameObjectName, false);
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
