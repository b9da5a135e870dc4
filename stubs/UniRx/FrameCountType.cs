// Stand-in for UniRx's FrameCountType; frames are PlayerLoop frames
namespace UniRx
{
	public enum FrameCountType
	{
		Update,
	}
}
