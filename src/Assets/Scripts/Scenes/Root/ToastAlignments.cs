/*
 * Names the three vertical places a toast can show.
 */
namespace Assets.Scripts.Scenes.Root
{
    public enum ToastAlignments
    {
        Top,
        Middle,
        Bottom
    }
}
