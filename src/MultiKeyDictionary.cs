/*
 * A two-level dictionary whose indexer creates the inner dictionary on first access, so `mkd[a][b]
 * = v` works without setup. The two-key `ContainsKey` checks both levels without creating
 * anything.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    /// <summary>
    ///
    /// 重载索引器方便取值
    ///
    /// 假设mkd是一个MultiKeyDictionary变量，获取value可以直接写成如下调用即可：
    ///
    /// 这里写的key1与key2是MultiKeyDictionary的两个键。
    ///
    /// value = mkd[key1][key2];
    ///
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public new Dictionary<T2, T3> this[T1 key]
    {
        // Even a read adds an empty inner dictionary for an unknown key, so `Count` can grow from
        // lookups. The indexer is declared `new`, so through a plain `Dictionary` reference the
        // base indexer is used instead and throws on a missing key.
        get
        {
            if (!ContainsKey(key))
            {
                Add(key, new Dictionary<T2, T3>());
            }
            TryGetValue(key, out Dictionary<T2, T3> innerDic);

            return innerDic;
        }
    }
    /// <param name="key1"></param>
    /// <param name="key2"></param>
    public bool ContainsKey(T1 key1, T2 key2)
    {
        // An unknown `key1` leaves `innerDic` null, giving false without adding an entry.
        TryGetValue(key1, out Dictionary<T2, T3> innerDic);
        if (innerDic == null)
        {
            return false;
        }

        return innerDic.ContainsKey(key2);
    }

}
