/*
 * Holds a Facebook player's id, name, email, playing and invited flags, picture and gift
 * timestamp, and builds players from a JSON object whose keys identify each player.
 */
using System.Collections.Generic;
using UnityEngine;

public class FBPlayer
{
    public FBPlayer(string id = "", string name = "", bool playing = false, bool invited = false)
    {
        Id = id;
        Name = name;
        Playing = playing;
        Invited = invited;
        GiftTimeStamp = 0;
    }

    public string Id { get; set; }
    public string Email;
    public bool Playing { get; set; }
    public bool Invited { get; set; }
    public string Name { get; set; }
    public Texture2D ProfilePicture { get; set; }
    public long GiftTimeStamp { get; set; }

    public static Dictionary<string, FBPlayer> JSONToFBPlayers(JSONObject obj)
    {
        var players = new Dictionary<string, FBPlayer>();
        foreach(string key in obj.keys)
        {
            // Each JSON key becomes the dictionary key, so two equal keys would make
            // Dictionary.Add throw.
            players.Add(key, JSONToFBPlayer(obj[key]));
        }
        return players;
    }

    private static FBPlayer JSONToFBPlayer(JSONObject player)
    {
        // Fields missing from the JSON fall back to the lambdas' defaults (empty string, false,
        // 0); Email and ProfilePicture are never read here and stay unset.
        var p = new FBPlayer(string.Empty, string.Empty, false, false);
        p.Id = player.asString("Id", () => string.Empty);
        p.Name = player.asString("Name", () => string.Empty);
        p.Playing = player.asBool("Playing", () => false);
        p.Invited = player.asBool("Invited", () => false);
        p.GiftTimeStamp = player.asLong("GiftTimeStamp", () => 0L);
        return p;
    }
}
