using System;
using System.Collections.Generic;

namespace LansaRio.Serialization
{
    /// <summary>
    /// Extension methods for enumerations
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// Executes the given action for each element of the enumeration
        /// </summary>
        /// <typeparam name="T">The type of the elements.</typeparam>
        /// <param name="ie">The enumeration.</param>
        /// <param name="action">The action to execute for each element.</param>
        public static void ForEach<T>(this IEnumerable<T> ie, Action<T> action)
        {
            // Runs eagerly, in enumeration order. On a List<T>, the instance method
            // List<T>.ForEach takes precedence over this extension.
            foreach (T item in ie)
            {
                action.Invoke(item);
            }
        }
    }
}
