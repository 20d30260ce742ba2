using System;
using System.Reflection;

namespace TWS_Interfaces
{
    public static class CTools
    {
        /// <summary>
        /// A new TTo with each public property that TFrom has under the same name copied over.
        /// The copy is shallow: objects held by the properties are shared.
        /// </summary>
        public static TTo CopyObject<TFrom, TTo>(TFrom source) where TTo : new()
        {
            TTo copy = new TTo();
            foreach (PropertyInfo to in typeof(TTo).GetProperties())
            {
                PropertyInfo from = typeof(TFrom).GetProperty(to.Name);
                if (from != null && from.CanRead && to.CanWrite && to.PropertyType.IsAssignableFrom(from.PropertyType))
                    to.SetValue(copy, from.GetValue(source));
            }
            return copy;
        }
    }
}
