/*
 * Copies any sequence, in enumeration order, into a new ObservableCollection so bound lists can
 * follow later adds and removes; a null input returns null rather than an empty collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Phone.Marketplace;

namespace metrOWE.Helpers
{
    public static class CollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> enumerableList)
        {
            if (enumerableList != null)
            {
                var observableCollection = new ObservableCollection<T>();

                foreach (var item in enumerableList)
                {
                    observableCollection.Add(item);
                }

                return observableCollection;
            }

            return null;
        }
    }
}
