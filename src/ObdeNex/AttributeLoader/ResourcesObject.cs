/*
 * Single finder that loads one asset of the member's type from a path under a Resources folder,
 * and yields null when nothing is found.
 */
using UnityEngine;
using ObdeNex.AttributeLoader.Private;

namespace ObdeNex.AttributeLoader
{
    public class ResourcesObject : SingleFinder
    {
        private string path;

        public ResourcesObject(string path)
        {
            this.path = path;
        }
        protected override Object LoadObject(System.Type type)
        {
            return Resources.Load(this.path, type);
        }
    }
}
