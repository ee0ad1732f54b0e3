/*
 * Media file located by Path: write from a stream, read as a stream, delete, or move to another
 * path.
 */
using System.IO;

namespace MelviLix.Plugin
{
    public interface IMediaFile
    {
        void SetDataFile(Stream ms);

        Stream GetDataFile();

        void DeleteDataFile();
        
        void MoveData(string path);
        
        string Path { get; set; }
    }
}
