using System;
using System.Runtime.Serialization;
using MelviLix.Helpers;

namespace MelviLix.References
{
    /// <summary>
    /// Reference to an image node under General\Files\Images, or, when InternalImageName is set,
    /// to a data file of the node ObjectName.
    /// </summary>
    [Serializable]
    public class ImageReference : ReferenceBase, ISerializable, ICloneable
    {
        private const string mImagesPath = @"General\Files\Images\";

        #region Construction

        public ImageReference()
        {
            ObjectName = string.Empty;
        }

        /// <summary>
        /// Takes the image name relative to the images folder, e.g. "Icons\Lamp.svg".
        /// </summary>
        public ImageReference(string imageName)
        {
            ObjectName = mImagesPath + imageName;
        }

        public ImageReference(SerializationInfo info, StreamingContext ctxt)
            : base(info, ctxt)
        {
            if (SerCheck.HasValue(info, "InternalImageName", typeof(string)))
                InternalImageName = (string)info.GetValue("InternalImageName", typeof(string));
        }

        #endregion

        #region Serialize

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("InternalImageName", InternalImageName);
        }

        #endregion

        public override event CMObjectPropertyChangedDelagate PropertyChanged;

        #region Properties

        /// <summary>
        /// File name of the image among the data files of the node ObjectName.
        /// </summary>
        public string InternalImageName { get; set; }

        public bool IsInternal
        {
            get { return !string.IsNullOrEmpty(InternalImageName); }
        }

        /// <summary>
        /// Address of the image on the web service (its Media or InternalImage call); empty when
        /// no image is set.
        /// </summary>
        public string WebPath
        {
            get
            {
                if (string.IsNullOrEmpty(ObjectName))
                    return string.Empty;
                if (IsInternal)
                    return "InternalImage?path=" + Uri.EscapeDataString(ObjectName) + "&name=" + Uri.EscapeDataString(InternalImageName);
                return "Media?source=" + Uri.EscapeDataString(ObjectName);
            }
        }

        #endregion

        #region Methods

        public override void ObjectValueChanged(string path, string objectProperty, object data)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(path, objectProperty, data);
            }
        }

        /// <summary>
        /// The name relative to the images folder (or the data file name), which also tells the
        /// file type.
        /// </summary>
        public override string ToString()
        {
            if (IsInternal)
                return InternalImageName;
            return ObjectName == null ? string.Empty : ObjectName.Replace(mImagesPath, "");
        }

        #endregion
    }
}
