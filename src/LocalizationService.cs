using System.Collections.Generic;
using System.Linq;
using Zenject;

/// <summary>
/// Texts of the localization table (Resources/localization.tsv: key, English text) with {0}-style
/// arguments; a key missing from the table is shown as it is.
/// </summary>
public class LocalizationService {
	const string TABLE = "localization";

	Dictionary<string, string> texts = new Dictionary<string, string>();

	[Inject]
	void Init() {
		foreach (var row in TSVParser.parser.parseResource(TABLE).Where(r => r.Length > 1))
			texts[row[0]] = row[1];
	}

	public string Text(string key, params object[] args) {
		string text;
		if (!texts.TryGetValue(key, out text))
			return key;
		return args.Length == 0 ? text : string.Format(text, args);
	}
}
