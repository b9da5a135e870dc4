using System;

/// <summary>
/// The game's clock in DateTime ticks (UTC); Offset moves it (tests let time pass with it).
/// </summary>
public class TimeService {
	public long Offset;

	public virtual long NowTicks() {
		return DateTime.UtcNow.Ticks + Offset;
	}
}
