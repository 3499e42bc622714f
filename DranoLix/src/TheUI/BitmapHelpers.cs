using Android.Graphics;

namespace TheUI
{
    public static class BitmapHelpers
    {
        /// <summary>
        /// Decodes fileName scaled down by a whole-number factor so it roughly fits width by
        /// height; it never scales up.
        /// </summary>
        public static Bitmap LoadAndResizeBitmap(this string fileName, int width, int height)
        {
            // First we get the dimension of the file on disk
            BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeFile(fileName, options);

            // Next we calculate the ratio that we need to resize the image by
            // in order to fit the requested dimensions.
            int outHeight = options.OutHeight;
            int outWidth = options.OutWidth;
            int inSampleSize = 1;

            if (outHeight > height || outWidth > width)
            {
                // The shorter side is divided, e.g. 4000x3000 into 1000x1000 gives 3000/1000 = 3,
                // which BitmapFactory rounds down to 2 and decodes 2000x1500. A quotient of 0
                // decodes at full size.
                inSampleSize = outWidth > outHeight
                                   ? outHeight / height
                                   : outWidth / width;
            }

            // Now we will load the image and have BitmapFactory resize it for us.
            options.InSampleSize = inSampleSize;
            options.InJustDecodeBounds = false;
            Bitmap resizedBitmap = BitmapFactory.DecodeFile(fileName, options);

            return resizedBitmap;
        }
    }
}
