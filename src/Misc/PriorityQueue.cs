using System.Collections.Generic;

namespace SynoVio.Misc
{
        /// <summary>
        /// Keeps its entries sorted, the smallest key at the head. Only Compare(a, b) > 0, "a goes
        /// after b", is relied on, so entries with equal keys stay in the order they came.
        /// </summary>
        public class PriorityQueue<TKey, TValue>
        {
                private readonly List<KeyValuePair<TKey, TValue>> _entries = new List<KeyValuePair<TKey, TValue>>();
                private readonly IComparer<TKey> _comparer;

                public PriorityQueue(IComparer<TKey> comparer)
                {
                        _comparer = comparer;
                }

                public int Count
                {
                        get { return _entries.Count; }
                }

                public bool IsEmpty
                {
                        get { return _entries.Count == 0; }
                }

                public void Enqueue(TKey key, TValue value)
                {
                        int index = _entries.Count;

                        while (index > 0 && _comparer.Compare(_entries[index - 1].Key, key) > 0)
                                --index;

                        _entries.Insert(index, new KeyValuePair<TKey, TValue>(key, value));
                }

                public KeyValuePair<TKey, TValue> Peek()
                {
                        return _entries[0];
                }

                public TValue DequeueValue()
                {
                        TValue value = _entries[0].Value;
                        _entries.RemoveAt(0);
                        return value;
                }

                public void Clear()
                {
                        _entries.Clear();
                }
        }
}
