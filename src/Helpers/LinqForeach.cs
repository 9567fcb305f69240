/*
 * A ForEach extension for any IEnumerable that calls the action on each element in enumeration
 * order. List<T> instances keep using their own ForEach.
 */
using System;
using System.Collections.Generic;

namespace Game.Helpers
{
    // allows foreach on iEnumerables
    // usage use IEnumerable
    public static class LinqForeach
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T element in source)
            {
                action(element);
            }
        }
    }
}
