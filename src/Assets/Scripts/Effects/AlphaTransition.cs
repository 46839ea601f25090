namespace Assets.Scripts.Effects
{
    /// <summary>
    /// A fade: carries the alpha of the object's CanvasGroup (so the whole object and its children fade).
    /// A new fade on an object stops the one still running there.
    /// </summary>
    public class AlphaTransition : TransitionBase
    {
    }
}
