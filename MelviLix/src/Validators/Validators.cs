/*
 * Declares two hooks for node values: one validates a value for a component within a NodeHost and
 * carries a settable message, and the other returns a corrected value.
 */
using MelviLix.Data;
using System.Web.Script.Serialization;

namespace MelviLix.Validators
{
    public interface IValidationAttribute
    {
        bool Validate(object component, object value, NodeHost configuration);
        string Message { get; set; }
    }

    public interface IAutoCorrectAttribute
    {
        object GetCorrectedValue(object value);
    }
}
