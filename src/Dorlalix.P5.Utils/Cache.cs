namespace Dorlalix.P5.Utils
{
    /// <summary>
    /// Простой кеш.
    /// </summary>
    /// <typeparam name="Key">Ключ.</typeparam>
    /// <typeparam name="Value">Значение.</typeparam>
    /// <remarks>
    /// Пока что из эфективных вариантов кеширования есть только стратегия для никогда ничего не выбрасывать из кеша.
    /// </remarks>
    public class Cache<Key, Value>
    {
        /// <summary>
        /// Делегат для создания значения.
        /// </summary>
        /// <param name="key">Ключ, по которму можно создать.</param>
        /// <returns>Созданное значение.</returns>
        public delegate Value ValueCreator(Key key);

        /// <summary>
        /// Фабрика, которая создаёт значение. Должна быть установлена до начала первого использования класса.
        /// </summary>
        protected ValueCreator valueCreator;
        /// <summary>
        /// Данные кеша.
        /// </summary>
        private System.Collections.Generic.Dictionary<Key, Value> entries = new System.Collections.Generic.Dictionary<Key, Value>();
        /// <summary>
        /// Стратегия извлечения и добавления значений. По умолчанию <see cref="NeverEvictFromCache"/>.
        /// </summary>
        private ICacheEvictionStrategy<Key, Value> evictionStrategy = new NeverEvictFromCache<Key, Value>();

        /// <summary>
        /// Создаёт экземпляр класса.
        /// </summary>
        public Cache() { }

        /// <summary>
        /// Создаёт экземпляр класса.
        /// </summary>
        /// <param name="valueCreator">Фабрика, которая создаёт значение.</param>
        public Cache(ValueCreator valueCreator)
        {
            // May be null here. A subclass must then assign valueCreator before the first Get, or
            // Get fails when it calls the creator.
            this.valueCreator = valueCreator;
        }

        /// <summary>
        /// Создаёт экземпляр класса.
        /// </summary>
        /// <param name="valueCreator">Фабрика, которая создаёт значение.</param>
        /// <param name="evictionStrategy">Стратегия выкидывания значений.</param>
        public Cache(ValueCreator valueCreator, ICacheEvictionStrategy<Key, Value> evictionStrategy)
            : this(valueCreator)
        {
            this.evictionStrategy = evictionStrategy;
        }

        /// <summary>
        /// Возвращает значение в кеше. Если его нет, создаёт его.
        /// </summary>
        /// <param name="key">Ключ.</param>
        /// <returns>Значение.</returns>
        public Value Get(Key key)
        {
            Value value;
            // A hit only notifies the strategy; the creator is not called.
            if (entries.TryGetValue(key, out value))
            {
                evictionStrategy.OnGetExistingValue(key, value);
                return value;
            }
            // At most one entry is evicted per miss, and it is evicted before the new value is
            // created.
            if (evictionStrategy.ShouldEvict())
            {
                Key evictKey = evictionStrategy.FindEvict();
                entries.Remove(evictKey);
                evictionStrategy.OnEvict(evictKey);
            }
            // If the creator throws, nothing is added and the strategy is not told, but an
            // eviction done above stays done.
            value = valueCreator(key);
            // Dictionary.Add throws on a duplicate key. This key was absent at the lookup above,
            // unless the creator itself added it.
            entries.Add(key, value);
            evictionStrategy.OnCreateValue(key, value);
            return value;
        }

        /// <summary>
        /// Добавляет значение в кеш. Если ключ уже есть, заменяет старое на новое.
        /// </summary>
        /// <param name="key">Ключ.</param>
        /// <param name="value">Значение.</param>
        public void Add(Key key, Value value)
        {
            // Если значение с таким ключом уже есть, заменяем его на новое.
            if (entries.ContainsKey(key))
            {
                entries[key] = value;
            }
            else
            {
                entries.Add(key, value);
            }
            // The strategy is told about replacements and new entries alike.
            evictionStrategy.OnAdd(key, value);
        }

        /// <summary>
        /// Удаляет значение из кеша, если оно там есть.
        /// </summary>
        /// <param name="key">Ключ значения.</param>
        public void Evict(Key key)
        {
            // A key that is not cached is ignored, and the strategy is not notified.
            if (entries.ContainsKey(key))
            {
                entries.Remove(key);
                evictionStrategy.OnManualEvict(key);
            }
        }
    }
}
