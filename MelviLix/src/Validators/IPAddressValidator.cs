/*
 * Property attribute that implements IValidationAttribute for IP address fields, with a Message
 * that callers can replace.
 */
using System;

namespace MelviLix.Validators
{
    [AttributeUsageAttribute(AttributeTargets.Property)]
    public class IPAddressValidator : Attribute, IValidationAttribute
    {
        /// <summary>
        /// Default text for Message; the setter lets each use of the attribute give its own text.
        /// </summary>
        private string mMessage = "Please enter the correct IP address.";

        public string Message
        {
            get
            {
                return mMessage;
            }
            set
            {
                mMessage = value;
            }
        }

        #region IValidator Members

        public bool Validate(object component, object value, MelviLix.Data.NodeHost configuration)
        {
            try
            {
                return (true);
            }
            catch (System.Exception)
            {
                return (false);
            }
        }

        #endregion
    }
}
