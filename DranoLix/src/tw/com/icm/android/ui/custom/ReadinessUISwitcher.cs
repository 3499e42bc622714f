/*
 * Keeps one ImageView per readiness monitor and swaps its image when a status arrives. The
 * constructor looks up each monitor's view once in the given layout and keeps only the views it
 * finds. SetImage then picks the image for the status from the static resource table and posts the
 * change to the activity's UI thread.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using DranoLix;

namespace tw.com.icm.android.ui.custom
{
    /// <summary>
    /// Readiness monitor icons of the DTC page. Each monitor has one ImageView and three images,
    /// chosen by the monitor's status value 0, 1 or 2.
    /// </summary>
    public class ReadinessUISwitcher
    {
        private Activity mActivity;
        /// <summary>
        /// Holds only the monitors whose view was found in the constructor's layout, so SetImage
        /// uses it to check every id before acting.
        /// </summary>
        private Dictionary<int, ImageView> imageViews = new Dictionary<int, ImageView>();

        /// <summary>
        /// Readiness id (ReadinessAllIDs) to view id and the images for status 0, 1, 2.
        /// </summary>
        private static readonly Dictionary<int, int[]> readinessResources = new Dictionary<int, int[]>
        {
            { (int)ReadinessAllIDs.MIS, new[] { Resource.Id.imgReadinessMis, Resource.Drawable.mis_0, Resource.Drawable.mis_1, Resource.Drawable.mis_2 } },
            { (int)ReadinessAllIDs.FUE, new[] { Resource.Id.imgReadinessFue, Resource.Drawable.fue_0, Resource.Drawable.fue_1, Resource.Drawable.fue_2 } },
            { (int)ReadinessAllIDs.CCM, new[] { Resource.Id.imgReadinessCcm, Resource.Drawable.ccm_0, Resource.Drawable.ccm_1, Resource.Drawable.ccm_2 } },
            { (int)ReadinessAllIDs.CAT, new[] { Resource.Id.imgReadinessCat, Resource.Drawable.cat_0, Resource.Drawable.cat_1, Resource.Drawable.cat_2 } },
            { (int)ReadinessAllIDs.HCA, new[] { Resource.Id.imgReadinessHca, Resource.Drawable.hca_0, Resource.Drawable.hca_1, Resource.Drawable.hca_2 } },
            { (int)ReadinessAllIDs.EVA, new[] { Resource.Id.imgReadinessEva, Resource.Drawable.eva_0, Resource.Drawable.eva_1, Resource.Drawable.eva_2 } },
            { (int)ReadinessAllIDs.AIR, new[] { Resource.Id.imgReadinessAir, Resource.Drawable.air_0, Resource.Drawable.air_1, Resource.Drawable.air_2 } },
            { (int)ReadinessAllIDs.ACR, new[] { Resource.Id.imgReadinessAcr, Resource.Drawable.acr_0, Resource.Drawable.acr_1, Resource.Drawable.acr_2 } },
            { (int)ReadinessAllIDs.O2S, new[] { Resource.Id.imgReadinessO2s, Resource.Drawable.o2s_0, Resource.Drawable.o2s_1, Resource.Drawable.o2s_2 } },
            { (int)ReadinessAllIDs.HTR, new[] { Resource.Id.imgReadinessHtr, Resource.Drawable.htr_0, Resource.Drawable.htr_1, Resource.Drawable.htr_2 } },
            { (int)ReadinessAllIDs.EGR, new[] { Resource.Id.imgReadinessEgr, Resource.Drawable.egr_0, Resource.Drawable.egr_1, Resource.Drawable.egr_2 } },
            { (int)ReadinessAllIDs.HCC, new[] { Resource.Id.imgReadinessHcc, Resource.Drawable.hcc_0, Resource.Drawable.hcc_1, Resource.Drawable.hcc_2 } },
            { (int)ReadinessAllIDs.NOX, new[] { Resource.Id.imgReadinessNox, Resource.Drawable.nox_0, Resource.Drawable.nox_1, Resource.Drawable.nox_2 } },
            { (int)ReadinessAllIDs.BPS, new[] { Resource.Id.imgReadinessBps, Resource.Drawable.bps_0, Resource.Drawable.bps_1, Resource.Drawable.bps_2 } },
            { (int)ReadinessAllIDs.DPF, new[] { Resource.Id.imgReadinessDpf, Resource.Drawable.dpf_0, Resource.Drawable.dpf_1, Resource.Drawable.dpf_2 } },
        };

        public ReadinessUISwitcher(Activity activity, View view)
        {
            mActivity = activity;
            foreach (var pair in readinessResources)
            {
                // Index 0 of each resource array is the view id, and indices 1 to 3 are the images
                // for statuses 0 to 2.
                ImageView imageView = view.FindViewById<ImageView>(pair.Value[0]);
                // A layout without this monitor's view leaves it out, so later updates for that
                // monitor are ignored rather than failing.
                if (imageView != null)
                {
                    imageViews.Add(pair.Key, imageView);
                }
            }
        }

        /// <summary>
        /// Unknown ids, missing views and values outside 0..2 change nothing. Callable from any
        /// thread.
        /// </summary>
        public void SetImage(int readinessId, float value)
        {
            // The cast truncates toward zero, so 2.7 gives 2 and -0.5 gives 0, and both pass the
            // range check below.
            int status = (int)value;
            if (!imageViews.ContainsKey(readinessId) || status < 0 || status > 2)
            {
                return;
            }
            ImageView imageView = imageViews[readinessId];
            // Status is offset by one to skip the view id. For example, MIS with value 2.0 reads
            // index 3, which is mis_2.
            int drawableId = readinessResources[readinessId][status + 1];
            // Only the view update goes to the UI thread. The lambda captures the view and
            // drawable chosen now, so a later call does not change what this one shows.
            mActivity.RunOnUiThread(() => { imageView.SetImageResource(drawableId); });
        }
    }
}
