/*
 * Extension helpers that prefix log lines with the time, the caller's type name and its hash code,
 * and that build a dotted hierarchy path for a GameObject.
 */
using System;
using UnityEngine;

public static class Debuggable {
	public static void debug(this object context, string line, Exception e) {
		Debug.Log(DateTime.Now.ToString("dd.MM HH:mm:ss.fff") + " " + context.GetType().Name + " (" + context.GetHashCode() + "): " + line + ". Exception: " + e);
	}
	public static void debug(this object context, string line) {
		Debug.Log(DateTime.Now.ToString("dd.MM HH:mm:ss.fff") + " " + context.GetType().Name + " (" + context.GetHashCode() + "): " + line);
	}
	public static void debugTMP(this object context, string line) {
		Debug.Log(Time.frameCount + " ------------------------------------------------------------------------------- " + DateTime.Now.ToString("dd.MM HH:mm:ss.fff") + " " + context.GetType().Name + " (" + context.GetHashCode() + "): " + line);
	}
	/// <summary>
	/// Recurses upward, putting each parent's name in front: a Button under Panel under Canvas
	/// gives Canvas.Panel.Button, and a non-empty leaf is added after a dot.
	/// </summary>
	public static string path(this GameObject go, string leaf = "") {
		var parent = go.transform.parent;
		var sofar = go.name + (leaf == string.Empty ? string.Empty : "." + leaf);
		return parent != null ? path(parent.gameObject, sofar) : sofar;
	}
}
