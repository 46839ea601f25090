namespace Assets.Scripts.Unity
{
    /// <summary>
    /// The horizontal anchoring of a RectTransform (Custom: both anchors at one other value).
    /// </summary>
    public enum HAnchors
    {
        Left,
        Center,
        Right,
        Stretch,
        Custom
    }
}
