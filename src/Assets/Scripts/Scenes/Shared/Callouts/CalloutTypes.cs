namespace Assets.Scripts.Scenes.Shared.Callouts
{
    /// <summary>
    /// The callout prefabs (see Globals.GameResource.GetCallout).
    /// </summary>
    public enum CalloutTypes
    {
        Small,
        Large,
        TMPSmall,
        TMPLarge
    }
}
