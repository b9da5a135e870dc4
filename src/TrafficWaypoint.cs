/*
 * Holds per-waypoint traffic values: a wait time in seconds and an outgoing speed.
 */
using UnityEngine;

public class TrafficWaypoint : MonoBehaviour
{
	public float waitSeconds;
	public float speedOut;
}
