using System.Collections.Generic;

/// <summary>
/// Parameters added to every analytics event, per analytics backend.
/// </summary>
public interface GameAnalyticsParameters
{
	void AddFacebookParameters(Dictionary<string, object> p);
	void AddFirebaseParameters(Dictionary<string, string> p);
}
