namespace Assets.Scripts.Forms
{
    /// <summary>
    /// A control whose settings are shown again when applied.
    /// </summary>
    public interface IAppliable
    {
        void Apply();
    }
}
