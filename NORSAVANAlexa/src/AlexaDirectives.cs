using NORSAVANAlexa.Common;
using MelviLix.References;
using MelviLix.ValueTypes;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NORSAVANAlexa
{
    public partial class Alexa
    {
        #region Private Methods

        /// <summary>
        /// Finds the endpoint whose node ID is HostId and acts through the reference bound to the
        /// requested capability: Set and SetDelta write the value, Get reads it (All reads every
        /// bound value) and Run calls the bound function. Values carries the value after the
        /// directive. An unknown endpoint gives DeviceNotFound, an unbound reference NotFound and a
        /// directive the reference cannot take InvalidRequest.
        /// </summary>
        private NORSAVANResponse HandleDirective(NORSAVANRequest norsavanRequest)
        {
            var response = new NORSAVANResponse() { Status = NORSAVANResponseStatus.Ok, Values = new List<NORSAVANReferenceValue>() };
            var endpoint = Host.GetSubnodeList("NORSAVANAlexa.Endpoint, NORSAVANAlexa").FirstOrDefault(x => x.ID == norsavanRequest.HostId)?.NodeObject as Endpoint;
            if (endpoint == null)
            {
                response.Status = NORSAVANResponseStatus.DeviceNotFound;
                return response;
            }

            var references = GetReferences(endpoint);
            try
            {
                if (norsavanRequest.CommandType == NORSAVANCommandType.Get && norsavanRequest.Reference == NORSAVANReference.All)
                {
                    foreach (var item in references)
                    {
                        if (item.Value is ValueReference boundReference && !boundReference.Empty)
                        {
                            response.Values.Add(new NORSAVANReferenceValue() { ReferenceName = item.Key, Value = boundReference.Value });
                        }
                    }
                    return response;
                }

                object reference;
                if (!references.TryGetValue(norsavanRequest.Reference, out reference))
                {
                    response.Status = NORSAVANResponseStatus.InvalidRequest;
                    return response;
                }
                var valueReference = reference as ValueReference;
                var functionReference = reference as FunctionReference;
                if (valueReference != null ? valueReference.Empty : functionReference.Empty)
                {
                    response.Status = NORSAVANResponseStatus.NotFound;
                    return response;
                }

                switch (norsavanRequest.CommandType)
                {
                    case NORSAVANCommandType.Run when functionReference != null:
                        functionReference.ExecuteFunctionNewThread();
                        return response;
                    case NORSAVANCommandType.Set when valueReference != null:
                        SetValue(valueReference, GetRequestValue(valueReference, norsavanRequest.Value));
                        break;
                    case NORSAVANCommandType.SetDelta when valueReference != null && (valueReference.PropertyType == typeof(int) || valueReference.PropertyType == typeof(double)):
                        SetValue(valueReference, Convert.ToDouble(valueReference.Value) + Convert.ToDouble(norsavanRequest.Value));
                        break;
                    case NORSAVANCommandType.Get when valueReference != null:
                        break;
                    default:
                        response.Status = NORSAVANResponseStatus.InvalidRequest;
                        return response;
                }
                response.Values.Add(new NORSAVANReferenceValue() { ReferenceName = norsavanRequest.Reference, Value = valueReference.Value });
            }
            catch (Exception)
            {
                response.Status = NORSAVANResponseStatus.UnknownError;
            }
            return response;
        }

        /// <summary>
        /// Turns the request value into the bound value's type. An enum value (thermostat mode,
        /// input) takes the option whose text equals the requested name, ignoring case, and is
        /// written back whole. Values read from JSON (long, text such as a colour, objects) are
        /// converted to the property type; int and double are left to SetValue.
        /// </summary>
        private object GetRequestValue(ValueReference valueReference, object value)
        {
            if (valueReference.Value is NORSAVANEnum norsavanEnum && value is string)
            {
                var item = norsavanEnum.StatusValues.FirstOrDefault(x => string.Equals(x.Text, (string)value, StringComparison.OrdinalIgnoreCase));
                if (item != null)
                {
                    norsavanEnum.Mode = item.Value;
                }
                return norsavanEnum;
            }
            if (value is JToken || value is long || value is string)
            {
                return JToken.FromObject(value).ToObject(valueReference.PropertyType);
            }
            return value;
        }

        /// <summary>
        /// The endpoint's reference for each capability, in NORSAVANReference order.
        /// </summary>
        private static Dictionary<NORSAVANReference, object> GetReferences(Endpoint endpoint)
        {
            return new Dictionary<NORSAVANReference, object>()
            {
                { NORSAVANReference.Scene, endpoint.SceneReference },
                { NORSAVANReference.Power, endpoint.PowerReference },
                { NORSAVANReference.PowerLevel, endpoint.PowerLevelReference },
                { NORSAVANReference.Percentage, endpoint.PercentageReference },
                { NORSAVANReference.EndpointHealth, endpoint.EndpointHealthReference },
                { NORSAVANReference.TemperatureSensor, endpoint.TemperatureSensorReference },
                { NORSAVANReference.TargetSetpoint, endpoint.TargetSetpointReference },
                { NORSAVANReference.LowerSetpoint, endpoint.LowerSetpointReference },
                { NORSAVANReference.UpperSetpoint, endpoint.UpperSetpointReference },
                { NORSAVANReference.ThermostatMode, endpoint.ThermostatModeReference },
                { NORSAVANReference.Lock, endpoint.LockReference },
                { NORSAVANReference.Brightness, endpoint.BrightnessReference },
                { NORSAVANReference.Color, endpoint.ColorReference },
                { NORSAVANReference.ColorTemperature, endpoint.ColorTemperatureReference },
                { NORSAVANReference.Volume, endpoint.VolumeReference },
                { NORSAVANReference.Mute, endpoint.MuteReference },
                { NORSAVANReference.Play, endpoint.PlayReference },
                { NORSAVANReference.Pause, endpoint.PauseReference },
                { NORSAVANReference.Stop, endpoint.StopReference },
                { NORSAVANReference.StartOver, endpoint.StartOverReference },
                { NORSAVANReference.Previous, endpoint.PreviousReference },
                { NORSAVANReference.Next, endpoint.NextReference },
                { NORSAVANReference.Rewind, endpoint.RewindReference },
                { NORSAVANReference.FastForward, endpoint.FastForwardReference },
                { NORSAVANReference.Input, endpoint.InputReference }
            };
        }

        #endregion Private Methods
    }
}
