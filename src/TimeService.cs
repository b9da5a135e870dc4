using System;

/// <summary>
/// The game's clock in DateTime ticks (UTC). Offset moves it, e.g. a test that lets an hour pass:
/// timeService.Offset += TimeSpan.TicksPerHour.
/// </summary>
public class TimeService {
	public long Offset;

	public virtual long NowTicks() {
		return DateTime.UtcNow.Ticks + Offset;
	}
}
