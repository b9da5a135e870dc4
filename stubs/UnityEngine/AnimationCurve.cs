// Stand-in for Unity's AnimationCurve (not the real engine): the game only builds Linear curves, a straight line
// between two keys, clamped outside them.
using System;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] float m_TimeStart, m_ValueStart, m_TimeEnd, m_ValueEnd;

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve { m_TimeStart = timeStart, m_ValueStart = valueStart, m_TimeEnd = timeEnd, m_ValueEnd = valueEnd };
		}

		public float Evaluate(float time)
		{
			return m_ValueStart + (m_ValueEnd - m_ValueStart) * Mathf.Clamp01((time - m_TimeStart) / (m_TimeEnd - m_TimeStart));
		}
	}
}
