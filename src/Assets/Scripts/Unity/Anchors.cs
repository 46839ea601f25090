namespace Assets.Scripts.Unity
{
    /// <summary>
    /// The anchor points of a RectTransform, used to place one RectTransform against another.
    /// </summary>
    public enum Anchors
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        Pivot
    }
}
