/*
 * Fills a single-valued member with one object from its subclass. With neither a name path nor
 * includeInactive, it uses LoadObject. With includeInactive, it takes the first LoadObjects
 * result. With a name path, it takes the first LoadObjects result whose transform path matches, or
 * null if none does.
 */
using System.Linq;

using UnityEngine;

namespace ObdeNex.AttributeLoader.Private
{
    public class SingleFinder : CoreFinder
    {
        public SingleFinder() : base() { }

        protected override void Load()
        {
            if (string.IsNullOrEmpty(this.name))
            {
                if (this.includeInactive)
                {
                    this.SetValue(this.mono, this.LoadObjects(this.InfoType).FirstOrDefault());
                }
                else
                {
                    this.SetValue(this.mono, this.LoadObject(this.InfoType));
                }
            }
            else
            {
                var result = this.LoadObjects(this.InfoType)
                                .Where(one => this.IsMatch(one))
                                .FirstOrDefault();

                this.SetValue(this.mono, result);
            }
        }
    }
}
