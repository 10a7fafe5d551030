/*
 * Attribute-style finder that resolves a member to a component on the same GameObject, optionally
 * adding one when none exists. It never sets a search name or includeInactive, so SingleFinder
 * always goes through LoadObject.
 */
using UnityEngine;
using ObdeNex.AttributeLoader.Private;

namespace ObdeNex.AttributeLoader
{
    public class CurrentComponent : SingleFinder
    {
        public CurrentComponent() : base()
        {
            this.addIfNotExists = false;
        }
        bool addIfNotExists;

        public CurrentComponent(bool addIfNotExists)
        {
            this.addIfNotExists = addIfNotExists;
        }
        protected override Object LoadObject(System.Type type)
        {
            var obj = this.mono.GetComponent(type);
            if (obj == null && this.addIfNotExists)
            {
                return this.mono.gameObject.AddComponent(type);
            }
            return obj;
        }
    }
}
