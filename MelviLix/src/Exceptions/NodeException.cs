/*
 * Exception type that carries a Path and a Text string and serializes just these two values under
 * the keys "Path" and "Text".
 */
using System;
using System.Runtime.Serialization;

namespace MelviLix.Exceptions
{
    [Serializable]
    public class NodeException : System.Exception, ISerializable
    {
        public string Path { get; set; }
        public string Text { get; set; }
        public NodeException() 
        {
            this.Path = "";
            this.Text = "";
        }

        /// <summary>
        /// If "Path" is missing, reading stops there and both properties stay null; the error is
        /// swallowed.
        /// </summary>
        public NodeException(SerializationInfo info, StreamingContext ctxt)
        {
            try
            {
                Path = (string)info.GetValue("Path", typeof(string));
                Text = (string)info.GetValue("Text", typeof(string));
            }
            catch (System.Exception)
            {
            }
        }

        public override void GetObjectData(
            SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Path", Path);
            info.AddValue("Text", Text);
        }

        public NodeException(string path, string text)
        {
            this.Path = path;
            this.Text = text;
        }
    }
}
