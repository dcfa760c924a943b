namespace Tallenex.CollectionExtensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The first item of each key, lazily, in source order.
        /// </summary>
        public static IEnumerable<T> DistinctByExt<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            return source.DistinctBy(keySelector);
        }

        public static IEnumerable<T> DistinctByExt<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector, IEqualityComparer<TKey> comparer)
        {
            return source.DistinctBy(keySelector, comparer);
        }
    }
}
