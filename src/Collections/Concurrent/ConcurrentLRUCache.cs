using System.Collections.Generic;
using PommaLabs.Thrower;

namespace Daltatra.Caravan.Common.Collections.Concurrent
{
  /// <summary>
  /// <para>
  /// Concurrent LRU (Least recently Used) cache. When the cache is full and a new item is added,
  /// the least recently used item in the cache will go away. This will make space for newly added item.
  /// </para>
  /// <para>
  /// Implementation is based on <see cref="System.Collections.Generic.LinkedList{T}"/> and <see cref="Dictionary{TKey,TValue}"/>.
  /// </para>
  /// </summary>
  /// <typeparam name="TKey">Cached elements key type.</typeparam>
  /// <typeparam name="TValue">Cached elements value type.</typeparam>
  public sealed class ConcurrentLRUCache<TKey, TValue>
  {
    private readonly int _capacity;

    private readonly Dictionary<TKey, LinkedListNode<LRUCacheItem>> _cacheMap = new Dictionary<TKey, LinkedListNode<LRUCacheItem>>();
    private readonly LinkedList<LRUCacheItem> _lruList = new LinkedList<LRUCacheItem>();

    /// <summary>
    /// Initializes a new instance of the <see cref="ConcurrentLRUCache{TKey,TValue}"/> class.
    /// </summary>
    /// <param name="capacity">Cache capacity. It cannot be less than 1.</param>
    /// <exception cref="T:System.ArgumentOutOfRangeException"><paramref name="capacity"/> is less than 1.</exception>
    public ConcurrentLRUCache(int capacity)
    {
      // Capacity is fixed here; resizing means building a new cache.
      Raise.ArgumentOutOfRangeException.IfIsLess(capacity, 1, nameof(capacity), "Capacity should be greater than or equal to 1");

      _capacity = capacity;
    }

    /// <summary>
    /// Gets an element by its key.
    /// </summary>
    /// <param name="key">Element key.</param>
    public Option<TValue> this[TKey key] => TryGetValue(key);

    /// <summary>
    /// Gets an element by its key, if such element is present in cache.
    /// </summary>
    /// <param name="key">Element key.</param>
    public Option<TValue> TryGetValue(TKey key)
    {
      // The dictionary doubles as the lock, guarding the list and the map together.
      lock (_cacheMap)
      {
        // Element is present in cache.
        if (_cacheMap.TryGetValue(key, out var node))
        {
          var val = node.Value.Value;
          // Moving the node to the tail keeps the list ordered from least to most recently used.
          _lruList.Remove(node);
          _lruList.AddLast(node);
          return Option.Some(val);
        }

        // Element not found.
        return Option.None<TValue>();
      }
    }

    /// <summary>
    /// Adds a new element to cache.
    /// </summary>
    /// <param name="key">Element key.</param>
    /// <param name="val">Element value.</param>
    public void Add(TKey key, TValue val)
    {
      lock (_cacheMap)
      {
        // Element already cached: it gets replaced.
        if (_cacheMap.TryGetValue(key, out var existingNode))
        {
          // A replaced key is removed first, so the count check below doesn't evict another entry
          // for it.
          _lruList.Remove(existingNode);
          _cacheMap.Remove(key);
        }

        // Cache is full!
        if (_cacheMap.Count >= _capacity)
        {
          RemoveFirst();
        }

        // Caching of new element....
        var cacheItem = new LRUCacheItem(key, val);
        var node = new LinkedListNode<LRUCacheItem>(cacheItem);
        _lruList.AddLast(node);
        _cacheMap.Add(key, node);
      }
    }

    // Removes the least recently used item from cache.
    private void RemoveFirst()
    {
      // Remove from LRUPriority
      LinkedListNode<LRUCacheItem> node = _lruList.First;
      // Called only under the lock, with a full cache, so First is never null.
      _lruList.RemoveFirst();

      // Remove from cache
      _cacheMap.Remove(node.Value.Key);
    }

    private struct LRUCacheItem
    {
      public LRUCacheItem(TKey key, TValue value)
      {
        Key = key;
        Value = value;
      }

      public TKey Key { get; }

      public TValue Value { get; }
    }
  }
}
