/*
 * Turns a JSON array into ZaltatiaPlayer values. It skips entries with no string, and entries
 * whose string ToEnumOr maps to none.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class ZaltatiaRunner
{
    public static List<ZaltatiaPlayer> JSONToZaltatiaPlayers(JSONObject obj)
    {
        return obj.list
            .Where(o => o.str != null)
            .Select(o => o.str.ToEnumOr(ZaltatiaPlayer.none))
            .Where(p => p != ZaltatiaPlayer.none).ToList();
    }
}
