/*
 * Measures and re-encodes images for shared code. GetAspectRatio tries a header-only dimension
 * reader first and falls back to a bounds-only BitmapFactory decode. The two public resize methods
 * decode the whole stream and build a rotation matrix from the EXIF orientation of that same
 * stream. Both then call CropInternal, which can crop to a centred square, scales down to fit
 * maxSize, rotates, and encodes to JPEG bytes, recycling intermediate bitmaps along the way.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using AndroidX.ExifInterface.Media;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Services.Media;
using Campus.Common.SharedHelpers.Helpers;
using Serilog;
using Math = System.Math;

namespace SylaLia.Droid.Services
{
    public class ImageHelper : IImageHelper
    {
        public double GetAspectRatio(string filePath)
        {
            // A missing path or file gives 0 instead of throwing.
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
            {
                return 0;
            }

            var height = 0;
            var width = 0;
            // A failure here is logged and leaves width and height at 0, which sends control to
            // the fallback below.
            try
            {
                (width, height) = ImageDimensionsHelper.GetDimensions(filePath);
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, filePath);
            }

            if (height > 0 && width > 0)
            {
                // Example: 4000 x 3000 gives 1.333.
                return (double)width / height;
            }


            try
            {
                // InJustDecodeBounds fills OutWidth and OutHeight without allocating pixel memory.
                using var options = new BitmapFactory.Options { InJustDecodeBounds = true, };
                BitmapFactory.DecodeFile(filePath, options);
                width = options.OutWidth;
                height = options.OutHeight;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, filePath);
            }

            return height >= 0 ? (double)width / height : 0;
        }

        /// <summary>
        /// Corp image to Square format
        /// </summary>
        /// <param name="imageStream">Image Stream Data</param>
        /// <param name="maxSize">max size of Image</param>
        /// <returns>Byte[] data of Image</returns>
        public async Task<byte[]> CropToSquareAndResize(Stream imageStream, int maxSize, double quality = 0.6)
        {
            var bitmap = await BitmapFactory.DecodeStreamAsync(imageStream);
            // The stream must be seekable: GetRotationMatrix rewinds it to read EXIF after the
            // full decode has consumed it.
            var matrix = GetRotationMatrix(imageStream);

            return await CropInternal(bitmap, maxSize, quality, matrix, true);
        }


        private static Matrix GetRotationMatrix(Stream imageStream)
        {
            // The stream is rewound both before and after reading EXIF, leaving it at its start.
            imageStream.Position = 0;
            var ei = new ExifInterface(imageStream);
            // -1000 is the value used when the tag is missing. It, like every orientation other
            // than the three listed, maps to no rotation.
            var orientation = ei.GetAttributeInt(ExifInterface.TagOrientation, -1000);
            imageStream.Position = 0;
            var rotation = orientation switch
            {
                ExifInterface.OrientationRotate90 => 90,
                ExifInterface.OrientationRotate180 => 180,
                ExifInterface.OrientationRotate270 => 270,
                _ => 0
            };
            var matrix = new Matrix();
            matrix.PostRotate(rotation);
            return matrix;
        }

        public async Task<byte[]> CompressToJpgAndResize(Stream imageStream, int maxSize, double quality = 0.9)
        {
            var bitmap = await BitmapFactory.DecodeStreamAsync(imageStream);
            var matrix = GetRotationMatrix(imageStream);

            return await CropInternal(bitmap, maxSize, quality, matrix, false);
        }

        private static Bitmap ToSquare(Bitmap bmp)
        {
            // Takes the central square whose side is the shorter edge. Example: for 4000 x 3000
            // the crop starts at x = 2000 - 1500 = 500 and is 3000 x 3000.
            return bmp.Width >= bmp.Height
                ? Bitmap.CreateBitmap(bmp, bmp.Width / 2 - bmp.Height / 2, 0, bmp.Height, bmp.Height)
                : Bitmap.CreateBitmap(bmp, 0, bmp.Height / 2 - bmp.Width / 2, bmp.Width, bmp.Width);
        }

        private static async Task<byte[]?> CropInternal(Bitmap bmp, int maxSize, double quality, Matrix matrix, bool cropToSquare = false)
        {
            // When IsDefault holds for the bitmap, the method returns null instead of bytes.
            if (bmp.IsDefault())
            {
                return null;
            }

            if (cropToSquare)
            {
                var source = bmp;
                bmp = ToSquare(bmp); //should correct proportions and then resize as well
                // CreateBitmap can return its source unchanged, so the source is recycled only
                // when a new bitmap was made.
                if (!ReferenceEquals(bmp, source))
                {
                    source.Recycle();
                }
            }

            var width = bmp.Width;
            var height = bmp.Height;

            // The longer side is scaled to maxSize, and Math.Min keeps smaller images at their
            // size. Example: 3000 x 3000 with maxSize 1080 gives 0.36 and a 1080 x 1080 output;
            // 800 x 600 keeps scale 1.
            var multiplier = bmp.Height > bmp.Width ? (double)maxSize / bmp.Height : (double)maxSize / bmp.Width;
            var scale = (float)Math.Min(multiplier, 1.0);
            matrix.PostScale(scale, scale);

            // Rotation, applied first, and scaling happen in one pass; false turns off filtering
            // while scaling.
            var resultBitmap = Bitmap.CreateBitmap(bmp, 0, 0, width, height, matrix, false);
            if (!ReferenceEquals(resultBitmap, bmp))
            {
                bmp.Recycle();
            }
            if (resultBitmap.IsDefault())
            {
                return null;
            }

            // Quality 0.6 becomes 60 for the JPEG encoder, and 0.9 becomes 90.
            var q = (int)Math.Round(quality * 100, MidpointRounding.AwayFromZero);
            await using var ms = new MemoryStream();
            try
            {
                await resultBitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, q, ms);
            }
            finally
            {
                // The result bitmap is recycled even if compression throws; the bytes are read
                // from the stream afterwards.
                resultBitmap.Recycle();
            }
            return ms.ToArray();
        }
    }
}
