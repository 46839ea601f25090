namespace Assets.Scripts.Unity
{
    /// <summary>
    /// The vertical anchoring of a RectTransform (Custom: both anchors at one other value).
    /// </summary>
    public enum VAnchors
    {
        Top,
        Middle,
        Bottom,
        Stretch,
        Custom
    }
}
