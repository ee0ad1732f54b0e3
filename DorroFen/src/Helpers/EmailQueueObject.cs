/*
 * Carries one e-mail's subject, body text and recipient list. EmailRecipientsString joins the
 * recipients as "a; b; ", rebuilding the string on each read and keeping the trailing separator.
 */
using System.Collections.Generic;

namespace DorroFen.Helpers
{
    public class EmailQueueObject
    {
        #region AddressBook Property

        public List<string> AddressBook { get; set; }

        #endregion
        public string Subject { get; set; }

        public string Text { get; set; }

        #region EmailRecipientsString ReadOnly Property
        /// <summary>
        /// An empty AddressBook yields an empty string.
        /// </summary>
        public string EmailRecipientsString
        {
            get {
                string originalPersonsString = "";
                foreach (string p in AddressBook)
                {
                    originalPersonsString += p + "; ";
                }
                return originalPersonsString;
            }

        }
        #endregion
    }
}
