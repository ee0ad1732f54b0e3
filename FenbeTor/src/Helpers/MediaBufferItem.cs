using System.Drawing;

namespace FenbeTor.Helpers
{
    /// <summary>
    /// A media image in BitmapGet's buffer: its web path, the size it was drawn at and the bitmap.
    /// </summary>
    public class MediaBufferItem
    {
        public string Key { get; set; }
        public int Size { get; set; }
        public Bitmap Bitmap { get; set; }
    }
}
