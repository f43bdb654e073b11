/*
 * Extension helpers: ToKey renders a Guid as lowercase text, and AddRange adds items to an
 * ObservableCollection one at a time, raising one change notification per item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace TorleMex.Mobile.Shared
{
    public static class TorleMexExtensions
    {
        public static string ToKey(this Guid key)
        {
            return key.ToString().ToLower();
        }

        public static void AddRange<T>(this ObservableCollection<T> o, IEnumerable<T> items)
        {
            foreach (var i in items)
            {
                o.Add(i);
            }
        }
    }
}
