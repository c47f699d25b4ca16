// Replacement for mattmc3.dotmore's OrderedDictionary<TKey, TValue> (not served here): a stand-in written from its callers.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace mattmc3.dotmore.Collections.Generic
{
    public class OrderedDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> dict = new Dictionary<TKey, TValue>();
        private readonly List<TKey> keys = new List<TKey>();

        public TValue this[TKey key] {
            get { return dict[key]; }
            set { if (!dict.ContainsKey(key)) keys.Add(key); dict[key] = value; }
        }
        public TValue this[int index] { get { return dict[keys[index]]; } }

        public ICollection<TKey> Keys { get { return keys.ToList(); } }
        public ICollection<TValue> Values { get { return keys.Select(k => dict[k]).ToList(); } }
        public int Count { get { return keys.Count; } }
        public bool IsReadOnly { get { return false; } }

        public KeyValuePair<TKey, TValue> GetItem(int index) { return new KeyValuePair<TKey, TValue>(keys[index], dict[keys[index]]); }
        public TValue GetValue(TKey key) { return dict[key]; }
        public void RemoveAt(int index) { dict.Remove(keys[index]); keys.RemoveAt(index); }

        public void Add(TKey key, TValue value) { dict.Add(key, value); keys.Add(key); }
        public bool ContainsKey(TKey key) { return dict.ContainsKey(key); }
        public bool Remove(TKey key) { return dict.Remove(key) && keys.Remove(key); }
        public bool TryGetValue(TKey key, out TValue value) { return dict.TryGetValue(key, out value); }
        public void Add(KeyValuePair<TKey, TValue> item) { Add(item.Key, item.Value); }
        public void Clear() { dict.Clear(); keys.Clear(); }
        public bool Contains(KeyValuePair<TKey, TValue> item) { return ((ICollection<KeyValuePair<TKey, TValue>>)dict).Contains(item); }
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) { this.ToList().CopyTo(array, arrayIndex); }
        public bool Remove(KeyValuePair<TKey, TValue> item) { return Contains(item) && Remove(item.Key); }
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() { return keys.Select(k => new KeyValuePair<TKey, TValue>(k, dict[k])).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
