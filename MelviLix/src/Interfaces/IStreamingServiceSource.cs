/*
 * Streaming source exposing its image as bytes, frame rate and streaming state; clients start and
 * stop per socket object.
 */
namespace MelviLix.Interfaces
{
    public interface IStreamingServiceSource
    {
        byte[] Image { get; }

        void StartClient(object workSocket);

        void StopClient(object workSocket);

        double StreamingFPS { get; }

        bool Streaming { get; }
    }
}
