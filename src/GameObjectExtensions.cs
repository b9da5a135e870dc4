/*
 * Enumeration helpers: the direct children of a GameObject, and an endless cycle over an array.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameObjectExtensions {
	
	public static IEnumerable<GameObject> Children(this GameObject source) {
		foreach (Transform ct in source.transform) {
			yield return ct.gameObject;
		}
	}
	
	/// <summary>
	/// Trace: length 3 and start 4 give index 0, so it yields items 1, 2, 0, 1 and on; an empty
	/// array throws on first use.
	/// </summary>
	public static IEnumerable<T> InfiniteCycle<T>(this T[] contents, long start = 0) {
		var length = contents.Length;
		int index = (int)(start % length) - 1;
		while (true) {
			index = ++index % length;
			yield return contents[index];
		}
	}
}
