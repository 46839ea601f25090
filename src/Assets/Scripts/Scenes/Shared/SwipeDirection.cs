/*
 * Names the four directions a swipe can take.
 */
namespace Assets.Scripts.Scenes.Shared
{
    public enum SwipeDirection
    {
        Left,
        Right,
        Up,
        Down
    }
}
