using UnityEngine;

/// <summary>
/// Drives along Waypoints in a loop, waiting at each and leaving it at its speedOut.
/// </summary>
public class TrafficMove : MonoBehaviour {
	public TrafficWaypoint[] Waypoints;
	public float Speed = 1f;
	int index;
	float waited;

	public int CurrentIndex() {
		return index;
	}

	void Update() {
		var waypoint = Waypoints[index];
		if (transform.position != waypoint.transform.position) {
			transform.position = Vector3.MoveTowards(transform.position, waypoint.transform.position, Speed * Time.deltaTime);
			return;
		}
		waited += Time.deltaTime;
		if (waited < waypoint.waitSeconds) return;
		waited = 0;
		Speed = waypoint.speedOut;
		index = (index + 1) % Waypoints.Length;
	}
}
