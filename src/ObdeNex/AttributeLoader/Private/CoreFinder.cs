/*
 * Base attribute for the finders. Load stores the target MonoBehaviour, the member to fill and the
 * regex flag, then calls the virtual Load that SingleFinder or MultipleFinder overrides. It
 * exposes the member's type, writes the result back through the field or property, and matches
 * objects against a slash-separated name path from leaf to root. LoadObject and LoadObjects return
 * null here, so subclasses override whichever one their search uses.
 */
using UnityEngine;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ObdeNex.AttributeLoader.Private
{
    public class CoreFinder : System.Attribute
    {
        protected MonoBehaviour mono;
        protected string name = string.Empty;
        private FieldInfo fieldInfo;
        private PropertyInfo propertyInfo;
        protected bool includeInactive;
        protected bool regexFind;

        public CoreFinder() { }

        protected void InitializeMember(string name, bool includeInactive)
        {
            this.name = name;
            this.includeInactive = includeInactive;
        }
        protected virtual Object LoadObject(System.Type type)
        {
            return null;
        }
        protected virtual Object[] LoadObjects(System.Type type)
        {
            return null;
        }

        protected virtual void Load() { }

        /// <summary>
        /// This must run before any other member is used, since InfoType, SetValue and IsMatch read
        /// the state it sets.
        /// </summary>
        public void Load(MonoBehaviour mono, bool regexFind, FieldInfo fieldInfo, PropertyInfo propertyInfo)
        {
            this.mono = mono;
            this.regexFind = regexFind;
            this.fieldInfo = fieldInfo;
            this.propertyInfo = propertyInfo;

            Load();
        }

        protected System.Type InfoType
        {
            get
            {
                // A field takes precedence. When fieldInfo is null, propertyInfo must be set,
                // otherwise this throws.
                return this.fieldInfo == null
                    ? this.propertyInfo.PropertyType
                    : this.fieldInfo.FieldType;
            }
        }

        protected bool IsArray
        {
            get
            {
                return InfoType.IsArray;
            }
        }

        protected System.Type ElementType
        {
            get
            {
                return InfoType.GetElementType();
            }
        }

        protected bool IsGenericType
        {
            get
            {
                return InfoType.IsGenericType;
            }
        }

        protected System.Type[] GenericArguments
        {
            get
            {
                return InfoType.GetGenericArguments();
            }
        }

        protected string AssemblyQualifiedName
        {
            get
            {
                return InfoType.AssemblyQualifiedName;
            }
        }

        protected void SetValue(object obj, object value)
        {
            if (this.fieldInfo != null)
            {
                this.fieldInfo.SetValue(obj, value);
            }
            else
            {
                this.propertyInfo.SetValue(obj, value, null);
            }
        }

        private bool Compare(string transformName, string leafName)
        {
            if (this.regexFind)
            {
                // Regex.IsMatch is unanchored, so a leaf pattern such as Btn also matches a
                // transform named OkBtn.
                return Regex.IsMatch(transformName, leafName);
            }
            else
            {
                return transformName == leafName;
            }
        }

        private bool IsMatch(Transform transform, string path)
        {
            // Worked example: path A/B/C gives leaf C and remain 5 - 2 = 3, so once C matches, the
            // parent is checked against A/B. Path C gives remain -1 and matches on the leaf alone.
            string leaf = path.Substring(path.LastIndexOf('/') + 1);
            if (Compare(transform.name, leaf))
            {
                int remain = path.Length - (leaf.Length + 1);
                // A leading slash, as in /C, gives remain 0, so it does not require the transform
                // to be a root.
                if (remain > 0)
                {
                    if (transform.parent == null)
                    {
                        return false;
                    }
                    else
                    {
                        return IsMatch(transform.parent, path.Substring(0, remain));
                    }
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only Components and GameObjects have a transform to match; any other Object type throws.
        /// </summary>
        protected bool IsMatch(Object obj)
        {
            if (obj is Component)
            {
                return IsMatch(((Component)obj).transform, this.name);
            }
            else if (obj is GameObject)
            {
                return IsMatch(((GameObject)obj).transform, this.name);
            }

            throw new System.NotSupportedException("Component or GameObject is supported");
        }
    }
}
