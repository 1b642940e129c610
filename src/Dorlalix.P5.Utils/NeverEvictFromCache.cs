namespace Dorlalix.P5.Utils
{
    /// <summary>
    /// Стратегия кеша: никогда ничего не выбрасывать из кеша
    /// </summary>
    /// <typeparam name="Key">Ключ.</typeparam>
    /// <typeparam name="Value">Значение.</typeparam>
    public sealed class NeverEvictFromCache<Key, Value> : ICacheEvictionStrategy<Key, Value>
    {
        /// <summary>
        /// Keeps no usage state, so all notifications are ignored.
        /// </summary>
        public void OnGetExistingValue(Key key, Value value) { }

        public void OnCreateValue(Key key, Value value) { }

        public void OnEvict(Key key) { }

        public void OnManualEvict(Key key) { }

        public void OnAdd(Key key, Value value) { }

        /// <summary>
        /// Always false, so this strategy never asks the cache to evict.
        /// </summary>
        public bool ShouldEvict()
        {
            return false;
        }

        /// <summary>
        /// No entries are tracked, so there is nothing to pick and default(Key) is returned.
        /// </summary>
        public Key FindEvict()
        {
            return default(Key);
        }
    }
}
