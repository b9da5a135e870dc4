// Stand-in for UniRx's FrameCountType (Rx operators handed to System.Reactive); frames are PlayerLoop frames
namespace UniRx
{
	public enum FrameCountType
	{
		Update,
	}
}
