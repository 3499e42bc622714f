/*
 * Builds a single-choice row of radio buttons, one per ECU system group that the detected ECUs
 * belong to, and hands the chosen group's ECU ids to subclasses. OnCreateView inflates the
 * subclass layout, loads each group's pressed and unpressed images from app drawables or external
 * files, and groups StateMachine.DataModel.EcuIdList by group id. It then adds the buttons in
 * DisplayOrder, checks the first one, and only after that calls the subclass hooks InitUI and
 * InitUiEvent. Every check change swaps backgrounds on the previous and new buttons and calls
 * OnEcuGroupSelected with that group's id list. Further members track whether the systems in use
 * mix CAN and K line communication.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Content.Res;

using Icm.AndroidOS.UI.Fragments;
using CommonLib.CaldaRel;
using CommonLib.CaldaRel.Data;
using static StateMachine;

using DranoLix.SRC.UI;

using Android.Support.V4.App;

using tw.com.icm.android.ui.custom;

namespace DranoLix.SRC.UI.fragments
{
    /// <summary>
    /// 僅使用單選 Ecu 群組的所有子功能頁面的 parent class。<br />
    /// 會以橫線 RadioBtton 方式於訊息之下顯示多個 Ecu 系統進行切換。
    /// </summary>
    public abstract class EcuGroupSingleChoiceBaseFragment : BaseFragment, RadioGroup.IOnCheckedChangeListener
    {
        /// <summary>
        /// Set in OnCreate by casting Activity, so the host activity must be a MainActivity.
        /// </summary>
        protected MainActivity mActivity;
        protected Context mContext;
        protected View view;
        

        public UIUpdateHandler UpdateTimerValue;
        public delegate void UIUpdateHandler();
        protected string packageName = "";
        /// <summary>
        /// Tag placed on rgEcuSystem; OnCheckedChanged compares against it so only this group's
        /// changes are routed to EcuSystemOnCheckedChanged.
        /// </summary>
        protected const string EcuSystemRadioGroupTagName = "EcuSystem";
        /// <summary>
        /// Layout inflated by InitView; the constructor stores the subclass's id here.
        /// </summary>
        protected int mLayoutResourceId = -1;

        RadioButton rbEngine;
        RadioButton rbIsg;
        RadioButton rbObd2;
        RadioButton rbAbs;
        RadioButton rbBms;
        RadioButton rbMcu;
        RadioButton rbIcm;
        RadioButton rbEps;
        RadioButton rbEv;

        RadioGroup rgEcuSystem;
        LinearLayout llBtnContainer;

        Dictionary<uint, string> EcuGroupDefine = new Dictionary<uint, string>()
        {
     { 2u, "Engine" }, { 4u, "ISG" }, { 9u, "OBD2" },
     { 10u, "ABS" }, { 20u, "BMS" }, { 30u, "MCU" },
     { 60u, "ICM" }, { 11u, "EPS" }, { 3u, "EV" }
        };

        /// <summary>
        /// Built-in group definitions with empty external image paths. OnCreate swaps in
        /// DataModel's definitions when it has any, and the keys here drive both image loading and
        /// button creation.
        /// </summary>
        Dictionary<uint, EcuGroupDefineData> EcuGroupDefinesDict = new Dictionary<uint, EcuGroupDefineData>
        {
            { 2u, new EcuGroupDefineData(){ GroupId = 2u, GroupName= "Engine", ExternalPressedBtnImagePathStr ="", ExternalUnpressedBtnImagePathStr ="" } },
            { 4u, new EcuGroupDefineData(){ GroupId = 4u, GroupName= "ISG", ExternalPressedBtnImagePathStr ="", ExternalUnpressedBtnImagePathStr ="" } },
            { 9u, new EcuGroupDefineData(){ GroupId = 9u, GroupName= "OBD2", ExternalPressedBtnImagePathStr ="", ExternalUnpressedBtnImagePathStr ="" } },
            { 10u, new EcuGroupDefineData(){ GroupId = 10u, GroupName= "ABS", ExternalPressedBtnImagePathStr ="", ExternalUnpressedBtnImagePathStr ="" } },
            { 20u, new EcuGroupDefineData(){ GroupId = 20u, GroupName= "BMS", ExternalPressedBtnImagePathStr ="", ExternalUnpressedBtnImagePathStr ="" } },
            { 30u, new EcuGroupDefineData(){ GroupId = 30u, GroupName= "MCU", ExternalPressedBtnImagePathStr ="", ExternalUnpressedBtnImagePathStr ="" } },
            { 60u, new EcuGroupDefineData(){ GroupId = 60u, GroupName= "ICM", ExternalPressedBtnImagePathStr ="", ExternalUnpressedBtnImagePathStr ="" } },
            { 11u, new EcuGroupDefineData(){ GroupId = 11u, GroupName= "EPS", ExternalPressedBtnImagePathStr ="", ExternalUnpressedBtnImagePathStr ="" } },
            { 3u, new EcuGroupDefineData(){ GroupId = 3u, GroupName= "EV", ExternalPressedBtnImagePathStr ="", ExternalUnpressedBtnImagePathStr ="" } }
        };

        protected bool isInited = false;
        public bool IsInited
        {
            get { return isInited; }
        }

        /// <summary>
        /// Group id to its button, for every defined group whether or not any ECU belongs to it.
        /// </summary>
        Dictionary<uint, RadioButton> ecuSystemRadioButtonDict = new Dictionary<uint, RadioButton>();
        /// <summary>
        /// Group id to the detected ECU ids in that group, in EcuIdList order; only groups with at
        /// least one detected ECU get a key.
        /// </summary>
        Dictionary<uint, List<uint>> SystemAndEcuIdListDict = new Dictionary<uint, List<uint>>();
        /// <summary>
        /// Group id to a communication type; it always has the same keys as SystemAndEcuIdListDict
        /// because both are filled in the same branches.
        /// </summary>
        Dictionary<uint, EcuCommunicationType> SystemAndCommunicationTypeDict = new Dictionary<uint, EcuCommunicationType>();

        List<uint> currentChoiceEcuIdList = new List<uint>();
        bool IsFirstInitRadioButtonChecked = false;
        /// <summary>
        /// -1 cast to the enum stands for no communication type in use.
        /// </summary>
        EcuCommunicationType CurrentUsedCommunicationType = (EcuCommunicationType)(-1);

        /// <summary>
        /// A group counts as image-based only when both this and the unpressed dictionary hold a
        /// non-null drawable for it.
        /// </summary>
        Dictionary<uint, Drawable> GroupBtnPressedImageDict = new Dictionary<uint, Drawable>();
        Dictionary<uint, Drawable> GroupBtnUnpressedImageDict = new Dictionary<uint, Drawable>();

        /// <summary>
        /// After InitEcuSystemRadioButtonsDynamic this holds only the buttons of groups that have
        /// ECUs, sorted by DisplayOrder; index 0 is the default choice.
        /// </summary>
        protected List<OrderRadioButton> buttonInOrderList = new List<OrderRadioButton>();
        Dictionary<EcuSystemGroup, EcuCommunicationType> currentUsedEcuSystemAndCommunicationTypeDict = new Dictionary<EcuSystemGroup, EcuCommunicationType>();

        protected bool isCANSystemHasKLine = false;
        /// <summary>
        /// Id of the button checked before the current change; -1 until the first change has been
        /// seen.
        /// </summary>
        protected int prevBtnCheckedId = -1;

        protected abstract void InitUI(View v);
        protected abstract void InitUiEvent();
        protected abstract void OnEcuGroupSelected(RadioButton buttonView, List<uint> systemEcuIdList, int checkedId);

        public EcuGroupSingleChoiceBaseFragment(int layoutResourceId)
        {
            this.mLayoutResourceId = layoutResourceId;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            mActivity = (MainActivity)Activity;
            this.mContext = Activity;
            packageName = mActivity.ApplicationContext.PackageName;

            // 讀取 Ecu Group 設定檔
            if (StateMachine.DataModel.EcuGroupsDefineDict != null && StateMachine.DataModel.EcuGroupsDefineDict.Count > 0)
            {
                // A non-empty definition set from DataModel replaces the built-in one entirely, so
                // its keys decide which group buttons can exist.
                EcuGroupDefinesDict = StateMachine.DataModel.EcuGroupsDefineDict;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // InitView must run first: it inflates view, which is returned here, and builds and
            // checks the group buttons.
            InitView(inflater, container);
            SetComponentListener();
            isInited = true;

            return view;
        }

        protected void InitView(LayoutInflater inflater, ViewGroup container)
        {
            // attachToRoot is false because the fragment manager adds the returned view to
            // container itself.
            view = inflater.Inflate(mLayoutResourceId, container, false);

            // The group buttons are built and the default one checked before InitUI, so
            // OnEcuGroupSelected can run while subclass views are not yet set up.
            InitEcuSystemRadioButtonsDynamic(view);

            InitUI(view);
            // InitUiEvent follows InitUI so the views found there exist when events are wired.
            InitUiEvent();
        }

        protected void SetComponentListener()
        {

        }

        List<uint> ExistSystemGroupIdList
        {
            get { return SystemAndEcuIdListDict.Keys.ToList(); }
        }

        /// <summary>
        /// A failure for one group is swallowed, leaving that group without images so its button
        /// falls back to a text label; other groups still load.
        /// </summary>
        protected void CreateEcuGroupBtnResources()
        {
            // 產生 Ecu Group 按鍵圖片
            foreach (uint ecuId in EcuGroupDefinesDict.Keys)
            {
                try
                {
                    AddEcuGroupBtnResource(ecuId);
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// Throws on an unknown group id, an unresolvable drawable name or an unreadable file;
        /// CreateEcuGroupBtnResources catches these.
        /// </summary>
        protected void AddEcuGroupBtnResource(uint ecuGroupId)
        {
            var ecuGroupData = EcuGroupDefinesDict[ecuGroupId];
            var pressedImgPathStr = ecuGroupData.InternalPressedBtnImagePathStr;
            var unpressedImgPathStr = ecuGroupData.InternalUnpressedBtnImagePathStr;

            Drawable pressedImgDrawable = null;
            Drawable unpressedImgDrawable = null;

            // 有內部和符合橫切的尺寸按鍵圖片，則使用 App 內建的
            if (!pressedImgPathStr.Equals("") && !unpressedImgPathStr.Equals(""))
            {
                var pressedImgFileName = ecuGroupData.GroupName;
                var unpressedImgFileName = ecuGroupData.GroupName;

                var pressedImgResource = pressedImgPathStr;
                var unpressedImgResource = unpressedImgPathStr;
                // GetIdentifier looks the name up as a drawable in this app's package and returns
                // 0 when not found, which GetDrawable then rejects with an exception.
                int pressedImageID = Resources.GetIdentifier(pressedImgResource, "drawable", Android.App.Application.Context.PackageName);
                int unpressedImageID = Resources.GetIdentifier(unpressedImgResource, "drawable", Android.App.Application.Context.PackageName);

                pressedImgDrawable = Resources.GetDrawable(pressedImageID);
                unpressedImgDrawable = Resources.GetDrawable(unpressedImageID);
            }
            else // 讀取位於 SD 外部非 app 內建的圖檔
            {
                // The external path is appended to the SD card root with no separator added, so it
                // must start with one, e.g. "/root" + "/dir/a.png" gives "/root/dir/a.png".
                var pressedImgFilePathStr = DataModel.SDCard.AbsolutePath;
                var unpressedImgFilePathStr = DataModel.SDCard.AbsolutePath;

                pressedImgFilePathStr += ecuGroupData.ExternalPressedBtnImagePathStr;
                unpressedImgFilePathStr += ecuGroupData.ExternalUnpressedBtnImagePathStr;

                BitmapFactory.Options op = new BitmapFactory.Options();
                // Both files are decoded as 32-bit ARGB bitmaps.
                op.InPreferredConfig = Bitmap.Config.Argb8888;

                Bitmap pressedBitmap = BitmapFactory.DecodeFile(pressedImgFilePathStr, op);
                Bitmap unpressedBitmap = BitmapFactory.DecodeFile(unpressedImgFilePathStr, op);

                // DecodeFile returns null for a missing or undecodable file; failing on either one
                // means a group never ends up with only one image.
                if (pressedBitmap == null || unpressedBitmap == null)
                {
                    throw new Exception("Ecu System Group Image Bitmap is null.");
                }

                pressedImgDrawable = new BitmapDrawable(pressedBitmap);
                unpressedImgDrawable = new BitmapDrawable(unpressedBitmap);
            }

            // Existing entries are overwritten, so calling this again for a group replaces its
            // images.
            if (pressedImgDrawable != null && unpressedImgDrawable != null)
            {
                if (!GroupBtnPressedImageDict.ContainsKey(ecuGroupId))
                    GroupBtnPressedImageDict.Add(ecuGroupId, pressedImgDrawable);
                else
                    GroupBtnPressedImageDict[ecuGroupId] = pressedImgDrawable;

                if (!GroupBtnUnpressedImageDict.ContainsKey(ecuGroupId))
                    GroupBtnUnpressedImageDict.Add(ecuGroupId, unpressedImgDrawable);
                else
                    GroupBtnUnpressedImageDict[ecuGroupId] = unpressedImgDrawable;
            }
        }

        /// <summary>
        /// True only when both image dictionaries hold a non-null drawable for the id. This decides
        /// between the image and text button styles and whether backgrounds are swapped on check
        /// changes.
        /// </summary>
        protected bool CheckEcuGroupHasBtnDrawableRes(uint ecuGroupId)
        {
            var success = false;

            if (GroupBtnUnpressedImageDict.Count <= 0 || GroupBtnPressedImageDict.Count <= 0)
            {
                return false;
            }

            if (!GroupBtnUnpressedImageDict.ContainsKey(ecuGroupId) ||
                !GroupBtnPressedImageDict.ContainsKey(ecuGroupId))
            {
                return false;
            }

            var pressedImgDrawable = GroupBtnPressedImageDict[ecuGroupId];
            var unpressedImgDrawable = GroupBtnUnpressedImageDict[ecuGroupId];

            if (pressedImgDrawable != null && unpressedImgDrawable != null)
            {
                success = true;
            }

            return success;
        }
        
        /// <summary>
        /// 動態產生 Ecu Group 選擇的按鍵群組。
        /// </summary>
        /// <param name="view"></param>
        protected void InitEcuSystemRadioButtonsDynamic(View view)
        {
            rgEcuSystem = view.FindViewById<RadioGroup>(Resource.Id.rgEcuSystem);
            rgEcuSystem.Tag = EcuSystemRadioGroupTagName;
            // This fragment receives check changes itself through OnCheckedChanged.
            rgEcuSystem.SetOnCheckedChangeListener(this);

            llBtnContainer = view.FindViewById<LinearLayout>(Resource.Id.llBtnContainer);

            // Image buttons are 52 by 44 dp converted to pixels; text buttons use -1 and -2, the
            // platform values for match-parent width and wrap-content height.
            var btnLp = new ActionBar.LayoutParams(ConvertToDPSize(52), ConvertToDPSize(44));
            var dummyLp = new ActionBar.LayoutParams(-1, -2);

            // 產生外觀按鍵
            if (rgEcuSystem != null)
            {
                // Images are loaded first because the style chosen for each button below depends
                // on them.
                CreateEcuGroupBtnResources();

                btnLp.LeftMargin = 0;
                buttonInOrderList.Clear();

                foreach (uint ecuId in EcuGroupDefinesDict.Keys)
                {
                    OrderRadioButton rbGroup = new OrderRadioButton(mContext);
                    var ecuGroupDefineData = EcuGroupDefinesDict[ecuId];
                    var groupName = ecuGroupDefineData.GroupName;
                    Drawable pressedImgDrawable = null;
                    Drawable unpressedImgDrawable = null;

                    if (GroupBtnPressedImageDict.ContainsKey(ecuId))
                    {
                        pressedImgDrawable = GroupBtnPressedImageDict[ecuId];
                    }
                    if (GroupBtnUnpressedImageDict.ContainsKey(ecuId))
                    {
                        unpressedImgDrawable = GroupBtnUnpressedImageDict[ecuId];
                    }
                    
                    // Without both images the button shows the group name in white, with a white
                    // indicator tint in enabled and disabled states. With images it shows only the
                    // unpressed image and no indicator.
                    if (!CheckEcuGroupHasBtnDrawableRes(ecuId))
                    {
                        var textColor = new Android.Content.Res.ColorStateList(
                        new int[][] 
                        {
                               new int[]{-Android.Resource.Attribute.StateEnabled},
                               new int[]{Android.Resource.Attribute.StateEnabled},
                        },
                         new int[] {
                               (int)Android.Graphics.Color.White,
                               (int)Android.Graphics.Color.White
                        }
                    );

                        rbGroup.Text = groupName;
                        rbGroup.SetTextColor(Android.Graphics.Color.White);

                        rbGroup.ButtonTintList = textColor;
                    }
                    else
                    {
                        rbGroup.Background = unpressedImgDrawable;
                        rbGroup.Text = "";
                        rbGroup.SetButtonDrawable(null);
                    }
                    
                    // The group id as a string is the only link from a button back to its group;
                    // every later lookup parses this tag.
                    rbGroup.Tag = ecuId.ToString();
                    rbGroup.TransitionName = "btn" + groupName;

                    var displayOrder = ecuGroupDefineData.DisplayOrder;
                    rbGroup.DisplayOrder = displayOrder;
                    buttonInOrderList.Add(rbGroup);

                    // Rebuilding the view replaces the stored button for each group.
                    if (!ecuSystemRadioButtonDict.ContainsKey(ecuId))
                    {
                        ecuSystemRadioButtonDict.Add(ecuId, rbGroup);
                    }
                    else
                    {
                        ecuSystemRadioButtonDict[ecuId] = rbGroup;
                    }
                }
            }

            // Groups the detected ECU ids by their GroupID; ids missing from EcuGroupsDict are
            // skipped. Example: ECU 101 in group 2 over CAN, then ECU 102 in group 2 over K, gives
            // list {101, 102} for group 2 with type K, since each later ECU overwrites its group's
            // type.
            List<uint> ecuIdList = StateMachine.DataModel.EcuIdList;
            Dictionary<uint, CommonLib.CaldaRel.Data.EcuGroupData> EcuGroupsDict = StateMachine.DataModel.EcuGroupsDict;

            SystemAndEcuIdListDict.Clear();
            SystemAndCommunicationTypeDict.Clear();
            foreach (uint ecuId in ecuIdList)
            {
                if (EcuGroupsDict.ContainsKey(ecuId))
                {
                    var ecuGroupId = EcuGroupsDict[ecuId].GroupID;

                    if (!SystemAndEcuIdListDict.ContainsKey(ecuGroupId))
                    {
                        SystemAndEcuIdListDict.Add(ecuGroupId, new List<uint>());
                        SystemAndEcuIdListDict[ecuGroupId].Add(ecuId);

                        SystemAndCommunicationTypeDict.Add(ecuGroupId, EcuGroupsDict[ecuId].EcuCommunicationType);
                    }
                    else
                    {
                        SystemAndEcuIdListDict[ecuGroupId].Add(ecuId);
                        SystemAndCommunicationTypeDict[ecuGroupId] = EcuGroupsDict[ecuId].EcuCommunicationType;
                    }
                }
            }
            
            Dictionary<uint, EcuCommunicationType>.KeyCollection ecuGroupIdList = SystemAndCommunicationTypeDict.Keys;
            
            // Keeps only buttons whose tag parses to a group id with detected ECUs; an unparsable
            // tag becomes 0 and is kept only if 0 is such a group.
            buttonInOrderList = buttonInOrderList.Where(x =>
            {
                var tag = x.Tag.ToString();
                uint ecuIdInTag = 0;
                uint.TryParse(tag, out ecuIdInTag);

                if (ecuGroupIdList.Contains(ecuIdInTag))
                {
                    return true;
                }
                return false;
            }).ToList();
            // OrderBy is stable, so buttons with equal DisplayOrder keep their earlier relative
            // order.
            buttonInOrderList = buttonInOrderList.OrderBy(x =>
            {
                return x.DisplayOrder;
            }).ToList();

            foreach (OrderRadioButton button in buttonInOrderList)
            {
                var ecuIdStr = button.Tag.ToString();
                uint ecuGroupId = 0;
                uint.TryParse(ecuIdStr, out ecuGroupId);

                // Only the filtered buttons are added to rgEcuSystem, each with the size that
                // matches its style.
                if (!CheckEcuGroupHasBtnDrawableRes(ecuGroupId))
                {
                    rgEcuSystem.AddView(button, dummyLp);
                }
                else
                {
                    rgEcuSystem.AddView(button, btnLp);
                }

            }
            
            // Buttons of groups without ECUs were never added to rgEcuSystem; they are also marked
            // Gone.
            foreach (RadioButton btn in ecuSystemRadioButtonDict.Values)
            {
                uint btnId = 0;
                uint.TryParse(btn.Tag.ToString(), out btnId);

                // 沒存在的系統就將其按鍵設為 gone
                if (!SystemAndEcuIdListDict.ContainsKey(btnId))
                {
                    btn.Visibility = ViewStates.Gone;
                }
                else
                {
                    // Reaching this branch means at least one group has ECUs, so the sorted list
                    // is not empty.
                    var defaultPressedBtn = buttonInOrderList[0];

                    // The flag lives on the instance, so only the first build checks a default.
                    // Checking a child of rgEcuSystem notifies its listener, which runs
                    // EcuSystemOnCheckedChanged for that button.
                    if (!IsFirstInitRadioButtonChecked)
                    {
                        IsFirstInitRadioButtonChecked = true;
                        defaultPressedBtn.Checked = true;
                    }
                }
            }
        }

        /// <summary>
        /// An unparsable or negative tag yields 0.
        /// </summary>
        protected uint ConvertRadioButtonTagToEcuSystemGroupID(string RadioButtonViewTag)
        {
            uint TagValue = 0;
            uint.TryParse(RadioButtonViewTag, out TagValue);
            return TagValue;
        }

        protected EcuSystemGroup ConvertRadioButtonTagToEcuSystemGroup(string RadioButtonViewTag)
        {
            uint TagValue = ConvertRadioButtonTagToEcuSystemGroupID(RadioButtonViewTag);
            EcuSystemGroup CurrentGroup = EcuSystemGroup.NOT_DEFINE;

            try
            {
                // The id is cast directly, so the result is the member whose numeric value equals
                // the tag's group id.
                CurrentGroup = (EcuSystemGroup)TagValue;
            }
            catch (Exception ex)
            {
                CurrentGroup = EcuSystemGroup.NOT_DEFINE;
            }

            return CurrentGroup;
        }

        /// <summary>
        /// 正在使用的 Ecu 系統數量。
        /// </summary>
        protected int CurrentEnabledSystemCount
        {
            // Counts the entries in currentUsedEcuSystemAndCommunicationTypeDict, one per system
            // in use.
            get { return currentUsedEcuSystemAndCommunicationTypeDict.Count; }
        }

        /// <summary>
        /// 是否為 CAN 線路使用的 Ecu 系統內夾雜 K 線。
        /// </summary>
        protected bool IsCANSystemHasKLine
        {
            // Reading this also updates CurrentUsedCommunicationType and isCANSystemHasKLine. Any
            // CAN entry makes the current type CAN; no CAN and exactly one K makes it K; no
            // entries of either make it -1; no CAN and two or more K leave it unchanged. The
            // result is true whenever at least one K entry exists, e.g. {CAN, K} gives CAN and
            // true, and {K, K} keeps the type and returns true.
            get
            {
                int canCount = currentUsedEcuSystemAndCommunicationTypeDict.Values
                               .Where(x => x == EcuCommunicationType.CAN).Count();

                int kCount = currentUsedEcuSystemAndCommunicationTypeDict.Values
                               .Where(x => x == EcuCommunicationType.K).Count();

                if (canCount > 0)
                {
                    CurrentUsedCommunicationType = EcuCommunicationType.CAN;
                }
                else if (canCount == 0 && kCount == 1)
                {
                    CurrentUsedCommunicationType = EcuCommunicationType.K;
                }
                else if (canCount == 0 && kCount == 0)
                {
                    CurrentUsedCommunicationType = (EcuCommunicationType)(-1);
                }

                if (kCount > 0)
                {
                    isCANSystemHasKLine = true;
                }
                else
                {
                    isCANSystemHasKLine = false;
                }

                return isCANSystemHasKLine;
            }
        }

        

        /// <summary>
        /// 是否需要更換 Ecu 訊號線。
        /// </summary>
        /// <param name="choiceSystemCommunicationType">現在選擇的 Ecu 系統所使用的訊號線。</param>
        /// <returns></returns>
        protected bool IsNeedToChangeEcuCommunicationType(EcuCommunicationType choiceSystemCommunicationType)
        {
            // With no systems in use, the state is reset first. Choosing a CAN system never needs
            // a change; for any other type the answer is IsCANSystemHasKLine, which also refreshes
            // the current type.
            var isNeedChg = false;

            if (CurrentEnabledSystemCount <= 0)
            {
                CurrentUsedCommunicationType = (EcuCommunicationType)(-1);
                currentUsedEcuSystemAndCommunicationTypeDict.Clear();
                isCANSystemHasKLine = false;
            }

            if (choiceSystemCommunicationType == EcuCommunicationType.CAN)
            {
                isNeedChg = false;
            }
            else
            {
                isNeedChg = IsCANSystemHasKLine;
            }

            return isNeedChg;
        }


        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            var tag = group.Tag.ToString();
            System.Console.WriteLine("RadioGroup Tag : " + tag);

            // Events from any other radio group are only logged.
            if (tag == EcuSystemRadioGroupTagName)
            {
                EcuSystemOnCheckedChanged(group, checkedId);
            }
        }

        protected void ChangeRadioButtonImage(RadioGroup group, int checkedId)
        {
            // The first change only records the id because there is no previous button yet; the
            // newly checked button's image is set by EcuSystemOnCheckedChanged.
            if (prevBtnCheckedId == -1)
            {
                prevBtnCheckedId = checkedId;
                return;
            }

            try
            {
                Drawable drawable = null;
                RadioButton prevBtn = group.FindViewById<RadioButton>(prevBtnCheckedId);
                uint prevBtnSysGroupId = 0;
                uint.TryParse(prevBtn.Tag.ToString(), out prevBtnSysGroupId);
                // The previous button's own Checked state picks the image, so a previous button
                // that is no longer checked gets its unpressed image.
                var checkedStatus = prevBtn.Checked;

                if (CheckEcuGroupHasBtnDrawableRes(prevBtnSysGroupId))
                {
                    if (checkedStatus)
                    {
                        drawable = GroupBtnPressedImageDict[prevBtnSysGroupId];
                    }
                    else
                    {
                        drawable = GroupBtnUnpressedImageDict[prevBtnSysGroupId];
                    }

                    if (drawable == null)
                    {
                        throw new Exception("Ecu System Group Image Drawable is null.");
                    }

                    prevBtn.Background = drawable;
                }

                prevBtnCheckedId = checkedId;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                // prevBtnCheckedId advances on success and on failure alike, so one bad button
                // does not block later updates.
                prevBtnCheckedId = checkedId;
            }
        }


        /// <summary>
        /// Ecu Group button 切換時變化圖示。
        /// </summary>
        /// <param name="group"></param>
        /// <param name="checkedId"></param>
        public void EcuSystemOnCheckedChanged(RadioGroup group, int checkedId)
        {
            System.Console.WriteLine("checkedId : " + checkedId);
            RadioButton radioButton = group.FindViewById<RadioButton>(checkedId);

            // FindViewById returns null for an id with no button, such as -1 when the group is
            // cleared; nothing else runs then.
            if (radioButton == null)
            {
                return;
            }

            bool checkedStatus = radioButton.Checked;
            int checkedRdBtnId = radioButton.Id;
            
            try
            {
                uint radioBtnUid = 0;
                uint.TryParse(radioButton.Tag.ToString(), out radioBtnUid);

                // The previous button is updated first, then the new one with the same image rule.
                ChangeRadioButtonImage(group, checkedId);
                
                Drawable drawable = null;
                if (CheckEcuGroupHasBtnDrawableRes(radioBtnUid))
                {
                    if (checkedStatus)
                    {
                        drawable = GroupBtnPressedImageDict[radioBtnUid];
                    }
                    else
                    {
                        drawable = GroupBtnUnpressedImageDict[radioBtnUid];
                    }

                    if (drawable == null)
                    {
                        throw new Exception("Ecu System Group Image Drawable is null.");
                    }

                    radioButton.Background = drawable;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
            }

            List<uint> systemEcuIdList = null;

            uint uid = 0;
            // The tag is parsed again because the copy inside the try block is out of scope here.
            uint.TryParse(radioButton.Tag.ToString(), out uid);

            // Buttons in rgEcuSystem exist only for groups with keys in both dictionaries, so
            // these lookups succeed for any button reached through this group.
            var systemCommunicationType = SystemAndCommunicationTypeDict[uid];
            systemEcuIdList = SystemAndEcuIdListDict[uid];

            // Runs even when the image updates above failed, passing the group's ECU ids in
            // detection order.
            OnEcuGroupSelected(radioButton, systemEcuIdList, checkedId);
        }


        /// <summary>
        /// Converts dp to whole pixels, rounding to nearest: 52 dp at density 2.625 gives 136.5 +
        /// 0.5 = 137 px, and at density 1.5 gives 78 + 0.5 = 78.5, truncated to 78 px.
        /// </summary>
        protected int ConvertToDPSize(float dps)
        {
            float sDensity = mContext.Resources.DisplayMetrics.Density;
            int px = (int)(dps * sDensity + 0.5f);
            return px;
        }
    }
}
