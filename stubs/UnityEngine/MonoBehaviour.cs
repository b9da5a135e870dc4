// Stand-in for Unity's MonoBehaviour (not the real engine): message methods are found by reflection; coroutines run on PlayerLoop.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine); }
	}
}
