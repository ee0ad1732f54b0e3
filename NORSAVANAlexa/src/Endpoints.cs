/*
 * Builds the discovery list for the Alexa node. It walks this node's Endpoint subnodes and records
 * one capability for each non-empty reference. It then returns one entry per endpoint that has at
 * least one capability. Alexa.GetAlexaEndpoints calls GetEndpoints after finding this node by
 * name.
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
        DisplayName = "Endpoints",
        Icon = "NORSAVANAlexa.Icons.Alexa.svg",
        Info = "Alexa endpoints node.",
        Parents = "NORSAVANAlexa.Alexa, NORSAVANAlexa")]
    public class Endpoints : MelviLix.Plugin.NodeBase
    {

        #region Public Methods

        /// <summary>
        /// Builds a new list on each call. With no Endpoint subnodes, or none with a reference set,
        /// the list is empty but never null.
        /// </summary>
        public List<NORSAVANDeviceDiscovery> GetEndpoints()
        {
            var result = new List<NORSAVANDeviceDiscovery>();
            
            // The string is the assembly-qualified Endpoint type name. Each subnode's NodeObject
            // is cast directly to Endpoint, so an object of any other type there throws
            // InvalidCastException and aborts the whole list.
            foreach (var subnode in Host.GetSubnodeList("NORSAVANAlexa.Endpoint, NORSAVANAlexa"))
            {
                var endpoint = (Endpoint)subnode.NodeObject;
                // The references and categories lists are created fresh for each subnode, so no
                // two discovery entries share a list.
                var references = new List<NORSAVANReference>();
                // Exactly one category is sent: the endpoint's DisplayCategory, which is OTHER
                // unless it was changed.
                var displayCategories = new List<AlexaDisplayCategory>();
                displayCategories.Add(endpoint.DisplayCategory);
                // The checks run in a fixed order that differs from the NORSAVANReference enum
                // order, and References keeps that order. Example: an endpoint with only Mute and
                // Power set yields [Power, Mute], because Power is checked first. Each check reads
                // Empty directly, relying on the Endpoint constructor having created every
                // reference.
                if (!endpoint.BrightnessReference.Empty)
                {
                    references.Add(NORSAVANReference.Brightness);
                }
                if (!endpoint.ColorReference.Empty)
                {
                    references.Add(NORSAVANReference.Color);
                }
                if (!endpoint.LockReference.Empty)
                {
                    references.Add(NORSAVANReference.Lock);
                }
                if (!endpoint.PercentageReference.Empty)
                {
                    references.Add(NORSAVANReference.Percentage);
                }
                if (!endpoint.PowerReference.Empty)
                {
                    references.Add(NORSAVANReference.Power);
                }
                if (!endpoint.PowerLevelReference.Empty)
                {
                    references.Add(NORSAVANReference.PowerLevel);
                }
                if (!endpoint.VolumeReference.Empty)
                {
                    references.Add(NORSAVANReference.Volume);
                }
                if (!endpoint.MuteReference.Empty)
                {
                    references.Add(NORSAVANReference.Mute);
                }
                if (!endpoint.TemperatureSensorReference.Empty)
                {
                    references.Add(NORSAVANReference.TemperatureSensor);
                }
                if (!endpoint.EndpointHealthReference.Empty)
                {
                    references.Add(NORSAVANReference.EndpointHealth);
                }
                if (!endpoint.ColorTemperatureReference.Empty)
                {
                    references.Add(NORSAVANReference.ColorTemperature);
                }
                if (!endpoint.InputReference.Empty)
                {
                    references.Add(NORSAVANReference.Input);
                }
                if (!endpoint.TargetSetpointReference.Empty)
                {
                    references.Add(NORSAVANReference.TargetSetpoint);
                }
                if (!endpoint.LowerSetpointReference.Empty)
                {
                    references.Add(NORSAVANReference.LowerSetpoint);
                }
                if (!endpoint.UpperSetpointReference.Empty)
                {
                    references.Add(NORSAVANReference.UpperSetpoint);
                }
                if (!endpoint.ThermostatModeReference.Empty)
                {
                    references.Add(NORSAVANReference.ThermostatMode);
                }
                if (!endpoint.PlayReference.Empty)
                {
                    references.Add(NORSAVANReference.Play);
                }
                if (!endpoint.PauseReference.Empty)
                {
                    references.Add(NORSAVANReference.Pause);
                }
                if (!endpoint.StopReference.Empty)
                {
                    references.Add(NORSAVANReference.Stop);
                }
                if (!endpoint.StartOverReference.Empty)
                {
                    references.Add(NORSAVANReference.StartOver);
                }
                if (!endpoint.PreviousReference.Empty)
                {
                    references.Add(NORSAVANReference.Previous);
                }
                if (!endpoint.NextReference.Empty)
                {
                    references.Add(NORSAVANReference.Next);
                }
                if (!endpoint.RewindReference.Empty)
                {
                    references.Add(NORSAVANReference.Rewind);
                }
                if (!endpoint.FastForwardReference.Empty)
                {
                    references.Add(NORSAVANReference.FastForward);
                }
                if (!endpoint.SceneReference.Empty)
                {
                    references.Add(NORSAVANReference.Scene);
                }


                // An endpoint with no reference set is left out entirely, so a named Endpoint with
                // nothing bound never appears in discovery and cannot be addressed by HostId.
                if (references.Count > 0)
                {
                    // HostId is the subnode ID, which directive requests carry back in
                    // NORSAVANRequest.HostId to identify the endpoint.
                    var deviceDiscovery = new NORSAVANDeviceDiscovery()
                    {
                        HostId = subnode.ID,
                        References = references,
                        Manufacturer = endpoint.Manufacturer,
                        Name = endpoint.Name,
                        Description = endpoint.Description,
                        DisplayCategories = displayCategories
                    };
                    result.Add(deviceDiscovery);
                }
            }
            return result;
        }

        #endregion
    }
}
