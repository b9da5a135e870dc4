/// <summary>
/// The game's clock corrected by the server: once a server time is seen, it runs on from there,
/// whatever the device clock says.
/// </summary>
public class UnbiasedTimeService : TimeService {
	long serverOffset;
	bool synced;

	public override long NowTicks() {
		return base.NowTicks() + serverOffset;
	}

	public bool HasServerUtcOffset() {
		return synced;
	}

	public void SyncFromServerTime(long serverTicks) {
		serverOffset = serverTicks - base.NowTicks();
		synced = true;
	}
}
