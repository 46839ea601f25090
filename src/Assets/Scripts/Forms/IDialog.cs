namespace Assets.Scripts.Forms
{
    /// <summary>
    /// A dialog that UI.CreateDialog can create (see <see cref="uiDialog"/>).
    /// </summary>
    public interface IDialog
    {
    }
}
