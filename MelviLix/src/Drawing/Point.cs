/*
 * Serializable integer point, with X and Y exposed as properties. It serializes under the keys "x"
 * and "y", and ToString gives "X; Y", for example "3; 4".
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using MelviLix.Helpers;

namespace MelviLix.Drawing
{
    [Serializable]
    [TypeConverter(typeof(PointConverter))]
    public struct Point : ISerializable
    {
        #region Private Fields

        int mX;
        int mY;

        #endregion Private Fields

        #region Public Constructors

        public Point(int left, int top)
        {
            mX = left;
            mY = top;
        }

        /// <summary>
        /// Both coordinates start at zero. Any failure is swallowed, so if "y" is missing X keeps
        /// its value and Y stays 0.
        /// </summary>
        public Point(SerializationInfo info, StreamingContext context)
        {
            mX = 0;
            mY = 0;
            try
            {
                mX = (int)info.GetValue("x", typeof(int));
                mY = (int)info.GetValue("y", typeof(int));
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
            info.AddValue("x", mX);
            info.AddValue("y", mY);
        }

        public override string ToString()
        {
            return X + "; " + Y;
        }

        #endregion Public Methods

        #region Public Properties

        public int X
        {
            get { return mX; }
            set { mX = value; }
        }

        public int Y
        {
            get { return mY; }
            set { mY = value; }
        }

        #endregion Public Properties
    }
}
