/*
 * Collection finder that fills a member with the components, or GameObjects, found from this
 * object upward through the Parent extension. It can include inactive objects and filter by a name
 * path.
 */
using UnityEngine;
using ObdeNex.AttributeLoader.Private;
using ObdeNex.AttributeLoader.Private.Parent;


namespace ObdeNex.AttributeLoader
{
    public class ParentComponents : MultipleFinder
    {
        public ParentComponents(bool includeInactive = false)
        {
            this.InitializeMember(string.Empty, includeInactive);
        }

        public ParentComponents(string gameObjectName, bool includeInactive = false)
        {
            this.InitializeMember(gameObjectName, includeInactive);
        }

        protected override Object[] LoadObjects(System.Type type)
        {
            return this.LoadObjects(this.mono, this.includeInactive, type);
        }
    }
}
