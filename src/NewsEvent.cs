/*
 * Holds one news event's type, its timing in minutes and a raw parameter string, and converts that
 * timing to .NET ticks. Only bonus-building events parse the parameter string, into a building
 * name and a multiplier.
 */
using System;
using System.Globalization;

public class NewsEvent
{
	public NewsEventType NewsType { get; private set; }
	public float DurationMinutes { get; private set; }
	public long StartMinute { get; private set; }
	public long MinutesActivatable { get; private set; }
	public string Parameters { get; private set; }
	private float m_bonusBuildingMultiplier;
	public float BonusBuildingMultiplier { get { return m_bonusBuildingMultiplier; } }
	public string BonusBuilding { get; private set; }

	public NewsEvent(NewsEventType type, float durationMinutes, long startMinute, long minutesActivatable, string parameters) {
		NewsType = type;
		DurationMinutes = durationMinutes;
		StartMinute = startMinute;
		MinutesActivatable = minutesActivatable;
		Parameters = parameters;

		if (NewsType == NewsEventType.BonusBuilding && parameters != null) {
			var paramSplit = parameters.Split(',');
			// Exactly two comma-separated parts are needed: "a,1.5" gives name "a" and multiplier
			// 1.5, while any other shape leaves the name null and the multiplier 0.
			if (paramSplit.Length == 2) {
				BonusBuilding = paramSplit[0];
				// The invariant culture makes "1.5" parse the same on every device locale; if
				// parsing fails, TryParse leaves the multiplier at 0.
				float.TryParse(paramSplit[1], NumberStyles.Float, CultureInfo.InvariantCulture, out m_bonusBuildingMultiplier);
			}
		}
	}

	public long StartTicks() {
		return StartMinute * TimeSpan.TicksPerMinute;
	}

	public long EndTicks() {
		// The end is measured from the start by MinutesActivatable, not DurationMinutes:
		// StartMinute 10 and MinutesActivatable 5 give the tick count of minute 15.
		return StartTicks() + (MinutesActivatable * TimeSpan.TicksPerMinute);
	}

	public long DurationTicks() {
		return (long)(DurationMinutes * TimeSpan.TicksPerMinute);
	}
}
