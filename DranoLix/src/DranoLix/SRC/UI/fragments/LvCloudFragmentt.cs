/*
 * Lets the user choose ECU system groups and then up to 16 or 32 live-data items to send. One
 * toggle button is built per group definition. The buttons are kept only for groups that have ECUs
 * in StateMachine.DataModel and, when a function table exists, that list LiveData; they are then
 * ordered by DisplayOrder. Each group toggle goes through OnClick, which updates the checked
 * groups, their ECU ids and communication types, reloads the multi-choice list with those ECUs'
 * item names, and re-checks names picked earlier. The send button turns the checked names into ids
 * in lvIdsByNames, exposed by CurrentSendLvItemsForLvCloud, then restarts live data and switches
 * to the data-monitor fragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

using CommonLib.CaldaRel.Data;

using Android.Graphics;
using tw.icm.com.AndroidOS.UI;
using Android.Graphics.Drawables;
using CommonLib;
using CommonLib.CaldaRel;
using DranoLix.SRC.UI.fragments;
using System.Data;
using tw.com.icm.android.ui.custom;


namespace DranoLix.SRC.UI.fragments
{
    /// <summary>
    /// The fragment registers itself as the checked-change and click listener of each group toggle
    /// button it creates, so OnCheckedChanged and OnClick receive those buttons.
    /// </summary>
    public class LvCloudFragmentt : Android.App.Fragment, Android.Widget.CompoundButton.IOnCheckedChangeListener, Android.Views.View.IOnClickListener
    {
        public delegate void UIUpdateHandler();
        public UIUpdateHandler UpdateTimerValue;
        public static GoogleMapFragment Instace;
        MainActivity mActivity;
        Context mContext;
        ListView mListView;
        AutoFitButton btnSendLv;
        AutoFitButton btnChoiceAllItems;
        AutoFitButton btnCancelAllItems;
        /// <summary>
        /// Stays null until OnCreateView runs; until then RefreshListView appends straight into
        /// listContent instead.
        /// </summary>
        MyArrayAdapter<string> adapter;
        /// <summary>
        /// Backing list handed to the adapter, so names added before the view exists are shown once
        /// the adapter is created.
        /// </summary>
        List<string> listContent = new List<string>();
        ToggleButton tbEngine;
        ToggleButton tbIsg;
        ToggleButton tbObd2;
        ToggleButton tbAbs;
        ToggleButton tbBms;
        ToggleButton tbMcu;
        ToggleButton tbIcm;
        ToggleButton tbEps;
        ToggleButton tbEv;
        LinearLayout llBtnContainer;

        Dictionary<uint, string> EcuGroupDefine = new Dictionary<uint, string>()
        {
            { 2, "Engine" },
            { 4, "ISG" },
            { 9, "OBD2" },
            { 10, "ABS" },
            { 20, "BMS" },
            { 30, "MCU" },
            { 60, "ICM" },
            { 11, "EPS" },
            { 3, "EV" },
        };

        /// <summary>
        /// Default group definitions keyed by group id. OnCreate swaps in
        /// StateMachine.DataModel.EcuGroupsDefineDict when that map is non-empty, so whichever map
        /// is kept drives which toggle buttons and images are created.
        /// </summary>
        Dictionary<uint, EcuGroupDefineData> EcuGroupDefinesDict = new Dictionary<uint, EcuGroupDefineData>()
        {
            { 2, new EcuGroupDefineData() { GroupId = 2, GroupName = "Engine", ExternalPressedBtnImagePathStr = "", ExternalUnpressedBtnImagePathStr = "" } },
            { 4, new EcuGroupDefineData() { GroupId = 4, GroupName = "ISG", ExternalPressedBtnImagePathStr = "", ExternalUnpressedBtnImagePathStr = "" } },
            { 9, new EcuGroupDefineData() { GroupId = 9, GroupName = "OBD2", ExternalPressedBtnImagePathStr = "", ExternalUnpressedBtnImagePathStr = "" } },
            { 10, new EcuGroupDefineData() { GroupId = 10, GroupName = "ABS", ExternalPressedBtnImagePathStr = "", ExternalUnpressedBtnImagePathStr = "" } },
            { 20, new EcuGroupDefineData() { GroupId = 20, GroupName = "BMS", ExternalPressedBtnImagePathStr = "", ExternalUnpressedBtnImagePathStr = "" } },
            { 30, new EcuGroupDefineData() { GroupId = 30, GroupName = "MCU", ExternalPressedBtnImagePathStr = "", ExternalUnpressedBtnImagePathStr = "" } },
            { 60, new EcuGroupDefineData() { GroupId = 60, GroupName = "ICM", ExternalPressedBtnImagePathStr = "", ExternalUnpressedBtnImagePathStr = "" } },
            { 11, new EcuGroupDefineData() { GroupId = 11, GroupName = "EPS", ExternalPressedBtnImagePathStr = "", ExternalUnpressedBtnImagePathStr = "" } },
            { 3, new EcuGroupDefineData() { GroupId = 3, GroupName = "EV", ExternalPressedBtnImagePathStr = "", ExternalUnpressedBtnImagePathStr = "" } },
        };

        /// <summary>
        /// Set only by touch-scroll or fling, so the idle handler snaps the list only after a real
        /// scroll and not on every idle event.
        /// </summary>
        bool isScrolling;
        /// <summary>
        /// Upper bound on checked list items; OnCreate sets it to 32 when the BLE model supports 32
        /// items, otherwise 16.
        /// </summary>
        int choiceItemMaxCount = 16;
        /// <summary>
        /// Refilled from the checked names each time the send path reads LvIdsCountFromLvItemNames;
        /// the property setter can also replace the list object.
        /// </summary>
        List<int> lvIdsByNames = new List<int>();
        Dictionary<uint, List<int>> lvIdsByNamesWithGroup = new Dictionary<uint, List<int>>();
        /// <summary>
        /// Reused buffer returned by GetCurrentChoiceItems; every call clears and refills it, so a
        /// result held by a caller changes on the next call.
        /// </summary>
        List<string> choiceItemList = new List<string>();
        /// <summary>
        /// Every created group button keyed by group id, including buttons later hidden or filtered
        /// out; buttonInOrderList holds only those added to the container.
        /// </summary>
        Dictionary<uint, ToggleButton> ecuSystemToggleButtonDict = new Dictionary<uint, ToggleButton>();
        /// <summary>
        /// Group id to the ids of that group's ECUs present in the data model; its keys decide
        /// which buttons stay visible, and OnClick indexes it directly.
        /// </summary>
        Dictionary<uint, List<uint>> SystemAndEcuIdListDict = new Dictionary<uint, List<uint>>();
        /// <summary>
        /// Group id to communication type; when several ECUs share a group, the type of the last
        /// ECU in EcuIdList wins.
        /// </summary>
        Dictionary<uint, EcuCommunicationType> SystemAndCommunicationTypeDict = new Dictionary<uint, EcuCommunicationType>();
        /// <summary>
        /// ECU ids of the checked groups; it filters the names shown in the list and limits
        /// name-to-id lookup when sending.
        /// </summary>
        List<uint> currentChoiceEcuIdList = new List<uint>();
        /// <summary>
        /// Ensures the init code checks the first ordered button only once.
        /// </summary>
        bool IsFirstInitToggleButtonChecked;
        EcuCommunicationType CurrentUsedCommunicationType = EcuCommunicationType.None;
        /// <summary>
        /// Pressed and unpressed images per group; a group counts as image-based only when both
        /// maps hold a non-null entry for it.
        /// </summary>
        Dictionary<uint, Drawable> GroupBtnPressedImageDict = new Dictionary<uint, Drawable>();
        Dictionary<uint, Drawable> GroupBtnUnpressedImageDict = new Dictionary<uint, Drawable>();
        List<OrderToggleButton> buttonInOrderList = new List<OrderToggleButton>();
        /// <summary>
        /// Lets only the first checked-change event call OnClick. Setting Checked in code raises no
        /// click, so the first button checked during init needs this path to load its items.
        /// </summary>
        bool IsFirstTimeInitUI = true;
        /// <summary>
        /// Checked groups with their communication type; its count is CurrentEnabledSystemCount and
        /// its values feed the CAN/K-Line rule.
        /// </summary>
        Dictionary<uint, EcuCommunicationType> currentUsedEcuSystemAndCommunicationTypeDict = new Dictionary<uint, EcuCommunicationType>();
        bool isCANSystemHasKLine;
        /// <summary>
        /// Names the user has checked, kept by name rather than position so FixCheckedItems can
        /// restore them after the list content changes.
        /// </summary>
        List<string> selectedItemNames = new List<string>();

        /// <summary>
        /// Runs before OnCreateView, so the item cap and the group definitions are settled before
        /// buttons and list are built.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The hosting activity must be a MainActivity or this cast throws; its application
            // context is used for toasts, the adapter and the new buttons.
            mActivity = (MainActivity)Activity;
            mContext = mActivity.ApplicationContext;

            if (StateMachine.BLEComModel.IsSupport32LvItems)
            {
                choiceItemMaxCount = 32;
            }
            else
            {
                choiceItemMaxCount = 16;
            }

            if (StateMachine.DataModel.EcuGroupsDefineDict != null && StateMachine.DataModel.EcuGroupsDefineDict.Count > 0)
            {
                EcuGroupDefinesDict = StateMachine.DataModel.EcuGroupsDefineDict;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(2130903097, container, false);

            // Builds the group buttons first. Checking the first button there already runs
            // OnClick, which fills listContent because the adapter does not exist yet.
            // ChangeUIWhenNoEcuGroup at the end reads the resulting buttonInOrderList.
            InitEcuSystemToggleButtonsDynamic(view);

            btnSendLv = view.FindViewById<AutoFitButton>(2131427501);
            btnSendLv.Click += BtnSendLv_Click;

            btnChoiceAllItems = view.FindViewById<AutoFitButton>(2131427558);
            btnChoiceAllItems.Click += BtnChoiceAllItems_Click;
            // Keeps the select-all label in step with choiceItemMaxCount by rewriting its 16 to
            // 32.
            if (StateMachine.BLEComModel.IsSupport32LvItems && btnChoiceAllItems.Text.Contains("16"))
            {
                btnChoiceAllItems.Text = btnChoiceAllItems.Text.Replace("16", "32");
            }

            btnCancelAllItems = view.FindViewById<AutoFitButton>(2131427559);
            btnCancelAllItems.Click += BtnCancelAllItems_Click;

            mListView = view.FindViewById<ListView>(2131427557);
            // Multiple-choice mode makes the ListView track checked positions itself, which the
            // cap check and GetCurrentChoiceItems read.
            mListView.ChoiceMode = ChoiceMode.Multiple;
            // Wraps listContent, which may already hold the names loaded for the first group
            // checked during button creation.
            adapter = new MyArrayAdapter<string>(mContext, 2130903146, listContent);
            mListView.Adapter = adapter;
            mListView.ItemClick += MListView_ItemClick;

            // Must run after the three action buttons are looked up, since it skips any that are
            // still null.
            ChangeUIWhenNoEcuGroup();

            return view;
        }

        /// <summary>
        /// Snaps the list after a scroll so a row's top lines up with the list's top. If the first
        /// visible row is at least half scrolled off (|Top| &gt;= |Bottom|), it moves to the next
        /// row, otherwise back to that row. Example: a 100 px row with Top -60 and Bottom 40 gives
        /// 60 &gt;= 40, so it scrolls to FirstVisiblePosition + 1.
        /// </summary>
        private void MListView_ScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            ScrollState scrollState = e.ScrollState;
            AbsListView absListView = (AbsListView)sender;
            ListView listView = (ListView)absListView;

            switch (scrollState)
            {
                case ScrollState.Idle:
                    if (isScrolling)
                    {
                        // GetChildAt(0) is the first visible row view, not adapter position 0.
                        View itemView = absListView.GetChildAt(0);
                        int top = Math.Abs(itemView.Top);
                        int bottom = Math.Abs(itemView.Bottom);
                        if (top >= bottom)
                        {
                            listView.SmoothScrollToPositionFromTop(absListView.FirstVisiblePosition + 1, 0);
                        }
                        else
                        {
                            listView.SmoothScrollToPositionFromTop(absListView.FirstVisiblePosition, 0);
                        }
                    }
                    isScrolling = false;
                    Console.WriteLine("STOP SCROLLING");
                    break;
                case ScrollState.TouchScroll:
                case ScrollState.Fling:
                    Console.WriteLine("SCROLLING");
                    isScrolling = true;
                    break;
            }
        }

        /// <summary>
        /// In multiple-choice mode the ListView toggles the row before ItemClick fires, so
        /// IsItemChecked already gives the new state. The name is added or removed to match, and
        /// any error in that bookkeeping is swallowed so the cap check still runs.
        /// </summary>
        private void MListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                string itemName = (string)mListView.GetItemAtPosition(e.Position);
                if (mListView.IsItemChecked(e.Position))
                {
                    selectedItemNames.Add(itemName);
                }
                else if (selectedItemNames.Contains(itemName))
                {
                    selectedItemNames.Remove(itemName);
                }
            }
            catch (Exception)
            {
            }

            // The cap is tested after the toggle, so the click that pushes the count past it is
            // undone. Example with cap 16: the 17th check gives CheckedItemCount 17 > 16, so that
            // row is unchecked and its name dropped. An unchecking click never trips this.
            if (mListView.CheckedItemCount > choiceItemMaxCount)
            {
                mListView.SetItemChecked(e.Position, false);
                string overItemName = (string)mListView.GetItemAtPosition(e.Position);
                selectedItemNames.Remove(overItemName);
                string msg = Resources.GetString(2131230890);
                // The message resource carries an XXX placeholder, which is replaced by the
                // current cap.
                msg = msg.Replace("XXX", choiceItemMaxCount.ToString());
                Toast.MakeText(mContext, msg, ToastLength.Short).Show();
                return;
            }
        }

        private void BtnInvertSelectItems_Click(object sender, EventArgs e)
        {
            InvertAllSelectedCheckBoxItems();
        }

        private void BtnCancelAllItems_Click(object sender, EventArgs e)
        {
            CancelAllCheckBoxItems(true);
        }

        /// <summary>
        /// Clears first so the result is exactly the first rows up to the cap, not earlier picks
        /// plus new ones.
        /// </summary>
        private void BtnChoiceAllItems_Click(object sender, EventArgs e)
        {
            CancelAllCheckBoxItems(true);
            ChoiceAllCheckBoxItems();
        }

        /// <summary>
        /// Replaces the list content with itemNames or, when null, every LV name in the data model.
        /// StateMachine.DataModel.AllEcuLvIds must be non-null because ForEach is called on it for
        /// logging.
        /// </summary>
        public void RefreshListView(List<string> itemNames = null)
        {
            List<int> ecuLvIds = StateMachine.DataModel.AllEcuLvIds;
            Console.WriteLine("ECU ID :");
            ecuLvIds.ForEach(id => Console.WriteLine("{0},", id));

            if (itemNames == null)
            {
                itemNames = StateMachine.DataModel.AllEcuLvNames;
            }

            // Before OnCreateView there is no adapter, so names go into listContent and appear
            // once the adapter wraps it.
            if (adapter == null)
            {
                listContent.AddRange(itemNames);
                return;
            }

            // Clear and AddAll run on the calling thread; only the change notification is posted
            // to the UI thread. Checked positions in the ListView are not reset here, which is why
            // OnClick clears them afterwards.
            adapter.Clear();
            adapter.AddAll(itemNames);
            mActivity.RunOnUiThread(() =>
            {
                adapter.NotifyDataSetChanged();
            });
        }

        /// <summary>
        /// Hands out the live lvIdsByNames list, so its contents change whenever the send path
        /// recomputes it.
        /// </summary>
        public List<int> CurrentSendLvItemsForLvCloud
        {
            get { return lvIdsByNames; }
            set { lvIdsByNames = value; }
        }

        public Dictionary<uint, List<int>> CurrentSendLvItemsForLvCloudWithGroup
        {
            get { return lvIdsByNamesWithGroup; }
        }

        /// <summary>
        /// Shows a toast and stops when no row is checked, or when the checked names map to no LV
        /// ids. Otherwise it records the data-monitor page, sends stop then start live-data
        /// messages with 50 ms pauses on the calling thread, and switches to DMFragment.
        /// </summary>
        private void BtnSendLv_Click(object sender, EventArgs e)
        {
            int noItemMsgId = 2131230882;
            if (GetCurrentChoiceItems().Count <= 0)
            {
                Toast.MakeText(mContext, noItemMsgId, ToastLength.Short).Show();
                return;
            }

            lock (this)
            {
                // Reading this property recomputes and overwrites lvIdsByNames, so the ids that
                // live data will use are fixed at this point.
                if (LvIdsCountFromLvItemNames <= 0)
                {
                    Toast.MakeText(mContext, noItemMsgId, ToastLength.Short).Show();
                    return;
                }

                StateMachine.UIModel.CurrentPage = Page.DataMonitor;
                StateMachine.Instance.SendMessage(StateMachineStatus.StopLiveData);
                Thread.Sleep(50);
                StateMachine.Instance.SendMessage(StateMachineStatus.StartLiveData);
                Thread.Sleep(50);
                StateMachine.UIModel.SwitchFragment(StateMachine.UIModel.DMFragment, "DMFragment");
            }
        }

        /// <summary>
        /// Not a plain read: each access clears and refills lvIdsByNames and lvIdsByNamesWithGroup.
        /// </summary>
        private int LvIdsCountFromLvItemNames
        {
            get { return GetLvIdListFromLvItemNames().Count; }
        }

        /// <summary>
        /// Maps the checked names to LV ids, limited to the ECUs of the checked groups in
        /// currentChoiceEcuIdList.
        /// </summary>
        private List<int> GetLvIdListFromLvItemNames()
        {
            List<string> lvItemNames = GetCurrentChoiceItems();

            lvIdsByNames.Clear();
            lvIdsByNamesWithGroup.Clear();
            lvIdsByNames.AddRange(StateMachine.DataModel.AllEcuLvIdsByNames(lvItemNames, currentChoiceEcuIdList));

            return lvIdsByNames;
        }

        /// <summary>
        /// Stores the map on the shared data model, where other code can read it.
        /// </summary>
        private void SetSelecetedEcuGroupWithLvIdCollection(Dictionary<uint, List<uint>> selectedEcuGroupWithLvId)
        {
            StateMachine.DataModel.SelecetedEcuGroupWithLvIdCollection = selectedEcuGroupWithLvId;
        }

        public List<int> GetAllEcuLvIdsByNames(List<string> lvItemNames, List<uint> ecuIdList)
        {
            return StateMachine.DataModel.AllEcuLvIdsByNames(lvItemNames, ecuIdList);
        }

        private void IncreaseItem()
        {
            if (adapter == null)
            {
                return;
            }
            adapter.Add("Hello " + adapter.Count);
            adapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Reads checked state from the ListView itself, not from selectedItemNames, and returns
        /// names in list order. Before the view exists it returns an empty list.
        /// </summary>
        private List<string> GetCurrentChoiceItems()
        {
            choiceItemList.Clear();
            if (mListView == null)
            {
                return choiceItemList;
            }

            int count = mListView.Count;
            SparseBooleanArray checkedPositions = mListView.CheckedItemPositions;
            for (int i = 0; i < count; i++)
            {
                if (checkedPositions.Get(i))
                {
                    string itemName = mListView.GetItemAtPosition(i).ToString();
                    choiceItemList.Add(itemName);
                }
            }
            return choiceItemList;
        }

        /// <summary>
        /// Checks rows from the top up to the cap and rebuilds selectedItemNames to match. Example:
        /// 40 rows with cap 32 checks rows 0–31; 10 rows checks all 10.
        /// </summary>
        private void ChoiceAllCheckBoxItems()
        {
            if (mListView == null)
            {
                return;
            }

            selectedItemNames.Clear();
            int count = mListView.Count;
            if (count >= choiceItemMaxCount)
            {
                count = choiceItemMaxCount;
            }
            for (int i = 0; i < count; i++)
            {
                mListView.SetItemChecked(i, true);
                string itemName = (string)mListView.GetItemAtPosition(i);
                selectedItemNames.Add(itemName);
            }
        }

        /// <summary>
        /// With eraseSelectedItem false the remembered names survive. OnClick depends on this so
        /// FixCheckedItems can re-check them at their new positions.
        /// </summary>
        private void CancelAllCheckBoxItems(bool eraseSelectedItem = true)
        {
            if (mListView == null)
            {
                return;
            }

            if (eraseSelectedItem)
            {
                selectedItemNames.Clear();
            }

            int count = mListView.Count;
            for (int i = 0; i < count; i++)
            {
                mListView.SetItemChecked(i, false);
            }
        }

        /// <summary>
        /// Flips every row's checked state; selectedItemNames is left as it was.
        /// </summary>
        private void InvertAllSelectedCheckBoxItems()
        {
            if (mListView == null)
            {
                return;
            }

            int count = mListView.Count;
            for (int i = 0; i < count; i++)
            {
                mListView.SetItemChecked(i, !mListView.IsItemChecked(i));
            }
        }

        /// <summary>
        /// Joins the checked names with newlines into a single toast posted to the UI thread.
        /// </summary>
        private void GetCurrentChoiceItemsAndShow()
        {
            List<string> choiceItems = GetCurrentChoiceItems();
            string selectedText = "";
            foreach (string item in choiceItems)
            {
                selectedText = selectedText + item + "\n";
            }
            mActivity.RunOnUiThread(() =>
            {
                Toast.MakeText(mContext, selectedText, ToastLength.Short).Show();
            });
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnHiddenChanged(bool hidden)
        {
            base.OnHiddenChanged(hidden);
        }

        /// <summary>
        /// Returns a new list of the group ids that have at least one ECU present.
        /// </summary>
        private List<uint> ExistSystemGroupIdList
        {
            get { return SystemAndEcuIdListDict.Keys.ToList(); }
        }

        /// <summary>
        /// A group whose images fail to load is passed over without any message and keeps no
        /// drawables, so its button falls back to text.
        /// </summary>
        private void CreateEcuGroupBtnResources()
        {
            foreach (uint ecuGroupId in EcuGroupDefinesDict.Keys)
            {
                try
                {
                    AddEcuGroupBtnResource(ecuGroupId);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Loads both button images for one group. When both internal names are non-empty, they are
        /// looked up as drawable resources of the app package. Otherwise the external paths are
        /// appended as-is, with no separator inserted, to the SD card path and decoded as ARGB_8888
        /// bitmaps. A missing bitmap throws, and the caller swallows it. Existing entries are
        /// overwritten, so repeated calls leave one pair per group.
        /// </summary>
        private void AddEcuGroupBtnResource(uint ecuGroupId)
        {
            EcuGroupDefineData groupDefine = EcuGroupDefinesDict[ecuGroupId];
            string internalPressedPath = groupDefine.InternalPressedBtnImagePathStr;
            string internalUnpressedPath = groupDefine.InternalUnpressedBtnImagePathStr;
            Drawable pressedDrawable = null;
            Drawable unpressedDrawable = null;

            if (!internalPressedPath.Equals("") && !internalUnpressedPath.Equals(""))
            {
                string pressedName = internalPressedPath;
                string unpressedName = internalUnpressedPath;
                // GetIdentifier returns 0 for an unknown name, and GetDrawable then throws, so
                // that group ends up with no images.
                int pressedResId = Resources.GetIdentifier(pressedName, "drawable", Application.Context.PackageName);
                int unpressedResId = Resources.GetIdentifier(unpressedName, "drawable", Application.Context.PackageName);
                pressedDrawable = Resources.GetDrawable(pressedResId);
                unpressedDrawable = Resources.GetDrawable(unpressedResId);
            }
            else
            {
                string pressedPath;
                string unpressedPath = pressedPath = DataModel.SDCard.AbsolutePath;
                pressedPath += groupDefine.ExternalPressedBtnImagePathStr;
                unpressedPath += groupDefine.ExternalUnpressedBtnImagePathStr;

                BitmapFactory.Options options = new BitmapFactory.Options();
                options.InPreferredConfig = Bitmap.Config.Argb8888;
                Bitmap pressedBitmap = BitmapFactory.DecodeFile(pressedPath, options);
                Bitmap unpressedBitmap = BitmapFactory.DecodeFile(unpressedPath, options);
                if (pressedBitmap == null || unpressedBitmap == null)
                {
                    throw new Exception("Ecu System Group Image Bitmap is null.");
                }
                pressedDrawable = new BitmapDrawable(pressedBitmap);
                unpressedDrawable = new BitmapDrawable(unpressedBitmap);
            }

            if (pressedDrawable != null && unpressedDrawable != null)
            {
                if (!GroupBtnPressedImageDict.ContainsKey(ecuGroupId))
                {
                    GroupBtnPressedImageDict.Add(ecuGroupId, pressedDrawable);
                }
                else
                {
                    GroupBtnPressedImageDict[ecuGroupId] = pressedDrawable;
                }

                if (!GroupBtnUnpressedImageDict.ContainsKey(ecuGroupId))
                {
                    GroupBtnUnpressedImageDict.Add(ecuGroupId, unpressedDrawable);
                }
                else
                {
                    GroupBtnUnpressedImageDict[ecuGroupId] = unpressedDrawable;
                }
            }
        }

        /// <summary>
        /// True only when both maps hold a non-null drawable for the group. This one test chooses
        /// between image and text buttons, picks their layout params and enables background
        /// swapping in OnCheckedChanged.
        /// </summary>
        private bool CheckEcuGroupHasBtnDrawableRes(uint ecuGroupId)
        {
            bool hasRes = false;
            if (GroupBtnUnpressedImageDict.Count <= 0 || GroupBtnPressedImageDict.Count <= 0)
            {
                return false;
            }
            if (!GroupBtnUnpressedImageDict.ContainsKey(ecuGroupId) || !GroupBtnPressedImageDict.ContainsKey(ecuGroupId))
            {
                return false;
            }
            Drawable pressedDrawable = GroupBtnPressedImageDict[ecuGroupId];
            Drawable unpressedDrawable = GroupBtnUnpressedImageDict[ecuGroupId];
            if (pressedDrawable != null && unpressedDrawable != null)
            {
                hasRes = true;
            }
            return hasRes;
        }

        /// <summary>
        /// Creates one toggle per defined group, then finds from the data model's ECU list which
        /// groups are present. It filters and orders the buttons, adds them to the container and
        /// marks absent groups Gone. Checking the first ordered button here raises OnCheckedChanged
        /// and, through it, the first OnClick.
        /// </summary>
        private void InitEcuSystemToggleButtonsDynamic(View view)
        {
            llBtnContainer = view.FindViewById<LinearLayout>(2131427509);
            // Image buttons get a fixed 52×44 dp size; text buttons use -1 and -2, which are
            // MATCH_PARENT width and WRAP_CONTENT height.
            ActionBar.LayoutParams imageBtnParams = new ActionBar.LayoutParams(ConvertToDPSize(52f), ConvertToDPSize(44f));
            ActionBar.LayoutParams textBtnParams = new ActionBar.LayoutParams(-1, -2);

            // Without the container no buttons are created, but the ECU group maps below are still
            // filled.
            if (llBtnContainer != null)
            {
                CreateEcuGroupBtnResources();
                imageBtnParams.LeftMargin = 0;

                foreach (uint groupId in EcuGroupDefinesDict.Keys)
                {
                    OrderToggleButton toggleButton = new OrderToggleButton(mContext);
                    EcuGroupDefineData groupDefine = EcuGroupDefinesDict[groupId];
                    string groupName = groupDefine.GroupName;
                    Drawable unpressedDrawable = null;
                    if (GroupBtnUnpressedImageDict.ContainsKey(groupId))
                    {
                        unpressedDrawable = GroupBtnUnpressedImageDict[groupId];
                    }

                    if (!CheckEcuGroupHasBtnDrawableRes(groupId))
                    {
                        // Without images the button shows its group name, with "_ON" and "_OFF"
                        // suffixes as the on and off texts.
                        toggleButton.Text = groupName;
                        toggleButton.TextOn = groupName + "_ON";
                        toggleButton.TextOff = groupName + "_OFF";
                    }
                    else
                    {
                        toggleButton.Background = unpressedDrawable;
                        toggleButton.Text = "";
                        toggleButton.TextOn = "";
                        toggleButton.TextOff = "";
                    }

                    // The group id travels as a string tag; every handler parses it back with
                    // TryParse, which yields 0 for a bad tag.
                    toggleButton.Tag = groupId.ToString();
                    toggleButton.SetOnCheckedChangeListener(this);
                    toggleButton.SetOnClickListener(this);
                    toggleButton.TransitionName = "btn" + groupName;
                    toggleButton.DisplayOrder = groupDefine.DisplayOrder;
                    buttonInOrderList.Add(toggleButton);

                    if (!ecuSystemToggleButtonDict.ContainsKey(groupId))
                    {
                        ecuSystemToggleButtonDict.Add(groupId, toggleButton);
                    }
                    else
                    {
                        ecuSystemToggleButtonDict[groupId] = toggleButton;
                    }
                }
            }

            // Groups the ECUs present by GroupID; ECUs with no entry in EcuGroupsDict are ignored.
            List<uint> ecuIdList = StateMachine.DataModel.EcuIdList;
            Dictionary<uint, EcuGroupData> ecuGroupsDict = StateMachine.DataModel.EcuGroupsDict;
            foreach (uint ecuId in ecuIdList)
            {
                if (ecuGroupsDict.ContainsKey(ecuId))
                {
                    uint groupId = ecuGroupsDict[ecuId].GroupID;
                    if (!SystemAndEcuIdListDict.ContainsKey(groupId))
                    {
                        SystemAndEcuIdListDict.Add(groupId, new List<uint>());
                        SystemAndEcuIdListDict[groupId].Add(ecuId);
                        SystemAndCommunicationTypeDict.Add(groupId, ecuGroupsDict[ecuId].EcuCommunicationType);
                    }
                    else
                    {
                        SystemAndEcuIdListDict[groupId].Add(ecuId);
                        SystemAndCommunicationTypeDict[groupId] = ecuGroupsDict[ecuId].EcuCommunicationType;
                    }
                }
            }

            Dictionary<uint, EcuCommunicationType>.KeyCollection ecuGroupIdList = SystemAndCommunicationTypeDict.Keys;
            Dictionary<IcmAppFunctions, List<uint>> functionsSupportedDict = StateMachine.DataModel.EcuGroupFunctionsSupportedDict;
            List<uint> ecuGroupFunctionSupportedList = new List<uint>();
            // When the model has a function table, a group must also be listed under LiveData. If
            // LiveData is absent, the list stays empty and every button is dropped. With no table,
            // the presence of ECUs alone decides.
            if (functionsSupportedDict.Count > 0)
            {
                IcmAppFunctions function = IcmAppFunctions.LiveData;
                if (functionsSupportedDict.ContainsKey(function))
                {
                    ecuGroupFunctionSupportedList = functionsSupportedDict[function];
                }
                buttonInOrderList = buttonInOrderList.Where(x =>
                {
                    uint id = 0;
                    uint.TryParse(x.Tag.ToString(), out id);
                    return ecuGroupIdList.Contains(id) && ecuGroupFunctionSupportedList.Contains(id);
                }).ToList();
            }
            else
            {
                buttonInOrderList = buttonInOrderList.Where(x =>
                {
                    uint id = 0;
                    uint.TryParse(x.Tag.ToString(), out id);
                    return ecuGroupIdList.Contains(id);
                }).ToList();
            }

            // OrderBy is stable, so buttons with equal DisplayOrder keep their definition order.
            buttonInOrderList = buttonInOrderList.OrderBy(x => x.DisplayOrder).ToList();

            // With no qualifying group, nothing is added and no button is checked;
            // ChangeUIWhenNoEcuGroup then disables the action buttons.
            if (buttonInOrderList == null || buttonInOrderList.Count == 0)
            {
                return;
            }

            foreach (OrderToggleButton button in buttonInOrderList)
            {
                uint groupId = 0;
                uint.TryParse(button.Tag.ToString(), out groupId);
                // Image and text buttons get different layout params, matching how
                // CheckEcuGroupHasBtnDrawableRes classifies them.
                if (!CheckEcuGroupHasBtnDrawableRes(groupId))
                {
                    llBtnContainer.AddView(button, textBtnParams);
                }
                else
                {
                    llBtnContainer.AddView(button, imageBtnParams);
                }
            }

            // Groups with no ECUs are set to Gone, and OnClick's reset loop skips buttons in that
            // state. The first time a present group is met, buttonInOrderList[0], the lowest
            // DisplayOrder, is checked, not necessarily the button being visited.
            foreach (ToggleButton button in ecuSystemToggleButtonDict.Values)
            {
                uint groupId = 0;
                uint.TryParse(button.Tag.ToString(), out groupId);
                if (!SystemAndEcuIdListDict.ContainsKey(groupId))
                {
                    button.Visibility = ViewStates.Gone;
                }
                else
                {
                    OrderToggleButton firstButton = buttonInOrderList[0];
                    if (!IsFirstInitToggleButtonChecked)
                    {
                        IsFirstInitToggleButtonChecked = true;
                        firstButton.Checked = true;
                    }
                }
            }
        }

        /// <summary>
        /// When no group button remains after filtering, the select-all, clear and send buttons are
        /// disabled and dimmed to half opacity. Otherwise nothing is changed.
        /// </summary>
        protected void ChangeUIWhenNoEcuGroup()
        {
            bool noEcuGroup = false;
            if (buttonInOrderList == null || buttonInOrderList.Count == 0)
            {
                noEcuGroup = true;
            }
            if (!noEcuGroup)
            {
                return;
            }

            bool enabled = false;
            float alpha = 0.5f;
            if (btnCancelAllItems != null)
            {
                btnCancelAllItems.Enabled = enabled;
                btnCancelAllItems.Alpha = alpha;
            }
            if (btnChoiceAllItems != null)
            {
                btnChoiceAllItems.Enabled = enabled;
                btnChoiceAllItems.Alpha = alpha;
            }
            if (btnSendLv != null)
            {
                btnSendLv.Enabled = enabled;
                btnSendLv.Alpha = alpha;
            }
        }

        /// <summary>
        /// Yields 0 when the tag is not a valid unsigned number.
        /// </summary>
        private uint ConvertToggleButtonTagToEcuSystemGroupID(string toggleButtonViewTag)
        {
            uint groupId = 0;
            uint.TryParse(toggleButtonViewTag, out groupId);
            return groupId;
        }

        /// <summary>
        /// The int-to-enum cast keeps any numeric value, so an id matching no named member produces
        /// an unnamed enum value rather than None.
        /// </summary>
        private EcuSystemGroup ConvertToggleButtonTagToEcuSystemGroup(string toggleButtonViewTag)
        {
            uint groupId = ConvertToggleButtonTagToEcuSystemGroupID(toggleButtonViewTag);
            EcuSystemGroup group = EcuSystemGroup.None;
            try
            {
                group = (EcuSystemGroup)(int)groupId;
            }
            catch (Exception)
            {
                group = EcuSystemGroup.None;
            }
            return group;
        }

        private int CurrentEnabledSystemCount
        {
            get { return currentUsedEcuSystemAndCommunicationTypeDict.Count; }
        }

        /// <summary>
        /// For image-based groups, swaps the background to the pressed or unpressed drawable; text
        /// buttons keep the ToggleButton's own on/off text. Errors are logged and ignored.
        /// </summary>
        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            try
            {
                uint groupId = 0;
                uint.TryParse(buttonView.Tag.ToString(), out groupId);
                Drawable drawable = null;
                if (CheckEcuGroupHasBtnDrawableRes(groupId))
                {
                    if (isChecked)
                    {
                        drawable = GroupBtnPressedImageDict[groupId];
                    }
                    else
                    {
                        drawable = GroupBtnUnpressedImageDict[groupId];
                    }
                    if (drawable == null)
                    {
                        throw new Exception("Ecu System Group Image Drawable is null.");
                    }
                    buttonView.Background = drawable;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }

            // Only the first call, made when init checks the first button, forwards to OnClick.
            // Later programmatic Checked changes, such as those inside OnClick, only swap images,
            // so OnClick does not recurse.
            if (!IsFirstTimeInitUI)
            {
                return;
            }
            OnClick(buttonView);
            IsFirstTimeInitUI = false;
        }

        /// <summary>
        /// Besides returning a flag, this updates CurrentUsedCommunicationType from the checked
        /// groups. Any CAN group gives CAN; no CAN with exactly one K-Line gives KLine; neither
        /// gives None; two or more K-Line and no CAN leaves it unchanged. Returns true when at
        /// least one K-Line group is checked. Example: checked types {CAN, KLine} set CAN and
        /// return true.
        /// </summary>
        private bool IsCANSystemHasKLine
        {
            get
            {
                int canCount = currentUsedEcuSystemAndCommunicationTypeDict.Values.Where(x => x == EcuCommunicationType.CAN).Count();
                int kLineCount = currentUsedEcuSystemAndCommunicationTypeDict.Values.Where(x => x == EcuCommunicationType.KLine).Count();

                if (canCount > 0)
                {
                    CurrentUsedCommunicationType = EcuCommunicationType.CAN;
                }
                else if (canCount == 0 && kLineCount == 1)
                {
                    CurrentUsedCommunicationType = EcuCommunicationType.KLine;
                }
                else if (canCount == 0 && kLineCount == 0)
                {
                    CurrentUsedCommunicationType = EcuCommunicationType.None;
                }

                if (kLineCount <= 0)
                {
                    isCANSystemHasKLine = false;
                }
                else
                {
                    isCANSystemHasKLine = true;
                }
                return isCANSystemHasKLine;
            }
        }

        /// <summary>
        /// Decides whether checking a group must reset the selection. A CAN group never does; any
        /// other type does when a K-Line group is already checked. With no group checked, the state
        /// is reset first, so the answer is false. Example: one K-Line group checked and another
        /// K-Line group chosen returns true.
        /// </summary>
        private bool IsNeedToChangeEcuCommunicationType(EcuCommunicationType choiceSystemCommunicationType)
        {
            bool needToChange = false;
            if (CurrentEnabledSystemCount <= 0)
            {
                CurrentUsedCommunicationType = EcuCommunicationType.None;
                currentUsedEcuSystemAndCommunicationTypeDict.Clear();
                isCANSystemHasKLine = false;
            }

            if (choiceSystemCommunicationType == EcuCommunicationType.CAN)
            {
                needToChange = false;
            }
            else
            {
                needToChange = IsCANSystemHasKLine;
            }
            return needToChange;
        }

        /// <summary>
        /// Converts dp to pixels, rounding to nearest. Example: 44 dp at density 2.625 is 115.5 px,
        /// and adding 0.5 before truncating gives 116.
        /// </summary>
        private int ConvertToDPSize(float dps)
        {
            float scale = mContext.Resources.DisplayMetrics.Density;
            return (int)(dps * scale + 0.5f);
        }

        /// <summary>
        /// Applies one group toggle, then reloads the list with names for currentChoiceEcuIdList
        /// and re-checks remembered names that reappear. Checking normally adds the group and its
        /// ECU ids. When a reset is needed, it unchecks every visible group and all items, keeps
        /// only this group and shows a notice. Unchecking the only checked group is refused by
        /// re-checking it.
        /// </summary>
        public void OnClick(View v)
        {
            ToggleButton toggleButton = (ToggleButton)v;
            bool isChecked = toggleButton.Checked;
            if (toggleButton == null)
            {
                return;
            }

            List<uint> ecuIds = null;
            uint groupId = 0;
            uint.TryParse(toggleButton.Tag.ToString(), out groupId);
            // The group must be a key in both maps, which holds for buttons kept by
            // InitEcuSystemToggleButtonsDynamic; otherwise the indexer throws.
            EcuCommunicationType communicationType = SystemAndCommunicationTypeDict[groupId];
            ecuIds = SystemAndEcuIdListDict[groupId];

            if (isChecked)
            {
                if (!IsNeedToChangeEcuCommunicationType(communicationType))
                {
                    if (!currentUsedEcuSystemAndCommunicationTypeDict.ContainsKey(groupId))
                    {
                        currentUsedEcuSystemAndCommunicationTypeDict.Add(groupId, communicationType);
                    }
                    else
                    {
                        currentUsedEcuSystemAndCommunicationTypeDict[groupId] = communicationType;
                    }
                    currentChoiceEcuIdList.AddRange(ecuIds);
                }
                else
                {
                    // Forgets checked items and remembered names, since the items of the dropped
                    // groups will not be in the new list. Unchecking every visible button includes
                    // this one, so it is re-checked right after.
                    CancelAllCheckBoxItems(true);
                    foreach (ToggleButton button in ecuSystemToggleButtonDict.Values)
                    {
                        if (button.Visibility != ViewStates.Gone)
                        {
                            button.Checked = false;
                        }
                    }
                    ecuSystemToggleButtonDict[groupId].Checked = true;

                    currentUsedEcuSystemAndCommunicationTypeDict.Clear();
                    currentChoiceEcuIdList.Clear();
                    if (!currentUsedEcuSystemAndCommunicationTypeDict.ContainsKey(groupId))
                    {
                        currentUsedEcuSystemAndCommunicationTypeDict.Add(groupId, communicationType);
                    }
                    else
                    {
                        currentUsedEcuSystemAndCommunicationTypeDict[groupId] = communicationType;
                    }
                    currentChoiceEcuIdList.AddRange(ecuIds);
                    Toast.MakeText(mContext, Resources.GetString(2131230910), ToastLength.Short).Show();
                }
            }
            else
            {
                // Keeps at least one group on: unchecking the only checked group flips it back and
                // changes nothing else.
                if (currentUsedEcuSystemAndCommunicationTypeDict.Count == 1 && currentUsedEcuSystemAndCommunicationTypeDict.ContainsKey(groupId))
                {
                    toggleButton.Checked = true;
                    return;
                }

                if (currentUsedEcuSystemAndCommunicationTypeDict.ContainsKey(groupId))
                {
                    currentUsedEcuSystemAndCommunicationTypeDict.Remove(groupId);
                }
                // Except removes this group's ECU ids and also collapses any duplicate ids left in
                // the list.
                currentChoiceEcuIdList = currentChoiceEcuIdList.Except(ecuIds).ToList();
                if (currentUsedEcuSystemAndCommunicationTypeDict.Count <= 0)
                {
                    CurrentUsedCommunicationType = EcuCommunicationType.None;
                }
            }

            // Positions change with the new names, so checks are cleared without forgetting names,
            // and FixCheckedItems maps the remembered names to their new positions.
            List<string> lvNames = StateMachine.DataModel.AllEcuLvNamesFilterByEcuIdList(currentChoiceEcuIdList);
            RefreshListView(lvNames);
            CancelAllCheckBoxItems(false);
            FixCheckedItems(lvNames);
        }

        private List<string> GetItemNamesBySelectedIndexes(SparseBooleanArray selectedIndexArray)
        {
            if (selectedIndexArray == null || adapter == null)
            {
                return selectedItemNames;
            }

            for (int i = 0; i < selectedIndexArray.Size(); i++)
            {
                if (selectedIndexArray.Get(i))
                {
                    string itemName = (string)adapter.GetItem(i);
                    selectedItemNames.Add(itemName);
                }
            }
            selectedItemNames.Clear();
            return selectedItemNames;
        }

        /// <summary>
        /// Re-checks each remembered name found in the new list, stopping once the cap is reached.
        /// Names not in the list stay remembered and can return when their group is checked again.
        /// Example: remembered {A, C} with new list [B, C] checks position 1.
        /// </summary>
        private void FixCheckedItems(List<string> ecuNames)
        {
            if (mListView == null)
            {
                return;
            }

            foreach (string previousCheckedItem in selectedItemNames)
            {
                int index = ecuNames.FindIndex(x => x.Equals(previousCheckedItem));
                if (index != -1 && !mListView.IsItemChecked(index) && mListView.CheckedItemCount < choiceItemMaxCount)
                {
                    mListView.SetItemChecked(index, true);
                }
            }
        }
    }
}
