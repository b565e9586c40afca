/*
 * Wraps a list of objects in a new ObservableCollection, which copies the list's current items.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LORVOTIA.WPF.Helpers
{
    public class CollectionHelper
    {
        public static ObservableCollection<object> ListToObservable(List<object> list)
        {
            return new ObservableCollection<object>(list);
        }
    }
}
