// Plain stand-in for the vendor's cloud relay hand-off in the server (NORSAVANServer): the voice
// assistants' requests, which the relay would bring, arrive here as JSON on 127.0.0.1.
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using MelviLix.Data;
using NORSAVANAlexa;
using NORSAVANAlexa.Common;
using NORSAVANGoogleSmartHome;
using NORSAVANGoogleSmartHome.Common;
using Newtonsoft.Json;

namespace NORSAVANServer
{
    /// <summary>
    /// POST Voice/Alexa takes a NORSAVANRequest and POST Voice/GoogleSmartHome a NORSAVANCommand
    /// from the body, hands it to the first node of that type in the Building and answers with
    /// the node's reply as JSON. Any other assistant is not found.
    /// </summary>
    public static class VoiceRoutes
    {
        public static object Answer(NodeHost configuration, HttpListenerContext context, string assistant)
        {
            string json;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                json = reader.ReadToEnd();

            if (assistant == "Alexa")
                return Node<Alexa>(configuration).AlexaRequest(JsonConvert.DeserializeObject<NORSAVANRequest>(json));
            if (assistant == "GoogleSmartHome")
                return Node<GoogleSmartHome>(configuration).GoogleSmartHomeRequest(JsonConvert.DeserializeObject<NORSAVANCommand>(json));
            throw new FileNotFoundException(assistant);
        }

        private static T Node<T>(NodeHost configuration)
        {
            return (T)(object)configuration.GetSubnodeList(typeof(T).FullName + ", " + typeof(T).Assembly.GetName().Name).First().NodeObject;
        }
    }
}
