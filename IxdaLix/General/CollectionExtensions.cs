using System.Collections.Generic;

namespace IxdaLix.General
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the items one by one, so an observable collection reports each of them.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
                collection.Add(item);
        }
    }
}
