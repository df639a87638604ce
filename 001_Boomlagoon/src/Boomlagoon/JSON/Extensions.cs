/*
 * Removes and returns a list's last element so a List can serve as a stack.
 */
using System.Collections.Generic;

namespace Boomlagoon.JSON
{
    public static class Extensions
    {
        public static T Pop<T>(this List<T> list)
        {
            T x = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            return x;
        }
    }

}
