namespace Assets.Scripts.Scenes.Shared.Callouts
{
    /// <summary>
    /// Where a callout stands against its target.
    /// </summary>
    public enum CalloutAlignments
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleCenter,
        BottomLeft,
        BottomCenter,
        BottomRight,
        LeftTop,
        RightTop
    }
}
