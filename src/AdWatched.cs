/*
 * Holds the ad rotation levels and the records of shown ads. NetworkWeights reads a tab-separated
 * resource into levels of weighted networks. WeightState keeps the index of the active level,
 * which AdService advances after each ad and resets each session.
 */
using System.Collections.Generic;
using System.Linq;

public class WeightState<T> {
    public List<WeightedObject<T>>[] weights;
    public UniRx.ReactiveProperty<int> currentIndex = new UniRx.ReactiveProperty<int> (0);

    public void AdWatched () {
        // The index stays on the last level once it gets there, so with 3 levels it goes 0, 1, 2,
        // 2. The forced notify still reaches subscribers when the index is unchanged.
        int increment = currentIndex.Value < weights.Length - 1 ? 1 : 0;

        currentIndex.SetValueAndForceNotify (currentIndex.Value + increment);
    }

    public List<WeightedObject<T>> CurrentWeights () {
        return weights[currentIndex.Value];
    }
}

public static class NetworkWeights {
    const string FILE = "Ads/networks";

    public static List<WeightedObject<AdNetwork>>[] parseLevels () {
        // The first row is skipped, the next row names the network for each column, and each later
        // row becomes one level.
        var rows = TSVParser.parser.parseResource (FILE).Skip (1);
        var networks = rows.First ().Select (parseAdNetwork).ToArray ();
        // Column 0 holds no network weight, so only columns 1 onward are read.
        var indexes = Enumerable.Range (1, networks.Length - 1);
        var parsedRows = rows.Skip (1).Select (row =>
            indexes.Select (i => new WeightedObject<AdNetwork> () {
                weight = row.asDouble (i, e => logAndReturn ("Error parsing the ad network weight", 0d)),
                value = networks[i]
            })).Select (Enumerable.ToList);
        return parsedRows.ToArray ();
    }
    static AdNetwork parseAdNetwork (string network) {
        try {
            // Unknown names map to None, which matches no provider and is then dropped in
            // AdService.
            return (AdNetwork) System.Enum.Parse (typeof (AdNetwork), network);
        } catch (System.Exception) {
            return AdNetwork.None;
        }
    }

    static T logAndReturn<T> (string message, T t) {
        Debuggable.debug (t, message);
        return t;
    }
}

public class AdWatched {
    public AdService.V2PShowResult result;
    public AdNetwork network;
    public AdPlacement placement;

    public Dictionary<string, string> asDictionary () {
        var result = new Dictionary<string, string> ();
        result.Add ("Placement", placement.ToString ());
        result.Add ("Network", network.ToString ());
        result.Add ("Result", this.result.ToString ()); 

        return result;
    }
}

public class WeightedObject<T> {
    public double weight;
    public T value;
}
