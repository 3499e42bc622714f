/*
 * Loads drawable resources or asset images as bitmaps and puts them into ImageViews on the
 * activity's UI thread. Drawables can be found by numeric id or by a file-like name, which is cut
 * at its first dot and lower-cased before lookup. The bitmap last set through this class is held
 * in Image and disposed when the next one replaces it. Bitmaps from the Get methods are not
 * tracked.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Util;
using Android.Content;
using Android.Content.Res;
using Java.IO;

namespace ZalteVio.SyviTec.Utils
{
    public class ImageManager
    {
        /// <summary>
        /// The bitmap last set on a view. It is disposed before every replacement, so it must not
        /// be used after the next set call.
        /// </summary>
        private Bitmap image;

        private Activity mActivity;
        private Context mContext;


        public ImageManager(Activity activity)
        {
            if (activity == null)
                throw new Exception("Null Activity In ImageManager Constructor.");

            mActivity = activity;
            mContext = mActivity.ApplicationContext;
        }



        /// <summary>
        /// Logo.PNG becomes logo and is looked up as a drawable in this app's package.
        /// GetIdentifier returns 0 when no such drawable exists.
        /// </summary>
        private int GetResIdByDrawableName(string resName)
        {
            if (resName.Contains("."))
            {
                int removePos = resName.IndexOf(".");
                try
                {
                    resName = resName.Substring(0, removePos);
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            resName = resName.ToLower();
            return mContext.Resources.GetIdentifier(resName, "drawable", mActivity.PackageName);
        }


        /// <summary>
        /// 掛載圖片
        /// </summary>
        /// <param name="imgView"></param>
        /// <param name="resId"></param>
        public void SetBitmapByDrawableID(ImageView imgView, int resId)
        {
            // The old bitmap is disposed before the new one is decoded.
            if (image != null) image.Dispose();

            image = BitmapFactory.DecodeResource(mContext.Resources, resId);
            SetBitmap(imgView, image);
        }

        /// <summary>
        /// 掛載圖片
        /// </summary>
        /// <param name="imgView"></param>
        /// <param name="resIdName"></param>
        public void SetBitmapByDrawableID(ImageView imgView, string resIdName)
        {
            var resId = GetResIdByDrawableName(resIdName);
            SetBitmapByDrawableID(imgView, resId);
        }

        /// <summary>
        /// 取得Bitmap物件
        /// </summary>
        /// <param name="resId"></param>
        /// <returns></returns>
        public Bitmap GetBitmapByDrawableID(int resId)
        {
            return BitmapFactory.DecodeResource(mContext.Resources, resId);
        }

        /// <summary>
        /// 取得Bitmap物件
        /// </summary>
        /// <param name="resIdName"></param>
        /// <returns></returns>
        public Bitmap GetBitmapByDrawableID(string resIdName)
        {
            var resId = GetResIdByDrawableName(resIdName);
            return GetBitmapByDrawableID(resId);
        }


        /// <summary>
        /// 掛載圖片
        /// </summary>
        /// <param name="imgView"></param>
        /// <param name="assetsFilePath"></param>
        public void SetBitmapFromAsset(ImageView imgView, string assetsFilePath)
        {
            if (image != null) image.Dispose();

            // If the asset cannot be read, image becomes null after the old bitmap is disposed,
            // and the view keeps what it showed.
            image = GetBitmapFromAsset(assetsFilePath);
            SetBitmap(imgView, image);
        }

        /// <summary>
        /// 掛載圖片
        /// </summary>
        /// <param name="imgView"></param>
        /// <param name="logoImage"></param>
        private void SetBitmap(ImageView imgView, Bitmap logoImage)
        {
            // A null bitmap or view does nothing. Otherwise the view is updated on the UI thread,
            // so callers may be on any thread.
            if (logoImage != null && imgView != null)
            {
                mActivity.RunOnUiThread(() => imgView.SetImageBitmap(logoImage));
            }
        }

        /// <summary>
        /// 從Assets目錄取得圖片
        /// </summary>
        /// <param name="assetsFilePath"></param>
        /// <returns></returns>
        private Bitmap GetBitmapFromAsset(string assetsFilePath)
        {
            AssetManager assets = mContext.Assets;
            Bitmap bmp = null;
            try
            {
                // An IOException, such as a missing asset, yields null instead of throwing.
                bmp = BitmapFactory.DecodeStream(assets.Open(assetsFilePath));
            }
            catch (IOException)
            {
            }
            return bmp;
        }

        public Bitmap Image { get { return image; } }

    }

}
