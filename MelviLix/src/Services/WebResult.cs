/*
 * Uniform reply wrapper. On success it carries the value with the message OK. On failure the value
 * is null and the error text is translated in the MelviLix namespace for the given culture.
 * ExceptionToText chooses which exception text is shown.
 */
using System;

namespace MelviLix.Services
{

    [Serializable]
    public class WebResult
    {
        public bool Success;
        public string Message;
        public object Value;
        public WebResult(object value)
        {
            Success = true;
            Value = value;
            Message = "OK";
        }
        public WebResult(MelviLix.NameSpace.NamespaceBrowser ns, System.Globalization.CultureInfo culture, string errorMessage)
        {
            Success = false;
            Value = null;
            Message = ns.Translate("MelviLix", errorMessage, culture);
        }

        public WebResult(MelviLix.NameSpace.NamespaceBrowser ns, System.Globalization.CultureInfo culture, string errorCaption, Exception ex)
        {
            Success = false;
            Value = null;
            Message = ns.Translate("MelviLix", ExceptionToText(ex), culture);
        }

        /// <summary>
        /// The inner exception wins. An inner NodeException gives its Text, and any other inner
        /// exception gives its Message. Only when there is no inner exception does the outer
        /// exception's Text or Message apply. So a NodeException wrapping an IOException yields the
        /// IOException's Message. ex must not be null.
        /// </summary>
        public static string ExceptionToText(Exception ex)
        {
            if (ex.InnerException is MelviLix.Exceptions.NodeException) return ((MelviLix.Exceptions.NodeException)ex.InnerException).Text;
            if (ex.InnerException != null) return ex.InnerException.Message;
            if (ex is MelviLix.Exceptions.NodeException) return ((MelviLix.Exceptions.NodeException)ex).Text;
            return ex.Message;
        }
    }
}
