/*
 * Holds a message, its duration, a Y position and an alignment for a toast.
 */
namespace Assets.Scripts.Scenes.Root
{
    public class ToastOptions
    {
        public string        Message;
        public float         Duration = 4;
        public float         Y;
        public ToastAlignments Alignment;
    }
}
