/*
 * Sorts an ObservableCollection in place by clearing it and re-adding the items in key order.
 * Items with equal keys keep their relative order because OrderBy and OrderByDescending are
 * stable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace StudioMobile.Helpers
{
    public static class ObservableCollection 
    {
        public static void Sort<TSource, TKey>(this ObservableCollection<TSource> source, Func<TSource, TKey> keySelector, bool isAscending = true)
        {
            if (isAscending)
            {
                // ToList takes the sorted copy before Clear runs; without it the lazy query would
                // read from the already emptied collection.
                List<TSource> sortedList = source.OrderBy(keySelector).ToList();
                source.Clear();
                foreach (var sortedItem in sortedList)
                    source.Add(sortedItem);
            }
            else
            {
                List<TSource> sortedList = source.OrderByDescending(keySelector).ToList();
                source.Clear();
                foreach (var sortedItem in sortedList)
                    source.Add(sortedItem);
            }
        }
    }
}
