/*
 * Collection finder that gathers every component of the element type on the same GameObject.
 */
using UnityEngine;
using ObdeNex.AttributeLoader.Private;

namespace ObdeNex.AttributeLoader
{
    public class CurrentComponents : MultipleFinder
    {
        protected override Object[] LoadObjects(System.Type type)
        {
            return this.mono.GetComponents(type);
        }
    }
}
