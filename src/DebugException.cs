/*
 * In debug builds, collects logged exceptions in an on-screen text panel and shows it; in other
 * builds it disables the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DebugException : SingletonMonoPersistent<DebugException>
{
	[SerializeField]
	GameObject Content = null;

	[SerializeField]
	Text StackTraceText = null;

	protected override void Awake()
	{
		base.Awake();
		if (Debug.isDebugBuild)
		{
			Application.logMessageReceived += HandleException;
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public void HandleException(string condition, string stackTrace, LogType type)
	{
		// Appending stops once the text reaches 1000 characters, but the last entry added can push
		// it past that.
		if (type == LogType.Exception && StackTraceText.text.Length < 1000)
		{
			Content.SetActive(true);
			StackTraceText.text += condition + "\n" + stackTrace + "\n\n";
		}
	}
}
