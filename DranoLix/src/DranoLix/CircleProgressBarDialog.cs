using Android.App;

namespace DranoLix
{
    /// <summary>
    /// Progress of a block download (the 0-100 / 0-400 logs): SetMax takes the block count and
    /// SetPercent the current block. Callers may be on the communication thread, so the dialog
    /// is changed on the UI thread; it closes itself when the last block is reached.
    /// </summary>
    public class CircleProgressBarDialog
    {
        private Activity mActivity;
        private ProgressDialog progressDialog;

        public CircleProgressBarDialog(Activity activity)
        {
            mActivity = activity;
            progressDialog = new ProgressDialog(activity);
            progressDialog.SetProgressStyle(ProgressDialogStyle.Horizontal);
            progressDialog.SetCanceledOnTouchOutside(false);
        }

        public void Show()
        {
            mActivity.RunOnUiThread(() =>
            {
                if (!progressDialog.IsShowing)
                {
                    progressDialog.Show();
                }
            });
        }

        public void SetValue(int value)
        {
            mActivity.RunOnUiThread(() => { progressDialog.Progress = value; });
        }

        public void SetMax(int value)
        {
            mActivity.RunOnUiThread(() => { progressDialog.Max = value; });
        }

        public void SetPercent(int value)
        {
            mActivity.RunOnUiThread(() =>
            {
                progressDialog.Progress = value;
                if (value >= progressDialog.Max && progressDialog.IsShowing)
                {
                    progressDialog.Dismiss();
                }
            });
        }
    }
}
