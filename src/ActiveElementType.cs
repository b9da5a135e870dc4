/// <summary>
/// Kinds of tappable active elements, shared by ActiveElement and ActiveElementTap.
/// </summary>
public enum ActiveElementType
{
    Moose,
    Police,
    UFO
}
