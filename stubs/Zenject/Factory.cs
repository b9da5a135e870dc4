// Stand-in for Zenject's factories (not the real Zenject): Create passes its arguments to the constructor or [Inject] method.
namespace Zenject {
	public class Factory<TParam1, TValue> {
		[Inject] protected DiContainer Container;

		public TValue Create(TParam1 param1) {
			return Container.Instantiate<TValue>(param1);
		}
	}

	public class Factory<TParam1, TParam2, TValue> {
		[Inject] protected DiContainer Container;

		public TValue Create(TParam1 param1, TParam2 param2) {
			return Container.Instantiate<TValue>(param1, param2);
		}
	}
}
