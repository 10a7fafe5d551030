/*
 * A finder attribute that fills a member with every match among this object and its children,
 * through the shared ChildExtensions search, optionally including inactive objects.
 */
using UnityEngine;
using ObdeNex.AttributeLoader.Private;
using ObdeNex.AttributeLoader.Private.Child;


namespace ObdeNex.AttributeLoader
{
    public class ChildComponents : MultipleFinder
    {
        public ChildComponents(bool includeInactive = false)
        {
            this.InitializeMember(string.Empty, includeInactive);
        }

        public ChildComponents(string gameObjectName, bool includeInactive = false)
        {
            this.InitializeMember(gameObjectName, includeInactive);
        }

        protected override Object[] LoadObjects(System.Type type)
        {
            return this.LoadObjects(this.mono, this.includeInactive, type);
        }
    }
}
