/*
 * Declares hooks that tell an eviction strategy about cache reads, creations, additions and
 * evictions, plus queries for whether to evict and which key.
 */
namespace Dorlalix.P5.Utils
{
    /// <summary>
    /// Стратегия вытеснения значений из кэша
    /// </summary>
    public interface ICacheEvictionStrategy<Key, Value>
    {
        void OnGetExistingValue(Key key, Value value);
        void OnCreateValue(Key key, Value value);
        void OnEvict(Key key);
        void OnManualEvict(Key key);
        void OnAdd(Key key, Value value);
        bool ShouldEvict();
        Key FindEvict();
    }
}
