/*
 * Parameterless attribute with no members; it acts only by being present.
 */
using UnityEngine;
using ObdeNex.AttributeLoader;

namespace ObdeNex.AttributeLoader
{
    public class RegexFind : System.Attribute
    {
		public RegexFind(){}
    }
}
