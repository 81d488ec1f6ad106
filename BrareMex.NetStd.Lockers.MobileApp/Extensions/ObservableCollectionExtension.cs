/*
 * Keeps a bound ObservableCollection in step with a fresh list keyed by Id, then makes bound views
 * refresh by raising a Reset change through reflection. Replace makes callers take turns on the
 * shared static Locker. CollectionChange raises the same Reset without touching the items or
 * taking the lock.
 */
using Adviser.NetStd.Library.Utilities;

using BrareMex.NetStd.Lockers.MobileApp.Models.Core;

using System.Collections.ObjectModel;
using System.Reflection;

namespace BrareMex.NetStd.Lockers.MobileApp.Extensions;

public static class ObservableCollectionExtension
{

    public static object Locker = new object();

    public static void Replace<T>(this ObservableCollection<T> collection, List<T> data, string orderBy = "Id")
        where T : AbstractDataModel
    {
        if (data == null) return;
        lock (Locker)
        {
            if (collection is null) return;
            // Example: collection Ids {1,2} and data Ids {2,3}. Item 2 is updated in place by
            // copying values onto the existing instance, 3 is added, and 1 is removed below.
            foreach (var newData in data)
            {
                var ret = collection.FirstOrDefault(d => d.Id == newData.Id);
                if (ret == null)
                {
                    collection.Add(newData);
                } else
                {
                    MapperUtility<T, T>.Map(newData, ret, null);
                }
            }
            collection.Where(c => !data.Any(d => d.Id == c.Id)).ToList().ForEach(c =>
            {
                collection.Remove(c);
            });
            // Invokes the first method whose name contains OnCollectionChanged with a Reset
            // argument, so listeners redraw the whole list.
            collection.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).FirstOrDefault(c => c.Name.Contains("OnCollectionChanged")).Invoke(collection, new object[] { new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset) });
        }
    }
    public static void CollectionChange<T>(this ObservableCollection<T> collection) where T : AbstractDataModel
    {
        if (collection is null) return;
        collection.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).FirstOrDefault(c => c.Name.Contains("OnCollectionChanged")).Invoke(collection, new object[] { new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset) });
    }
}
