using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Common.Validation
{
    /// <summary>
    /// A group of input fields checked together. ValidateData applies the rules in order; the first rule
    /// that fails gives the Error (its field and message) and the later rules are skipped.
    /// </summary>
    [Serializable]
    public abstract class ValidateObject
    {
        /// <summary>
        /// A failed rule: the field to point at and the message to show.
        /// </summary>
        public class ValidationError
        {
            public Component Target;
            public string Message;
        }

        /// <summary>
        /// The first failed rule of the last Validate, or null.
        /// </summary>
        public ValidationError Error { get; private set; }

        /// <summary>
        /// Applies the rules; true when all of them pass.
        /// </summary>
        public bool Validate()
        {
            Error = null;
            ValidateData();
            return Error == null;
        }

        protected abstract void ValidateData();

        /// <summary>
        /// The field must hold some text other than white space.
        /// </summary>
        protected void NotEmpty(InputField field, string message)
        {
            if (string.IsNullOrWhiteSpace(field.text))
            {
                AddError(field, message);
            }
        }

        /// <summary>
        /// The text of the field must match the regular expression.
        /// </summary>
        protected void Matches(InputField field, string pattern, string message)
        {
            if (!Regex.IsMatch(field.text ?? string.Empty, pattern))
            {
                AddError(field, message);
            }
        }

        /// <summary>
        /// The text of the field must be the expected text.
        /// </summary>
        protected void Equals(InputField field, string expected, string message)
        {
            if ((field.text ?? string.Empty) != (expected ?? string.Empty))
            {
                AddError(field, message);
            }
        }

        /// <summary>
        /// Records a failure of the field, unless an earlier rule has failed.
        /// </summary>
        protected void AddError(InputField field, string message)
        {
            if (Error == null)
            {
                Error = new ValidationError { Target = field, Message = message };
            }
        }
    }
}
