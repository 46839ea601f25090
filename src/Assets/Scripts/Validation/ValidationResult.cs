namespace Assets.Scripts.Validation
{
    /// <summary>
    /// A broken rule of a form, with its message.
    /// </summary>
    public class ValidationResult
    {
        public string Message { get; private set; }

        public ValidationResult(string message)
        {
            Message = message;
        }
    }
}
