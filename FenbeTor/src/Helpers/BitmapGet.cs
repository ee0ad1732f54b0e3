/*
 * Loads bitmaps from embedded assembly resources and from media or data files reached through a
 * node's config. SVG content is rendered at a requested square size, and other formats are decoded
 * directly. GetIcon and GetMedia each check a static cache first: IconBuffer is keyed by assembly,
 * resource and size, and MediaBuffer by web path and size. On a miss they load the image and store
 * it, and on failure they return an uncached blank bitmap. Repeated requests therefore return the
 * same shared Bitmap instance.
 */
using MelviLix.Data;
using MelviLix.References;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Svg;

namespace FenbeTor.Helpers
{
    public static class BitmapGet
    {

        /// <summary>
        /// Maps the composite string built in AddIconBuffer to a Bitmap; nothing in this class
        /// removes entries.
        /// </summary>
        public static Hashtable IconBuffer = new Hashtable();

        /// <summary>
        /// "Spinner" is the only GIF; any other name becomes an SVG path, e.g. "Close" gives
        /// "NORSAVANImages.Main.Close.svg".
        /// </summary>
        public static Bitmap GetCommonIcon(string image, int size = 0)
        {
            Bitmap result = null;
            if (image == "Spinner")
            {
                result = GetIcon("NORSAVANImages", "NORSAVANImages.Main.Spinner.gif", size);
            }
            else
            {
                result = GetIcon("NORSAVANImages", "NORSAVANImages.Main." + image + ".svg", size);
            }
            return result;
        }

        public static Bitmap GetIcon(string assembly, string icon, int size)
        {
            try
            {
                var buffer = GetIconBuffer(assembly, icon, size);
                if (buffer != null) return buffer;
                // Reached only on a cache miss.
                using (Stream stream = Assembly.Load(assembly).GetManifestResourceStream(icon))
                {
                    if (stream != null)
                    {
                        // Case-insensitive substring test, so ".SVG" also takes the SVG path.
                        if (icon.ToLower().Contains(".svg"))
                        {
                            SvgDocument svgDocument = SvgDocument.Open<SvgDocument>(stream);
                            // A size of zero or less keeps the document's own dimensions.
                            if (size > 0)
                            {
                                svgDocument.Width = size;
                                svgDocument.Height = size;
                            }
                            var bitmap = svgDocument.Draw();
                            AddIconBuffer(assembly, icon, size, bitmap);
                            return bitmap;
                        }
                        // The resource stream is disposed when the using block ends, so the bitmap
                        // is decoded from an in-memory copy instead.
                        var ibitmap = new Bitmap(CopyToMemory(stream));
                        AddIconBuffer(assembly, icon, size, ibitmap);
                        return ibitmap;
                    }
                }
            }
            catch (Exception) { }
            // This runs when the resource is absent (null stream) or loading throws. A size of
            // zero or less gives 1×1. The fallback is not cached, so the next call tries again.
            return size > 0 ? new Bitmap(size, size) : new Bitmap(1, 1);
        }

        public static void AddIconBuffer(string assembly, string key, int size, Bitmap bmp)
        {
            // Key format is "assembly; resource; size", e.g. "NORSAVANImages;
            // NORSAVANImages.Main.Spinner.gif; 16". Hashtable.Add throws if the key is already
            // present.
            IconBuffer.Add(assembly + "; " + key + "; " + size, bmp);
        }

        public static Bitmap GetIconBuffer(string assembly, string key, int size)
        {
            // The Hashtable indexer yields null for an unknown key, which becomes a null return.
            var bmp = IconBuffer[assembly + "; " + key + "; " + size];
            if (bmp is Bitmap) return (Bitmap)bmp;
            return null;
        }

        /// <summary>
        /// Lookups scan the whole list linearly.
        /// </summary>
        public static List<MediaBufferItem> MediaBuffer = new List<MediaBufferItem>();

        public static Bitmap GetMedia(NodeHost mainNode, ImageReference image, int size)
        {
            try
            {
                var buffer = GetMediaBuffer(image, size);
                if (buffer != null) return buffer;
                // With size 0, new Bitmap(0, 0) throws ArgumentException, which the catch turns
                // into the 1×1 result.
                if (mainNode.ImagesHost == null || mainNode.Config == null || mainNode.Config.WebService == null) return new Bitmap(size, size);
                // External images come from the media store; internal ones are read as a named
                // data file within the object.
                if (!image.IsInternal)
                {
                    using (Stream stream = mainNode.Config.GetMediaFile(image.ObjectName))
                    {
                        var bitmap = BitmapFromStream(stream, image.ToString(), size);
                        AddMediaBuffer(image, size, bitmap);
                        return bitmap;
                    }
                }
                else
                {
                    using (Stream stream = mainNode.Config.GetDataFile(image.ObjectName, image.InternalImageName))
                    {
                        var bitmap = BitmapFromStream(stream, image.ToString(), size);
                        AddMediaBuffer(image, size, bitmap);
                        return bitmap;
                    }
                }
            }
            catch (Exception) { }
            // Not cached, so a failed load is retried on the next request.
            return new Bitmap(1, 1);
        }

        public static void ResetMedia(ImageReference image)
        {
            // Drops every cached size for this path.
            MediaBuffer.RemoveAll(x => x.Key == image.WebPath);
        }

        public static void AddMediaBuffer(ImageReference key, int size, Bitmap bmp)
        {
            MediaBuffer.Add(new MediaBufferItem { Key = key.WebPath, Size = size, Bitmap = bmp });
        }

        public static Bitmap GetMediaBuffer(ImageReference key, int size)
        {
            // A miss for this size clears all sizes cached for the path. For example, asking for
            // 32 after 16 discards the 16 entry before loading 32.
            var buf = MediaBuffer.FirstOrDefault(x => x.Key == key.WebPath && x.Size == size);
            if (buf != null) return buf.Bitmap;
            ResetMedia(key);
            return null;
        }

        private static Bitmap BitmapFromStream(Stream stream, string name, int size)
        {
            if (name.ToLower().Contains(".svg"))
            {
                if (size > 0)
                {
                    var doc = SvgDocument.Open<SvgDocument>(stream);
                    // A 512×256 document gets a 0,0,255,255 view box before being forced square.
                    if (doc.Width.Value == 512f)
                    {
                        if (doc.Height.Value == 256f)
                        {
                            SvgViewBox box = new SvgViewBox(0, 0, 255, 255);
                            doc.ViewBox = box;
                        }
                    }
                    doc.Width = new SvgUnit(size);
                    doc.Height = new SvgUnit(size);
                    return doc.Draw();
                }
                // With no size, the SVG is drawn at its own dimensions.
                return SvgDocument.Open<SvgDocument>(stream).Draw();
            }
            // Non-SVG data is copied so the bitmap stays valid after the caller disposes the
            // source stream.
            return new Bitmap(CopyToMemory(stream));
        }

        private static MemoryStream CopyToMemory(Stream stream)
        {
            // The bitmap keeps reading this copy, so it is left open for the bitmap's lifetime.
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            ms.Position = 0;
            return ms;
        }

        public static Bitmap GetImageFromBytes(byte[] bytes, string name, int size)
        {
            using (var ms = new MemoryStream(bytes))
            {
                // The bytes are not cached, and disposing ms afterwards is harmless because the
                // bitmap uses its own copy or a rendered SVG.
                return BitmapFromStream(ms, name, size);
            }

        }
    }
}
