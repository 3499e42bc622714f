/*
 * Keeps one list of UInt32 icon IDs for each LiveDataIconItemNames value. The constructor creates
 * an empty list for every enum member, so name checks fail only for values outside the defined
 * members. IDs are appended with optional duplicate skipping, read back by GetIDs, and emptied per
 * name or all at once. Keys are never removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// It stores all special Icons of different sections. 
/// </summary>
public class LiveDataIconIDsManager
{
    Dictionary<LiveDataIconItemNames, List<UInt32>> LvIconsMapping = new Dictionary<LiveDataIconItemNames, List<UInt32>>();


    public LiveDataIconIDsManager()
    {
        Init();
    }

    void Init()
    {
        foreach (LiveDataIconItemNames item in Enum.GetValues(typeof(LiveDataIconItemNames)))
        {
            LvIconsMapping.Add(item, new List<uint>());
        }
    }

    /// <summary>
    /// Returns true whenever the name is known, even when the id was skipped as a duplicate.
    /// </summary>
    public bool AddIDs(LiveDataIconItemNames idName, UInt32 id, bool enableRemoveDuplicate = true)
    {
        bool ret = false;
        if (LvIconsMapping.ContainsKey(idName))
        {
            List<UInt32> targetIDList = LvIconsMapping[idName];
            if (enableRemoveDuplicate)
            {
                if (!targetIDList.Contains(id))
                {
                    targetIDList.Add(id);
                }
            }
            else
            {
                targetIDList.Add(id);

            }
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// A null or empty list returns false before the name is checked. Duplicates inside idList are
    /// also skipped, because Contains sees the ids already added: {5, 5} adds 5 once.
    /// </summary>
    public bool AddIDs(LiveDataIconItemNames idName, List<UInt32> idList, bool enableRemoveDuplicate = true)
    {

        if (idList == null || idList?.Count <= 0)
        {
            return false;
        }
        bool ret = false;
        if (LvIconsMapping.ContainsKey(idName))
        {
            List<UInt32> targetIDList = LvIconsMapping[idName];
            foreach (var id in idList)
            {
                if (enableRemoveDuplicate)
                {
                    if (!targetIDList.Contains(id))
                    {
                        targetIDList.Add(id);
                    }
                }
                else
                {
                    targetIDList.Add(id);
                }
            }
            ret = true;
        }
        return ret;

    }

    /// <summary>
    /// Returns the stored list itself, not a copy, so changes made by the caller show up here.
    /// Unknown names give null.
    /// </summary>
    public List<UInt32> GetIDs(LiveDataIconItemNames idName)
    {
        List<UInt32> ret = null;

        if (LvIconsMapping.ContainsKey(idName))
        {
            ret = LvIconsMapping[idName];
        }
        return ret;
    }

    public bool Clear(LiveDataIconItemNames idName)
    {
        bool ret = false;
        if (LvIconsMapping.ContainsKey(idName))
        {
            LvIconsMapping[idName].Clear();
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// Empties every list but keeps all the keys, so later AddIDs calls for any name still succeed.
    /// Always returns true.
    /// </summary>
    public bool Clear()
    {
        foreach (var item in LvIconsMapping.Keys.ToList())
        {
            LvIconsMapping[item].Clear();
        }
        return true;
    }

    public bool ContainsIconName(LiveDataIconItemNames idName)

    {
        return LvIconsMapping.ContainsKey(idName);
    }
}
