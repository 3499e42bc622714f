/*
 * Extension helpers for List: one cuts a list into fixed-size sublists, and the other converts
 * each value-type element with Convert.ChangeType.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class ListExtensions
{
    public static List<List<T>> ChunkBy<T>(this List<T> source, int chunkSize)
    {
        // Groups by index / chunkSize, so 46 items at size 20 give sublists of 20, 20 and 6. A
        // chunkSize of 0 throws DivideByZeroException.
        return source
            .Select((x, i) => new { Index = i, Value = x })
            .GroupBy(x => x.Index / chunkSize)
            .Select(x => x.Select(v => v.Value).ToList())
            .ToList();
    }

    public static List<T2> ConvertTypeTo<T1, T2>(this List<T1> itemsList)
        where T1 : struct
        where T2 : struct
    {
        return itemsList.Select(i => (T2)Convert.ChangeType(i, typeof(T2))).ToList();
    }

}
