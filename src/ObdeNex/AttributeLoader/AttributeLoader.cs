using System.Reflection;
using UnityEngine;
using ObdeNex.AttributeLoader.Private;

namespace ObdeNex.AttributeLoader
{
    public static class AttributeLoader
    {
        // 基底クラスのprivateも拾うため、型ごとに宣言されたメンバーだけを見る
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public
                                         | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Runs every finder attribute on the fields and settable properties of mono, its base
        /// classes included. regexFind makes the finders match their gameObjectName path as
        /// regular expressions; a member marked [RegexFind] does so on its own.
        /// </summary>
        public static void Load(MonoBehaviour mono, bool regexFind)
        {
            for (var type = mono.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(Flags))
                {
                    bool regex = regexFind || field.IsDefined(typeof(RegexFind), true);
                    foreach (CoreFinder finder in field.GetCustomAttributes(typeof(CoreFinder), true))
                    {
                        finder.Load(mono, regex, field, null);
                    }
                }

                foreach (var property in type.GetProperties(Flags))
                {
                    if (property.GetSetMethod(true) == null)
                    {
                        continue;
                    }
                    bool regex = regexFind || property.IsDefined(typeof(RegexFind), true);
                    foreach (CoreFinder finder in property.GetCustomAttributes(typeof(CoreFinder), true))
                    {
                        finder.Load(mono, regex, null, property);
                    }
                }
            }
        }
    }
}
