/*
 * Abstract generic base whose constructor gives subclasses an empty dictionary in the protected
 * field.
 */
using System.Collections.Generic;

namespace CaldaRel.MultiLang
{
    /// <summary>
    /// 對應語系用字典
    /// </summary>
    public abstract class LanMap<K, V>
    {
        protected Dictionary<K, V> dictionary;

        protected LanMap()
        {
            dictionary = new Dictionary<K, V>();
        }
    }
}
