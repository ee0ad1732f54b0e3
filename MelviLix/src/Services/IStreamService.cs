/*
 * WCF duplex contract: clients send messages to Stream, and the server replies through the
 * StreamResponse callback. Action = "*" routes every action to these operations, and IsOneWay
 * means neither call waits for a reply.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Threading.Tasks;

namespace MelviLix.Services
{
    [ServiceContract(CallbackContract = typeof(IStreamServiceCallback))]
    public interface IStreamService
    {
        [OperationContract(IsOneWay = true, Action = "*")]
        Task Stream(Message msg);
    }

    [ServiceContract]
    public interface IStreamServiceCallback
    {
        [OperationContract(IsOneWay = true, Action = "*")]
        void StreamResponse(Message msg);
    }
}
