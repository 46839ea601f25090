using System.Collections.Generic;

namespace Assets.Scripts.Validation
{
    /// <summary>
    /// A form with rules over several fields; Validate gives one result for each rule broken.
    /// </summary>
    public interface IValidatable
    {
        IEnumerable<ValidationResult> Validate();
    }
}
