using System;

namespace Assets.Scripts.Validation
{
    /// <summary>
    /// Marks a form field whose text must match a regular expression, with the message shown when it does not.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public class PatternAttribute : Attribute
    {
        public string Pattern { get; private set; }
        public string Message { get; private set; }

        public PatternAttribute(string pattern, string message)
        {
            Pattern = pattern;
            Message = message;
        }
    }
}
