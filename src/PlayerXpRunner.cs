using System.Collections.Generic;
using System.Linq;
using Zenject;
using UnityEngine;
using UniRx;

/// <summary>
/// Turns XP collects into experience and flying XP, and derives the player level from the
/// experience with the "player_levels" table.
/// </summary>
public class PlayerXpRunner
{
    [Inject] PlayerData playerData;
    [Inject] GameService game;
    [Inject] UIState uiState;
    [Inject] NewsEventRunner newsRunner;
    [Inject(Id = "Root")] GameObject root;

    public Subject<PlayerXpCollect> XpCollects = new Subject<PlayerXpCollect>();
    public ReadOnlyReactiveProperty<XpLevel> CurrentLevel;
    public ReadOnlyReactiveProperty<int> PlayerLevel;

    List<XpLevel> levels;
    Dictionary<PlayerXpSource, int> xpPerSource;

    [Inject]
    void Init()
    {
        // Levels are sorted by the experience they need; the first row needs 0.
        levels = TSVParser.parser.parseResource("player_levels").Skip(1)
            .Select(l => new XpLevel { Level = l.asInt(0, l.toError<int>()), Xp = l.asFloat(1, l.toError<float>()), titleKey = l.asString(2, l.toError<string>()) })
            .OrderBy(l => l.Xp).ToList();
        xpPerSource = TSVParser.parser.parseResource("xp_sources").Skip(1)
            .ToDictionary(l => l.asEnum<PlayerXpSource>(0, l.toError<PlayerXpSource>()), l => l.asInt(1, l.toError<int>()));

        CurrentLevel = playerData.Experience.Select(xp => levels.Last(l => l.Xp <= xp)).ToReadOnlyReactiveProperty();
        PlayerLevel = CurrentLevel.Select(l => l.Level).ToReadOnlyReactiveProperty();

        XpCollects.Subscribe(collect =>
        {
            game.AddXP(XpFor(collect.Source));
            uiState.FlyingXp.OnNext(new FlyingResource(collect.From, "Coinhit", 0.6f, collect.FlyType));
        }).AddTo(root);
    }

    /// <summary>
    /// The level of a player's experience, as PlayerLevel reads it, for a cloud save too.
    /// </summary>
    public int LevelOf(BaseData player)
    {
        return levels.Last(l => l.Xp <= ((PlayerData)player).Experience.Value).Level;
    }

    int XpFor(PlayerXpSource source)
    {
        int xp;
        xpPerSource.TryGetValue(source, out xp);
        // The ExtraXpFromSwipesEtc news event doubles every XP grant while it is active.
        return newsRunner.ActiveNewsEvent.Value.NewsType == NewsEventType.ExtraXpFromSwipesEtc ? xp * 2 : xp;
    }

    public class XpLevel
    {
        public int Level;
        public float Xp;
        public string titleKey;
    }
}
