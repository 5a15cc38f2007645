using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Drawing
{
    using DateTime = System.DateTime;
    /// <summary>
    /// Summary description for VallaraImageHelper.
    /// </summary>
    public static class VallaraImageHelper
    {
        /// <summary>
        /// Create the delegate instance.
        /// </summary>
        public readonly static Image.GetThumbnailImageAbort AbortCallback = new Image.GetThumbnailImageAbort(_thumbnailCallback);

        /// <summary>
        /// Convert the passed Image object in the destination file (BMP GIF JPG TIFF PNG).
        /// </summary>
        /// <param name="sourceFile">Source Image Object</param>
        /// <param name="destFile">Destination full path filename</param>
        public static void ConvertImageFile(Image sourceFile, string destFile)
        {
            // Any failure, including a missing encoder or an invalid path, is rethrown wrapped in
            // a VallaraException that names the destination file.
            try
            {
                // A new bitmap of the same size is created so that saving writes a separate copy
                // and the caller's image is left unchanged.
                using (Image convImage = new Bitmap(sourceFile, sourceFile.Width, sourceFile.Height))
                {
                    Graphics imgGraphic = Graphics.FromImage(convImage);
                    imgGraphic.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    imgGraphic.SmoothingMode = SmoothingMode.HighQuality;
                    imgGraphic.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    imgGraphic.CompositingQuality = CompositingQuality.HighQuality;
                    imgGraphic.DrawImage(sourceFile, 0, 0, sourceFile.Width, sourceFile.Height);

                    ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
                    // The encoder is picked from the destination extension, not from the source
                    // image format.
                    ImageCodecInfo encoder = _getEncoder(destFile);

                    // Use an EncoderParameters object
                    EncoderParameters enParams = new EncoderParameters(2);
                    // The same compression and quality parameters are passed whatever encoder is
                    // chosen.
                    enParams.Param[0] = new EncoderParameter(Encoder.Compression, 2L);
                    enParams.Param[1] = new EncoderParameter(Encoder.Quality, 100L);
                    
                    convImage.Save(destFile, encoder, enParams);
                }
            }
            catch (Exception ee)
            {
                VallaraException ex = new VallaraException
                    (ee, "Error while converting image to " + destFile);
                throw ex;
            }
        }

        /// <summary>
        /// Resize the image between two given width and height.  
        /// </summary>
        /// <param name="sourceFile">path in source image file</param>
        /// <param name="destFile">path to destination image file</param>
        /// <param name="maxWidth">maximum value of width</param>
        /// <param name="maxHeight">maximum value of the height</param>
        /// <returns></returns>
        public static bool ResizeImageFile(string sourceFile, string destFile, int maxWidth, int maxHeight)
        {
            // This never returns false. A failure always throws, so the result is true whenever
            // the method returns.
            bool ret = false;

            try
            {
                int finalWidth = maxWidth;
                int finalHeight = maxHeight;

                // An unreadable source loads as a 1x1 placeholder, so the method still writes a
                // 1x1 output file instead of failing.
                Image convImage = ImageFromFile(sourceFile);

                //  if image smaller than width maximum, don't have to resize ==> set width 
                //  maximum to current  longuest width, to preserve the height ratio. 
                if (convImage.Width < maxWidth) 
                { 
                    finalWidth = convImage.Width;
                }

                //calc the height ratio to preserve the actual height of the image
                finalHeight = (int)System.Math.Round(convImage.Height / (convImage.Width / (double)finalWidth));
                

                // If the height still exceeds the limit, the width is derived from the height
                // limit and the height is recomputed from it. For example, a 400x800 source with a
                // 200x300 limit gives a width of round(400 / (800 / 300)) = 150 and a height of
                // 300.
                if(finalHeight > maxHeight)
                {
                    finalWidth = (int)System.Math.Round(convImage.Width / (convImage.Height / (double)maxHeight));
                    finalHeight = (int)System.Math.Round(convImage.Height / (convImage.Width / (double)finalWidth));
                }
                else
                {
                    // sinon je garde la largeur
                }

                Image dest = new Bitmap(finalWidth, finalHeight);
                Graphics imgGraphic = Graphics.FromImage(dest);
                imgGraphic.InterpolationMode = InterpolationMode.HighQualityBicubic;
                imgGraphic.SmoothingMode = SmoothingMode.HighQuality;
                imgGraphic.PixelOffsetMode = PixelOffsetMode.HighQuality;
                imgGraphic.CompositingQuality = CompositingQuality.HighQuality;
                imgGraphic.DrawImage(convImage, 0, 0, finalWidth, finalHeight);
                imgGraphic.Dispose();

                //MUST RELEASE FILE STREAM TO ALLOW FURTHER IO OPERATION ON SRC FILE
                convImage.Dispose();
                convImage = null;


                ImageCodecInfo encoder = _getEncoder(destFile);

                // Use an EncoderParameters object
                EncoderParameters enParams = new EncoderParameters(2);
                enParams.Param[0] = new EncoderParameter(Encoder.Compression, 2L);
                enParams.Param[1] = new EncoderParameter(Encoder.Quality, 100L);
                dest.Save(destFile, encoder, enParams);
                dest.Dispose();

                //reset the last access time of the file so it doesn't use cache.
                File.SetLastAccessTime(destFile, DateTime.Now);

                ret = true;
            }
            catch (Exception ee)
            {
                VallaraException ex = new VallaraException
                    (ee, "Error while resizing image file : " + sourceFile);
                throw ex;
            }

            return ret;
        }

        /// <summary>
        /// Resize the image so that it fits within the given maximum width
        /// and maximum height, preserving its ratio.
        /// </summary>
        /// <param name="sourceFile">path to source image file</param>
        /// <param name="destFile">path to destination image</param>
        /// <param name="width">maximum value of the width</param>
        /// <param name="height">maximum value of the height</param>
       public static void ResizeImageFamily(string sourceFile, string destFile, int width, int height)
        {
            Image convImage = null;
            Image dest = null;
            Graphics imgGraphic = null;
            try
            {
                // An unreadable source becomes a 1x1 placeholder, which then gets scaled up to the
                // height limit.
                convImage = ImageFromFile(sourceFile);
                int h = height;
                int w = width;
                // get source image dimension
                double iH = convImage.Height;
                double iW = convImage.Width;
                double num;

                // condition 1: width > Width
                if (iW > w)
                {
                    // condition 2: width > height
                    if (iW > iH)
                    {
                        //convertion scale
                        num = w / iW;
                        // adjust width
                        iW = w;
                        // adjust height
                        iH = iH * num;
                    }
                    else // h > w
                    {

                        num = h / iH;
                        // adjust height
                        iH = h;
                        // adjust width
                        iW = iW * num;

                        // width is still greater than maximum width
                        if (iW > w)
                        {
                            num = w / iW;
                            // adjust width
                            iW = w;
                            // adjust height
                            iH = iH * num;
                        }
                    }
                        
                }
                else //h > Height
                {

                    num = h / iH;
                    // adjust height
                    iH = h;
                    // adjust width
                    iW = iW * num;

                    // width is still greater than maximum width
                    if (iW > w)
                    {
                        num = w / iW;
                        // adjust width
                        iW = w;
                        // adjust height
                        iH = iH * num;
                    }
                }

                // The sizes are truncated, not rounded. A dimension below 1 makes the Bitmap
                // constructor throw, which is then wrapped.
                width = (int)iW;
                height = (int)iH;

                dest = new Bitmap(width, height);
                imgGraphic = Graphics.FromImage(dest);
                imgGraphic.InterpolationMode = InterpolationMode.HighQualityBicubic;
                imgGraphic.SmoothingMode = SmoothingMode.HighQuality;
                imgGraphic.PixelOffsetMode = PixelOffsetMode.HighQuality;
                imgGraphic.CompositingQuality = CompositingQuality.HighQuality;
                imgGraphic.DrawImage(convImage, 0, 0, width, height);

                //MUST RELEASE FILE STREAM TO ALLOW FURTHER IO OPERATION ON SRC FILE
                convImage.Dispose();
                convImage = null;

                ImageCodecInfo encoder = _getEncoder(destFile);

                // Use an EncoderParameters object
                EncoderParameters enParams = new EncoderParameters(2);
                enParams.Param[0] = new EncoderParameter(Encoder.Compression, 2L);
                enParams.Param[1] = new EncoderParameter(Encoder.Quality, 100L);
                dest.Save(destFile, encoder, enParams);
            }
            catch (Exception ee)
            {
                VallaraException ex = new VallaraException
                    (ee, "Error while resizing image file : " + sourceFile);
                throw ex;
            }
            finally
            {
                if (imgGraphic != null) imgGraphic.Dispose();
                if (dest != null) dest.Dispose();
                if (convImage != null) convImage.Dispose();
            }
        }

        /// <summary>
        /// Used to get an Image object from a file :
        /// - when the file can be loaded : load image from file
        /// - when the file cannot be loaded : return a 1x1 image
        /// </summary>
        /// <param name="sourceFile">path to the image</param>
        /// <returns>an Image object</returns>
        public static Image ImageFromFile(string sourceFile)
        {
            Image img;
            try
            {
                // Image.FromFile keeps the file locked until the image is disposed.
                img = Image.FromFile(sourceFile);

                return img;
            }
            catch (System.OutOfMemoryException)
            {
                // GDI+ reports unrecognised image data as OutOfMemoryException. This and any other
                // failure both produce a 1x1 bitmap and a warning instead of an exception.
                img = new Bitmap(1, 1);
                VallaraLog.Warning("INVALID_IMAGE", "try to load an invalid image : " + sourceFile);

                return img;
            }
            catch(Exception)
            {
                img = new Bitmap(1, 1);
                VallaraLog.Warning("INVALID_IMAGE", "try to load an invalid image : " + sourceFile);
                
                return img;
            }
        }

        public static void ResizeImageStream(Image image, Stream stream, int width, int height)
        {
            try
            {
                // The shorter side is fitted to its target and the other side scales with it. For
                // example, a 400x800 image with a target width of 100 has a ratio of 4, so its
                // height becomes 200 and the given height is ignored.
                if (image.Width<image.Height)
                {
                    float ratio = image.Width / (float)width;
                    height=(int)(image.Height / ratio);
                }
                else
                {
                    float ratio = image.Height / (float)height;
                    width=(int)(image.Width / ratio);
                }


                Image dest = new Bitmap(width, height);
                Graphics imgGraphic = Graphics.FromImage(dest);
                imgGraphic.InterpolationMode = InterpolationMode.HighQualityBicubic;
                imgGraphic.SmoothingMode = SmoothingMode.HighQuality;
                imgGraphic.PixelOffsetMode = PixelOffsetMode.HighQuality;
                imgGraphic.CompositingQuality = CompositingQuality.HighQuality;
                imgGraphic.DrawImage(image, 0, 0, width, height);
                imgGraphic.Dispose();

                ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
                // The encoder is chosen by its position in the list returned by the system; the
                // same ordering is relied on in _getEncoder.
                ImageCodecInfo encoder = encoders[1];

                if (image.RawFormat.Equals(ImageFormat.Bmp)) encoder = encoders[0];
                else if (image.RawFormat.Equals(ImageFormat.Gif)) encoder = encoders[2];
                else if (image.RawFormat.Equals(ImageFormat.Tiff)) encoder = encoders[3];
                else if (image.RawFormat.Equals(ImageFormat.Png)) encoder = encoders[4];

                // Use an EncoderParameters object
                EncoderParameters enParams = new EncoderParameters(2);
                enParams.Param[0] = new EncoderParameter(Encoder.Compression, 2L);
                enParams.Param[1] = new EncoderParameter(Encoder.Quality, 100L);

                // MUST DISPOSE THE IMAGE WITH A EMPTY FILE BEFORE SAVING...
                image.Dispose();
                image = null;



                //WARNING: le stream doit aussi etre Dispose()...
                dest.Save(stream, encoder, enParams);
                dest.Dispose();
            }
            catch (Exception ee)
            {
                VallaraException ex = new VallaraException
                    (ee, "Error while resizing image");
                throw ex;
            }
        }

        /// <summary>
        /// Returning false tells GDI+ never to abort thumbnail creation.
        /// </summary>
        private static bool _thumbnailCallback()
        {
            return false;
        }

        /// <summary>
        /// Finds the encoder used for the destination file, use source file image jpg=default.
        /// </summary>
        /// <param name="destFile">Full path file to image file.</param>
        /// <returns>Codec info object = image file encoder</returns>
        private static ImageCodecInfo _getEncoder(string destFile)
        {
            ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
             
            // default encoder = jpg
            ImageCodecInfo encoder = encoders[1];

            // Only ".bmp", ".gif", ".tiff" and ".png" are matched, without regard to case. Any
            // other extension, including ".tif" or none at all, gets the default encoder.
            string dstExt = Path.GetExtension(destFile);
            if (dstExt.Equals(".bmp", StringComparison.InvariantCultureIgnoreCase))
            {
                encoder = encoders[0];
            }
            else if (dstExt.Equals(".gif", StringComparison.InvariantCultureIgnoreCase))
            {
                encoder = encoders[2];
            }
            else if (dstExt.Equals(".tiff", StringComparison.InvariantCultureIgnoreCase))
            {
                encoder =encoders[3];
            }
            else if (dstExt.Equals(".png", StringComparison.InvariantCultureIgnoreCase))
            {
                encoder = encoders[4];
            }
             
            return encoder;
        }

        /// <summary> Create an Image from a byte[].</summary>
        /// <param name="bytes">Byte[] to create image from.</param>
        /// <returns>Image</returns>
        public static Image ImageFromByteArray(byte[] bytes)
        {
            // Null or empty input returns null instead of throwing.
            if (bytes == null || bytes.Length == 0)
                return null;

            // GDI+ expects the stream to stay open for the life of the image, so this stream is
            // left open for as long as the image is used.
            MemoryStream ms = new MemoryStream(bytes);
            return Image.FromStream(ms);
        }

        /// <summary> Create a byte[] from an Image object.</summary>
        /// <param name="img">Image to create byte[] from.</param>
        /// <returns>byte[]</returns>
        public static byte[] ByteArrayFromImage(Image img)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // An image created in memory can have a raw format with no encoder, and then Save
                // throws.
                img.Save(ms, img.RawFormat);
                return ms.ToArray();
            }
        }
    }

}
