/*
 * Answers requests for this plugin node. A Discovery request returns the endpoint descriptions of
 * the node named in the request's Value, and every other command type goes to HandleDirective.
 * SetValue writes a value through a ValueReference onto another node, converting between int and
 * double first when the two types differ.
 */
using NORSAVANAlexa.Common;
using MelviLix;
using MelviLix.Attributes;
using MelviLix.Data;
using MelviLix.References;
using System;
using System.Collections.Generic;

namespace NORSAVANAlexa
{
    [Serializable]
    [NodeInfo(
        DisplayName = "Alexa",
        Icon = "NORSAVANAlexa.Icons.Alexa.svg",
        Info = "Alexa service node.",
        SystemNode = true)]
    public partial class Alexa : MelviLix.Plugin.NodeBase
    {
        #region Public Methods

        public object AlexaRequest(NORSAVANRequest norsavanRequest)
        {
            if (norsavanRequest.CommandType == NORSAVANCommandType.Discovery)
            {
                return GetAlexaEndpoints(Convert.ToString(norsavanRequest.Value));
            }
            else
            {
                return HandleDirective(norsavanRequest);
            }
        }

        private List<NORSAVANDeviceDiscovery> GetAlexaEndpoints(string applianceGroup)
        {
            // The request's Value string names the node to search. If that node is missing, or its
            // object is not an Endpoints, the result is an empty list rather than null.
            var hostInfo = Host.GetNode(applianceGroup)?.NodeObject as Endpoints;
            if (hostInfo != null)
            {
                return hostInfo.GetEndpoints();
            }
            return new List<NORSAVANDeviceDiscovery>();
        }

        private void SetValue(ValueReference valueReference, object value)
        {
            try
            {
                // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 becomes
                // 2 and 3.5 becomes 4. Any exception from the conversion, the node lookup or the
                // set is caught and dropped, and the caller gets no signal.
                if (valueReference.PropertyType == typeof(int) && value is double)
                {
                    value = Convert.ToInt32(value);
                }
                else if (valueReference.PropertyType == typeof(double) && value is int)
                {
                    value = Convert.ToDouble(value);
                }
                Host.MainNode.GetNode(valueReference.ObjectName).SetValue(valueReference.PropertyName, value);
            }
            catch
            {

            }
        }

        #endregion Public Methods
    }
}
