/*
 * Holds bundle rows read from the "bundles" TSV resource. ParseBundles skips the header row and
 * maps columns 0 to 4 onto the fields, giving each read an error fallback built from its line.
 */
using System.Collections.Generic;
using System.Linq;

public class IAPBundleData
{
	public string ID;
	/// <summary>
	/// Duration is in seconds; IAPBundleRunner adds it to the current time to set the offer's
	/// expiry.
	/// </summary>
	public long Duration;
	public string LocTitle;
	public string LocText;
	public string LocThankYou;
}

public static class IAPBundleParser
{
	public static List<IAPBundleData> ParseBundles()
	{
		var parsed = TSVParser.parser.parseResource("bundles").Skip(1);
		var r = parsed.Select(line =>
			{
				var data = new IAPBundleData();
				data.ID = line.asString(0, TSVExtracting.toError<string>(line));
				data.Duration = line.asLong(1, TSVExtracting.toError<long>(line));
				data.LocTitle = line.asString(2, TSVExtracting.toError<string>(line));
				data.LocText = line.asString(3, TSVExtracting.toError<string>(line));
				data.LocThankYou = line.asString(4, TSVExtracting.toError<string>(line));
				return data;
			}
		);
		return r.ToList();
	}
}
