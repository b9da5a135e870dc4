/// <summary>
/// A choice among three comparisons, named equal, greater-or-equal and strictly greater.
/// </summary>
public enum TutorialSetActiveOp
{
    Equals,
    GreaterOrEq,
    Greater
}
