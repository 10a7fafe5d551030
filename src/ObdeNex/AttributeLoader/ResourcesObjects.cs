/*
 * Collection finder that loads every asset of the element type at a path under a Resources folder.
 */
using UnityEngine;
using ObdeNex.AttributeLoader.Private;

namespace ObdeNex.AttributeLoader
{
    public class ResourcesObjects : MultipleFinder
    {
        private string path;

        public ResourcesObjects(string path)
        {
            this.path = path;
        }

        protected override Object[] LoadObjects(System.Type type)
        {
            return Resources.LoadAll(this.path, type);
        }
    }
}
