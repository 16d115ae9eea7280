/*
 * Keeps a second dictionary under each outer key. The new indexer creates and stores an empty
 * inner dictionary the first time a key is read, while the two-key ContainsKey checks both levels
 * without creating one.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!this.ContainsKey(key))
            {
                this.Add(key, new Dictionary<T2, T3>());
            }
            Dictionary<T2, T3> inner;
            this.TryGetValue(key, out inner);
            return inner;
        }
    }

    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> inner;

        base.TryGetValue(key1, out inner);
        if (inner == null)
            return false;
        return inner.ContainsKey(key2);
    }
}
