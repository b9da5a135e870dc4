using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Reads the tab-separated tables kept as TextAssets in Resources; blank lines are skipped.
/// </summary>
public class TSVParser {
	public static readonly TSVParser parser = new TSVParser();

	public IEnumerable<string[]> parseResource(string name) {
		return Resources.Load<TextAsset>(name).text.Split('\n')
			.Select(line => line.TrimEnd('\r'))
			.Where(line => line.Trim().Length > 0)
			.Select(line => line.Split('\t'))
			.ToList();
	}
}
