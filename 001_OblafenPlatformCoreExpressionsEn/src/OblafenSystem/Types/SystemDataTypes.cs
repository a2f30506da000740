using System;
using System.Collections.Generic;

namespace Oblafen.Platform.Core.OblafenSystem.Types
{
    /// <summary>
    /// The data types the platform stores and exchanges, and the rules that go with them. A
    /// nullable type stands for its underlying type.
    /// </summary>
    public static class SystemDataTypes
    {
        private static readonly HashSet<Type> _supportedTypes = new HashSet<Type>
        {
            typeof(bool),
            typeof(byte),
            typeof(sbyte),
            typeof(char),
            typeof(short),
            typeof(ushort),
            typeof(int),
            typeof(uint),
            typeof(long),
            typeof(ulong),
            typeof(float),
            typeof(double),
            typeof(decimal),
            typeof(string),
            typeof(DateTime),
            typeof(TimeSpan),
            typeof(Guid),
            typeof(object)
        };

        /// <summary>
        /// Nullable&lt;T&gt; gives T; any other type is returned unchanged.
        /// </summary>
        public static Type GetUnderlyingType(Type type)
        {
            if (type == null)
            {
                return null;
            }
            return Nullable.GetUnderlyingType(type) ?? type;
        }

        public static bool IsSupportedType(Type type)
        {
            return type != null && _supportedTypes.Contains(GetUnderlyingType(type));
        }

        /// <summary>
        /// A value type that is not nullable starts at its zero value; nullable and reference types
        /// start at null.
        /// </summary>
        public static object GetDefaultValue(Type type)
        {
            if (type == null || !type.IsValueType || Nullable.GetUnderlyingType(type) != null)
            {
                return null;
            }
            return Activator.CreateInstance(type);
        }
    }
}
