/*
 * Property attribute that validates a COM port string: a value containing "/dev/" is accepted as a
 * Linux device path, otherwise it must be exactly COM followed by a port number from 1 to 256. Any
 * other value, a null, or a non-string gives false.
 */
using System;
using System.Text.RegularExpressions;

namespace  MelviLix.Validators
{
    [AttributeUsage(AttributeTargets.Property)]
    public class COMPortValidator : Attribute, IValidationAttribute
    {
        private string mMessage = "Please enter the correct COM port in format COMx where x is the port number.";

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

        public bool Validate(object component, object value, Data.NodeHost configuration)
        {
            try
            {
                string comString = (string)value;
                if (comString.Contains(@"/dev/"))
                {
                    // linux style com ports
                    return (true);
                }
                // The alternatives cover 1–9, 10–99, 100–199, 200–249 and 250–256. The match is
                // case-sensitive and allows no leading zero, so "com3" and "COM01" fail.
                Regex r = new Regex(@"^COM([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-6])$");
                if (r.IsMatch(comString))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                // Catches the failed cast of a non-string value and the exception thrown for a
                // null string.
                return (false);
            }
            return (false);
        }

        #endregion
    }
}
