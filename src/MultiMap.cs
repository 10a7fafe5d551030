using System;
using System.Collections.Generic;

/// <summary>
/// 一つのKeyに対して複数の値を保存できるDictionary
/// </summary>
/// <typeparam name="TKey">Key</typeparam>
/// <typeparam name="TValue">TValue</typeparam>
public class MultiMap<TKey, TValue>
{
    private Dictionary<TKey, List<TValue>> d;

    public MultiMap()
    {
        d = new Dictionary<TKey, List<TValue>>();
    }

    /// <summary>
    /// Get returns null for a missing key rather than throwing. Set replaces the whole list, and
    /// null can be stored.
    /// </summary>
    public List<TValue> this[TKey k]
    {
        // The returned list is the stored one, so changing it changes the map.
        get
        {
            return d.ContainsKey(k) ? d[k] : null;
        }
        set
        {
            d[k] = value;
        }
    }

    public Dictionary<TKey, List<TValue>>.KeyCollection Keys
    {
        get
        {
            return d.Keys;
        }
    }

    public Dictionary<TKey, List<TValue>>.ValueCollection Values
    {
        get
        {
            return d.Values;
        }
    }

    public int Count
    {
        get
        {
            return d.Count;
        }
    }

    /// <summary>
    /// 値の追加。Keyが存在しない場合は追加する。
    /// </summary>
    /// <param name="key">key</param>
    /// <param name="value">値</param>
    public void Add(TKey key, TValue value)
    {
        // Creates the list on first use, so callers never need to set up a key.
        if (!d.ContainsKey(key))
        {
            d.Add(key, new List<TValue>());
        }
        d[key].Add(value);
    }

    /// <summary>
    /// 一つのkeyに対して複数の値を一度に追加する
    /// </summary>
    /// <param name="key">key</param>
    /// <param name="values">値の配列</param>
    public void Add(TKey key, params TValue[] values)
    {
        foreach (TValue value in values)
        {
            Add(key, value);
        }
    }

    /// <summary>
    /// 一つのkeyに対して複数の値を一度に追加する
    /// </summary>
    /// <param name="key">key</param>
    /// <param name="values">値の配列</param>
    public void Add(TKey key, IEnumerable<TValue> values)
    {
        foreach (TValue value in values)
        {
            Add(key, value);
        }
    }

    /// <summary>
    ///  要素を削除する。
    /// </summary>
    /// <param name="key">key</param>
    /// <param name="value">削除する値</param>
    public bool Remove(TKey key, TValue value)
    {
        // Removes a single occurrence; the key stays even when its list becomes empty.
        return d.ContainsKey(key) && d[key].Remove(value);
    }

    /// <summary>
    ///  要素を削除する。
    /// </summary>
    /// <param name="k">key</param>
    public bool Remove(TKey k)
    {
        // Dictionary.Remove already returns false for a missing key, so the check only adds a
        // second lookup.
        return d.ContainsKey(k) && d.Remove(k);
    }

    /// <summary>
    ///  全ての要素を削除する
    /// </summary>
    public void Clear()
    {
        d.Clear();
    }

    /// <summary>
    /// 値の存在を確認する
    /// </summary>
    /// <param name="key">key</param>
    /// <param name="value">値</param>
    /// <returns>指定した値が存在すれば true。それ以外の場合は false。</returns>
    public bool Contains(TKey key, TValue value)
    {
        // Value equality follows List.Contains, so it uses the type's Equals.
        return d.ContainsKey(key) && d[key].Contains(value);
    }

    /// <summary>
    /// キーの存在を確認する
    /// </summary>
    /// <param name="k">key</param>
    /// <returns>指定した key が存在すれば true。それ以外の場合は false。</returns>
    public bool ContainsKey(TKey k)
    {
        return d.ContainsKey(k);
    }

    /// <summary>
    ///  反復処理をサポートする 列挙子 を返す
    /// </summary>
    public IEnumerator<KeyValuePair<TKey, List<TValue>>> GetEnumerator()
    {
        // Changing the map during iteration throws, as with Dictionary.
        foreach (var pair in d)
        {
            yield return pair;
        }
    }
}
