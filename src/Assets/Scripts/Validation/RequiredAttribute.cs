using System;

namespace Assets.Scripts.Validation
{
    /// <summary>
    /// Marks a form field that must not be empty, with the message shown when it is.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RequiredAttribute : Attribute
    {
        public string Message { get; private set; }

        public RequiredAttribute(string message)
        {
            Message = message;
        }
    }
}
