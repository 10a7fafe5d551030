/*
 * Fills an array, list or string-keyed dictionary member with every object its subclass's
 * LoadObjects returns, optionally filtered by the name path. Load runs three steps in order.
 * GetFindType works out the element type from the member's type, GetObjects collects matches into
 * result, and SetValue builds a container of the member's type and assigns it to the
 * MonoBehaviour.
 */
using System.Linq;

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace ObdeNex.AttributeLoader.Private
{
    public class MultipleFinder : CoreFinder
    {
        public MultipleFinder() : base() { }

        private System.Type type;
        private System.Type[] types;

        private System.Type nestType;
        private System.Type[] nestTypes;

        IEnumerable<Object> result;

        private void GetFindType()
        {
            if (this.IsArray)
            {
                this.type = this.ElementType;
            }
            else if (this.IsGenericType)
            {
                // The member's type is instantiated to test it against IList and IDictionary, so
                // it needs a public parameterless constructor.
                var instance = Activator.CreateInstance(System.Type.GetType(this.AssemblyQualifiedName));
                this.types = this.GenericArguments;

                if (instance is IList)
                {
                    // For example, List<Button> searches for Button.
                    this.type = this.types[0];
                }
                else if (instance is IDictionary)
                {
                    if (this.types[0] == typeof(string))
                    {
                        // Dictionary<string, List<Button>> searches for Button and sets nestTypes,
                        // so values are grouped in lists. Dictionary<string, Button> searches for
                        // Button directly. Any other key type leaves type null.
                        if (this.types[1].IsGenericType)
                        {
                            this.nestType = Type.GetType(this.types[1].AssemblyQualifiedName);
                            if (Activator.CreateInstance(this.nestType) is IList)
                            {
                                this.nestTypes = this.nestType.GetGenericArguments();
                                if (this.nestTypes.Length < 2)
                                {
                                    this.type = this.nestTypes[0];
                                }
                            }
                        }
                        else
                        {
                            this.type = this.types[1];
                        }
                    }
                }
            }

            if (this.type == null)
            {
                throw new System.NotSupportedException("Array or IList is supported");
            }
        }

        private void GetObjects()
        {
            if (string.IsNullOrEmpty(this.name))
            {
                this.result = this.LoadObjects(this.type);
            }
            else
            {
                // Where is deferred, so IsMatch runs again each time result is enumerated.
                this.result = this.LoadObjects(this.type).Where(one => this.IsMatch(one));
            }
        }

        private void SetValue()
        {
            if (this.IsArray)
            {
                // Array.Copy casts each Object into the typed array, which a Button[] member needs
                // in place of Object[].
                Array dest = Array.CreateInstance(this.type, this.result.Count());
                System.Array.Copy(this.result.ToArray(), dest, dest.Length);

                this.SetValue(this.mono, dest);
            }
            else
            {
                var instance = Activator.CreateInstance(System.Type.GetType(this.AssemblyQualifiedName));
                if (instance is IList)
                {
                    IList list = (IList)instance;
                    foreach (var one in this.result)
                    {
                        list.Add(one);
                    }
                    this.SetValue(this.mono, list);
                }
                else if (instance is IDictionary)
                {
                    IDictionary dict = (IDictionary)instance;

                    if (this.nestTypes != null)
                    {
                        foreach (var one in this.result)
                        {
                            IList list;
                            // Objects are grouped by GameObject name, so two objects named Item
                            // both land in the list at dict["Item"].
                            if (dict.Contains(one.name))
                            {
                                list = (IList)dict[one.name];
                            }
                            else
                            {
                                list = (IList)Activator.CreateInstance(System.Type.GetType(this.types[1].AssemblyQualifiedName));
                                dict.Add(one.name, list);
                            }
                            list.Add(one);
                        }
                    }
                    else
                    {
                        foreach (var one in this.result)
                        {
                            // Indexer assignment overwrites, so with duplicate names the last
                            // object enumerated wins.
                            dict[one.name] = one;
                        }
                    }
                    this.SetValue(this.mono, dict);
                }
            }
        }

        protected override void Load()
        {
            // The order matters: GetObjects needs type from GetFindType, and SetValue needs result
            // from GetObjects.
            this.GetFindType();
            this.GetObjects();
            this.SetValue();
        }
    }
}
