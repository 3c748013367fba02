/// <summary>
/// Screen point a UI element is anchored and pivoted on (see DisplayUtils.SetAnchor).
/// </summary>
public enum Anchor
{
    Center,
    Top,
    Bottom,
    Right,
    BottomLeft,
    BottomRight
}
