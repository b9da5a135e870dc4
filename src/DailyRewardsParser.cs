/*
 * Loads the daily rewards table and regroups it by column, giving one list of rewards per column;
 * parseReward separately turns one X-separated cell into a DailyReward.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyRewardsParser {

    public DailyRewardsParser() { }
    public static List<List<Reward>> parseDailyRewards() {
        var raw_data = TSVParser.parser.parseResource ("daily_rewards").Skip (1); // skip column names
        var col_count = raw_data.First ().Count ();
        // Transposes the table: each inner list holds one column's reward from every row, in row
        // order.
        return Enumerable.Range (0, col_count).Select (col => 
            raw_data.Select (l => 
                l.asCustom<Reward>(col, Reward.parseReward, l.toError<Reward>())).ToList()
            ).ToList();
    }

    public static DailyReward parseReward(string raw) {
        // Token 0 is the reward type and token 1 the multiplier.
        var tk = raw.Split ("X".ToCharArray ());
        var t = tk.asEnum<RewardType>(0, tk.toError<RewardType>());
        var m = tk.asFloat(1, tk.toError<float>());
        var r = new DailyReward ();
        r.Type = t;
        r.multiplier = m;
        return r;
    }
}
