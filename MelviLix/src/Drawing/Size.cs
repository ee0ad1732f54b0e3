/*
 * Serializable integer size, with Width and Height exposed as properties. It serializes under the
 * keys "width" and "height", and ToString gives "Width; Height", for example "640; 480".
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using MelviLix.Helpers;

namespace MelviLix.Drawing
{
    [Serializable]
    [TypeConverter(typeof(SizeConverter))]
    public struct Size : ISerializable
    {
        #region Private Fields

        int mWidth;
        int mHeight;

        #endregion Private Fields

        #region Public Constructors

        public Size(int width, int height)
        {
            mWidth = width;
            mHeight = height;
        }

        /// <summary>
        /// Both values start at zero. Any failure is swallowed, so if "height" is missing Width
        /// keeps its value and Height stays 0.
        /// </summary>
        public Size(SerializationInfo info, StreamingContext context)
        {
            mWidth = 0;
            mHeight = 0;
            try
            {
                mWidth = (int)info.GetValue("width", typeof(int));
                mHeight = (int)info.GetValue("height", typeof(int));
            }
            catch (Exception) { }
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// These keys must match the ones the constructor reads.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("width", mWidth);
            info.AddValue("height", mHeight);
        }

        public override string ToString()
        {
            return Width + "; " + Height;
        }

        #endregion Public Methods
        public int Width
        {
            get { return mWidth; }
            set { mWidth = value; }
        }

        public int Height
        {
            get { return mHeight; }
            set { mHeight = value; }
        }
    }
}
