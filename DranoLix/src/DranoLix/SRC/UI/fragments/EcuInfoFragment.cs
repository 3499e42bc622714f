/*
 * Shows ECU information as a vertical RecyclerView list, filtered by a row of toggle buttons with
 * one button per ECU system group that has ECUs in StateMachine.DataModel. OnCreate runs
 * InitModel, which may swap in the group definitions from DataModel. OnCreateView then builds the
 * adapter and, through InitEcuSystemToggleButtonsDynamic, creates the buttons, maps each group to
 * its ECU ids and communication type, and checks the first button by display order. That first
 * programmatic check reaches OnClick through OnCheckedChanged; after that, user clicks go to
 * OnClick directly. OnClick edits the shared selection dictionaries, keeps at least one group
 * selected, and pushes the matching EcuInfoData rows to the adapter through Refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.OS;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Support.V4.View;
using Android.Util;
using Android.Graphics;
using Android.Graphics.Drawables;

using Icm.AndroidOS.UI.Fragments;
using UI.Adapters;
using tw.com.icm.android.ui.custom;
using CommonLib.CaldaRel.Data;
using SyviTec.Communication.BLE;

namespace DranoLix.SRC.UI.fragments {
    /// <summary>
    /// Acts as its own checked-change and click listener for every group button, so both handlers
    /// recover the group id by parsing the button's Tag string.
    /// </summary>
    public class EcuInfoFragment:BaseFragment, CompoundButton.IOnCheckedChangeListener, View.IOnClickListener
    {
        public delegate void UIUpdateHandler();
        public UIUpdateHandler UpdateTimerValue;
        private MainActivity mActivity;
        private Android.Content.Context mContext;
        /// <summary>
        /// Rows handed to the adapter when it is built; InitModel assigns a new list here, so the
        /// adapter receives whatever mData holds when OnCreateView runs.
        /// </summary>
        private List<EcuInfoData> mData = new List<EcuInfoData>();
        private Android.Support.V7.Widget.RecyclerView mRecyclerView;
        private EcuInfoAdapter mAdapter;
        private Android.Support.V7.Widget.RecyclerView.LayoutManager mLayoutManager;
        /// <summary>
        /// Points to the most recently created fragment; it is set in OnCreate.
        /// </summary>
        public static EcuInfoFragment Instance;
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

        Dictionary<uint, String> EcuGroupDefine = new Dictionary<uint, string>
        {
          { (uint)EcuSystemGroup.Engine ,"Engine"},
          { (uint)EcuSystemGroup.ISG ,"ISG"},
          { (uint)EcuSystemGroup.OBD2 ,"OBD2"},
          { (uint)EcuSystemGroup.ABS ,"ABS"},
          { (uint)EcuSystemGroup.BMS ,"BMS"},
          { (uint)EcuSystemGroup.MCU  ,"MCU"},
          { (uint)EcuSystemGroup.ICM ,"ICM"},
          { (uint)EcuSystemGroup.EPS ,"EPS"},
          { (uint)EcuSystemGroup.EV ,"EV"},
        };

        /// <summary>
        /// Default group definitions with empty external image paths. InitModel replaces the whole
        /// dictionary with StateMachine.DataModel.EcuGroupsDefineDict when that one is non-empty.
        /// The button row is built from whichever dictionary is current when OnCreateView runs.
        /// </summary>
        Dictionary<uint, EcuGroupDefineData> EcuGroupDefinesDict = new Dictionary<uint, EcuGroupDefineData>
        {
          {
            (uint)EcuSystemGroup.Engine , new EcuGroupDefineData()
            {
              GroupId = (uint)EcuSystemGroup.Engine,
              GroupName = "Engine",
              ExternalPressedBtnImagePathStr="",
              ExternalUnpressedBtnImagePathStr=""
            }
          },
          {
            (uint)EcuSystemGroup.ISG , new EcuGroupDefineData()
            {     GroupId = (uint)EcuSystemGroup.ISG,
              GroupName = "ISG",
              ExternalPressedBtnImagePathStr="",
              ExternalUnpressedBtnImagePathStr=""}
          },
          {
            (uint)EcuSystemGroup.OBD2 , new EcuGroupDefineData()
            {
              GroupId = (uint)EcuSystemGroup.OBD2,
              GroupName = "OBD2",
              ExternalPressedBtnImagePathStr="",
              ExternalUnpressedBtnImagePathStr=""
            }
          },
          {
            (uint)EcuSystemGroup.ABS , new EcuGroupDefineData()
            {
              GroupId = (uint)EcuSystemGroup.ABS,
              GroupName = "ABS",
              ExternalPressedBtnImagePathStr="",
              ExternalUnpressedBtnImagePathStr=""
            }
          },
          {
            (uint)EcuSystemGroup.BMS , new EcuGroupDefineData()
            {
              GroupId = (uint)EcuSystemGroup.BMS,
              GroupName = "BMS",
              ExternalPressedBtnImagePathStr="",
              ExternalUnpressedBtnImagePathStr=""
            }
          },
          {
            (uint)EcuSystemGroup.MCU , new EcuGroupDefineData()
            {
              GroupId = (uint)EcuSystemGroup.MCU,
              GroupName = "MCU",
              ExternalPressedBtnImagePathStr="",
              ExternalUnpressedBtnImagePathStr=""
            }
          },
          {
            (uint)EcuSystemGroup.ICM , new EcuGroupDefineData()
            {
              GroupId = (uint)EcuSystemGroup.ICM,
              GroupName = "ICM",
              ExternalPressedBtnImagePathStr="",
              ExternalUnpressedBtnImagePathStr=""
            }
          },
          {
            (uint)EcuSystemGroup.EPS , new EcuGroupDefineData()
            {
              GroupId = (uint)EcuSystemGroup.EPS,
              GroupName = "EPS",
              ExternalPressedBtnImagePathStr="",
              ExternalUnpressedBtnImagePathStr=""
            }
          },
          {
            (uint)EcuSystemGroup.EV , new EcuGroupDefineData()
            {
              GroupId = (uint)EcuSystemGroup.EV,
              GroupName = "EV",
              ExternalPressedBtnImagePathStr="",
              ExternalUnpressedBtnImagePathStr=""
            }
          },
        };

        Dictionary<uint, EcuInfoData> EcuInfoDataDic = new Dictionary<uint, EcuInfoData>();
        /// <summary>
        /// Keys removed from the loaded ECU info dictionary in InitModel, so entries stored under
        /// these command ids are never listed.
        /// </summary>
        List<uint> exclusiveCmdIdList = new List<uint>
          {
            (uint)VdiCommand.GetEcuIdCmdID,
            (uint)VdiCommand.GetModelCodeCmdID
          };
        /// <summary>
        /// Shown instead of real rows when no group button survived filtering; see Refresh.
        /// </summary>
        protected readonly List<EcuInfoData> emptyEcuInfoDataList = new List<EcuInfoData>();

        /// <summary>
        /// Holds every button created for a group definition, keyed by group id, including buttons
        /// later left out of the layout. OnClick uses it to uncheck the others and re-check the
        /// chosen one.
        /// </summary>
        Dictionary<uint, ToggleButton> ecuSystemToggleButtonDict = new Dictionary<uint, ToggleButton>();
        /// <summary>
        /// Maps a group id to the ECU ids of that group found in DataModel.EcuIdList. A group is a
        /// key only if it has at least one ECU, and that decides both button visibility and whether
        /// OnClick can look the group up.
        /// </summary>
        Dictionary<uint, List<uint>> SystemAndEcuIdListDict = new Dictionary<uint, List<uint>>();
        /// <summary>
        /// Maps a group id to its communication type; when a group has several ECUs, the type of
        /// the last one enumerated wins.
        /// </summary>
        Dictionary<uint, EcuCommunicationType> SystemAndCommunicationTypeDict = new Dictionary<uint, EcuCommunicationType>();

        /// <summary>
        /// ECU ids of the selected groups, appended in selection order; the first one becomes
        /// DataModel.EcuID in OnClick.
        /// </summary>
        List<uint> currentChoiceEcuIdList = new List<uint>();
        /// <summary>
        /// Builds a new list from the dictionary keys on each read.
        /// </summary>
        List<uint> ExistSystemGroupIdList
        {
            get
            {
                return SystemAndEcuIdListDict.Keys.ToList();
            }
        }

        /// <summary>
        /// Makes sure the first ordered button is checked automatically only once per fragment
        /// instance.
        /// </summary>
        bool IsFirstInitToggleButtonChecked = false;

        /// <summary>
        /// Written as a side effect of the IsCANSystemHasKLine getter, and reset to Unknown when
        /// the selection becomes empty.
        /// </summary>
        EcuCommunicationType CurrentUsedCommunicationType = EcuCommunicationType.Unknown;

        /// <summary>
        /// Pressed and unpressed drawables live in separate dictionaries. A group counts as
        /// image-based only if both hold a non-null drawable for it; see
        /// CheckEcuGroupHasBtnDrawableRes.
        /// </summary>
        Dictionary<uint, Drawable> GroupBtnPressedImageDict = new Dictionary<uint, Drawable>();

        Dictionary<uint, Drawable> GroupBtnUnpressedImageDict = new Dictionary<uint, Drawable>();

        /// <summary>
        /// Loads the images group by group and swallows any failure. A group with broken or missing
        /// images then simply gets a text button, while the other groups still load.
        /// </summary>
        private void CreateEcuGroupBtnResources()
        {
            foreach (uint ecuGroupID in EcuGroupDefinesDict.Keys)
            {
                try
                {
                    AddEcuGroupBtnResource(ecuGroupID);
                }
                catch (Exception)
                {
                }

            }
        }

        /// <summary>
        /// Internal drawable names take priority: when both are non-empty, they are resolved as
        /// drawable resources of the app package. Otherwise both external path strings are appended
        /// to DataModel.SDCard.AbsolutePath and decoded as ARGB_8888 bitmaps.
        /// </summary>
        private void AddEcuGroupBtnResource(uint ecuGroupId)
        {
            EcuGroupDefineData ecuDefineData = EcuGroupDefinesDict[ecuGroupId];
            String pressedBtnImgName = ecuDefineData.InternalPressedBtnImagePathStr;
            String unpressedBtnImgName = ecuDefineData.InternalUnpressedBtnImagePathStr;

            Drawable onDrawable = null;
            Drawable offDrawable = null;
            if (!pressedBtnImgName.Equals("") && !unpressedBtnImgName.Equals(""))
            {
                var pressedImageID = pressedBtnImgName;
                var unpressedImageID = unpressedBtnImgName;

                // An unknown name makes GetIdentifier return 0, and GetDrawable then throws;
                // CreateEcuGroupBtnResources swallows that, so the group falls back to text.
                int pressedResID = Resources.GetIdentifier(pressedImageID, "drawable", Android.App.Application.Context.PackageName);
                int unpressedResID = Resources.GetIdentifier(unpressedImageID, "drawable", Android.App.Application.Context.PackageName);

                onDrawable = Resources.GetDrawable(pressedResID);
                offDrawable = Resources.GetDrawable(unpressedResID);
            }
            else
            {
                // The external paths are plain string suffixes of the SD card root, so a suffix
                // without a leading separator is glued directly onto the root folder name.
                string pressedBtnImageFilePath = DataModel.SDCard.AbsolutePath;
                string unpressedBtnImageFilePath = pressedBtnImageFilePath;
                pressedBtnImageFilePath += ecuDefineData.ExternalPressedBtnImagePathStr;
                unpressedBtnImageFilePath += ecuDefineData.ExternalUnpressedBtnImagePathStr;
                Android.Graphics.BitmapFactory.Options options = new Android.Graphics.BitmapFactory.Options();

                options.InPreferredConfig = Bitmap.Config.Argb8888;
                var pressedBitmap = BitmapFactory.DecodeFile(pressedBtnImageFilePath, options);
                var unpressedBitmap = BitmapFactory.DecodeFile(unpressedBtnImageFilePath, options);

                // Throwing here leaves both image dictionaries untouched for this group, so the
                // group falls back to a text button.
                if (pressedBitmap == null || unpressedBitmap == null)
                {
                    throw new Exception("Ecu System Group Image Bitmap is null.");
                }
                onDrawable = new BitmapDrawable(pressedBitmap);
                offDrawable = new BitmapDrawable(unpressedBitmap);
            }

            // Adds or overwrites, so loading a group again replaces its earlier images instead of
            // failing on a duplicate key.
            if (onDrawable != null && offDrawable != null)
            {
                if (!GroupBtnPressedImageDict.ContainsKey(ecuGroupId))
                {
                    GroupBtnPressedImageDict.Add(ecuGroupId, onDrawable);
                }
                else
                {
                    GroupBtnPressedImageDict[ecuGroupId] = onDrawable;
                }

                if (!GroupBtnUnpressedImageDict.ContainsKey(ecuGroupId))
                {
                    GroupBtnUnpressedImageDict.Add(ecuGroupId, offDrawable);
                }
                else
                {
                    GroupBtnUnpressedImageDict[ecuGroupId] = offDrawable;
                }
            }
        }

        /// <summary>
        /// Returns true only when both dictionaries hold a non-null drawable for the group; the
        /// count checks first just short-cut the case where nothing was loaded.
        /// </summary>
        bool CheckEcuGroupHasBtnDrawableRes(uint ecuGroupId)
        {

            bool hasBtnDrawableRes = false;
            if (GroupBtnUnpressedImageDict.Count <= 0 || GroupBtnPressedImageDict.Count <= 0)
            {
                return hasBtnDrawableRes;
            }

            if (!GroupBtnUnpressedImageDict.ContainsKey(ecuGroupId) || !GroupBtnPressedImageDict.ContainsKey(ecuGroupId))
            {
                return hasBtnDrawableRes;
            }

            Drawable onDrawable = GroupBtnPressedImageDict[ecuGroupId];
            Drawable offDrawable = GroupBtnUnpressedImageDict[ecuGroupId];
            if (onDrawable != null && offDrawable != null)
            {
                hasBtnDrawableRes = true;
            }

            return hasBtnDrawableRes;
        }

        /// <summary>
        /// Creates one OrderToggleButton per group definition, then maps groups to their ECUs,
        /// filters and sorts the buttons, adds them to the container and checks the first one. It
        /// must run after the adapter exists, because checking the first button ends in OnClick and
        /// Refresh.
        /// </summary>
        private void InitEcuSystemToggleButtonsDynamic(View view)
        {
            llBtnContainer = view.FindViewById<LinearLayout>(Resource.Id.llBtnContainer);
            //btn width, btn height
            Android.App.ActionBar.LayoutParams btnLayoutWithFixedSizeParams = new Android.App.ActionBar.LayoutParams(ConvertToDPSize(52), ConvertToDPSize(44));
            // Text buttons stretch to the container width with wrap-content height, while image
            // buttons use the fixed 52 x 44 dp size built just above.
            Android.App.ActionBar.LayoutParams btnLayoutParams = new Android.App.ActionBar.LayoutParams(Android.App.ActionBar.LayoutParams.MatchParent, Android.App.ActionBar.LayoutParams.WrapContent);

            if (llBtnContainer != null)
            {
                // Images must be loaded before the loop, because the loop picks text or background
                // for each group based on them.
                CreateEcuGroupBtnResources();

                btnLayoutWithFixedSizeParams.LeftMargin = 0;

                foreach (uint ecuGroupID in EcuGroupDefinesDict.Keys)
                {
                    OrderToggleButton tbButton = new OrderToggleButton(mContext);
                    EcuGroupDefineData ecuGroupDefineData = EcuGroupDefinesDict[ecuGroupID];

                    String ecuSystemName = ecuGroupDefineData.GroupName;

                    Drawable btnBGOffDrawable = null;
                    if (GroupBtnUnpressedImageDict.ContainsKey(ecuGroupID))
                    {
                        btnBGOffDrawable = GroupBtnUnpressedImageDict[ecuGroupID];
                    }

                    // Without both images, the button shows the group name, and ToggleButton
                    // switches to TextOn or TextOff on state changes, so a checked ABS button
                    // reads ABS_ON.
                    if (!CheckEcuGroupHasBtnDrawableRes(ecuGroupID))
                    {
                        //text
                        tbButton.Text = ecuSystemName;
                        tbButton.TextOn = ecuSystemName + "_ON";
                        tbButton.TextOff = ecuSystemName + "_OFF";
                    }
                    else
                    {
                        // Starts with the unpressed image, which OnCheckedChanged swaps on each
                        // state change; the texts are cleared so only the image shows.
                        tbButton.Background = btnBGOffDrawable;

                        tbButton.Text = "";
                        tbButton.TextOn = "";
                        tbButton.TextOff = "";

                    }
                    // The group id as a decimal string is the only link from a button back to its
                    // group; every handler parses it with uint.TryParse and gets 0 on failure.
                    tbButton.Tag = ecuGroupID.ToString();
                    tbButton.SetOnCheckedChangeListener(this);
                    tbButton.SetOnClickListener(this);

                    tbButton.TransitionName = "btn" + ecuSystemName;

                    // DisplayOrder from the group definition decides the order in which buttons
                    // are added to the container after filtering.
                    uint btnDisplayOrder = ecuGroupDefineData.DisplayOrder;
                    tbButton.DisplayOrder = btnDisplayOrder;
                    // Collected unfiltered here; the list is filtered and sorted further down.
                    buttonInOrderList.Add(tbButton);
                    if (!ecuSystemToggleButtonDict.ContainsKey(ecuGroupID))
                    {
                        ecuSystemToggleButtonDict.Add(ecuGroupID, tbButton);

                    }
                    else
                    {
                        ecuSystemToggleButtonDict[ecuGroupID] = tbButton;

                    }

                }
            }

            // Each ECU id that has an entry in EcuGroupsDict is appended to its group's list, and
            // ECUs without an entry are skipped. For example, ECUs 5 and 9 both in group 2 give
            // SystemAndEcuIdListDict[2] = [5, 9], and group 2 takes ECU 9's communication type.
            List<uint> ecuIdList = StateMachine.DataModel.EcuIdList;
            Dictionary<uint, EcuGroupData> EcuIdAndEcuGroupDataDict = StateMachine.DataModel.EcuGroupsDict;
            foreach (uint ecuId in ecuIdList)
            {
                if (EcuIdAndEcuGroupDataDict.ContainsKey(ecuId))
                {
                    uint ecuGroupID = EcuIdAndEcuGroupDataDict[ecuId].GroupID;
                    if (!SystemAndEcuIdListDict.ContainsKey(ecuGroupID))
                    {
                        SystemAndEcuIdListDict.Add(ecuGroupID, new List<uint>());
                        SystemAndEcuIdListDict[ecuGroupID].Add(ecuId);
                        SystemAndCommunicationTypeDict.Add(ecuGroupID, EcuIdAndEcuGroupDataDict[ecuId].EcuCommunicationType);
                    }
                    else
                    {
                        SystemAndEcuIdListDict[ecuGroupID].Add(ecuId);
                        SystemAndCommunicationTypeDict[ecuGroupID] = EcuIdAndEcuGroupDataDict[ecuId].EcuCommunicationType;
                    }
                }
            }

            Dictionary<uint, EcuCommunicationType>.KeyCollection ecuGroupIdList = SystemAndCommunicationTypeDict.Keys;

            // When any function-support data exists, a button is kept only if its group has ECUs
            // and is listed for IcmAppFunctions.EcuInfo. If EcuInfo has no entry, the list stays
            // empty and every button is dropped. With no function-support data at all, having ECUs
            // is enough.
            Dictionary<IcmAppFunctions, List<uint>> EcuGroupFunctionsSupportedDict = StateMachine.DataModel.EcuGroupFunctionsSupportedDict;
            List<uint> ecuGroupFunctionSupportedList = new List<uint>();
            if (EcuGroupFunctionsSupportedDict.Count > 0)
            {

                IcmAppFunctions configFlag = IcmAppFunctions.EcuInfo;
                if (EcuGroupFunctionsSupportedDict.ContainsKey(configFlag))
                {

                    ecuGroupFunctionSupportedList = EcuGroupFunctionsSupportedDict[configFlag];
                }

                buttonInOrderList = buttonInOrderList.Where(x =>
                {
                    string ecuSystemGroup = (x.Tag).ToString();
                    uint EcuGroupID = 0;
                    uint.TryParse(ecuSystemGroup, out EcuGroupID);
                    if (ecuGroupIdList.Contains(EcuGroupID) && ecuGroupFunctionSupportedList.Contains(EcuGroupID))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }).ToList();
            }
            else
            {
                buttonInOrderList = buttonInOrderList.Where(x =>
                {
                    string ecuSystemGroup = (x.Tag).ToString();
                    uint EcuGroupID = 0;
                    uint.TryParse(ecuSystemGroup, out EcuGroupID);
                    if (ecuGroupIdList.Contains(EcuGroupID))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }).ToList();
            }

            // Sorted after filtering; OrderBy is stable, so equal DisplayOrder values keep the
            // dictionary order.
            buttonInOrderList = buttonInOrderList.OrderBy(x => x.DisplayOrder).ToList();
            // With no buttons left, nothing is added or checked, and Refresh keeps showing the
            // empty list.
            if (buttonInOrderList == null || buttonInOrderList.Count == 0)
            {
                return;
            }

            foreach (OrderToggleButton tbButton in buttonInOrderList)
            {
                string ecuSystemGroup = (tbButton.Tag).ToString();
                uint EcuGroupID = 0;
                uint.TryParse(ecuSystemGroup, out EcuGroupID);
                if (!CheckEcuGroupHasBtnDrawableRes(EcuGroupID))
                {
                    llBtnContainer.AddView(tbButton, btnLayoutParams);
                }
                else
                {
                    llBtnContainer.AddView(tbButton, btnLayoutWithFixedSizeParams);
                }

            }

            // Hides the buttons whose group has no ECUs. For the other buttons, the first entry of
            // the sorted list is checked once. Setting Checked raises OnCheckedChanged, which on
            // this first call runs OnClick and fills the list.
            foreach (ToggleButton tbButton in ecuSystemToggleButtonDict.Values)
            {
                string ecuSystemGroup = (tbButton.Tag).ToString();
                uint EcuGroupID = 0;
                uint.TryParse(ecuSystemGroup, out EcuGroupID);
                if (!SystemAndEcuIdListDict.ContainsKey(EcuGroupID))
                {
                    tbButton.Visibility = ViewStates.Gone;
                }
                else
                {
                    if (buttonInOrderList != null)
                    {
                        OrderToggleButton firstToggleButton = buttonInOrderList[0];
                        if (!IsFirstInitToggleButtonChecked)
                        {
                            IsFirstInitToggleButtonChecked = true;
                            firstToggleButton.Checked = true;
                        }
                    }

                }

            }

        }


        public EcuInfoFragment() : base()
        {

        }


        /// <summary>
        /// Returns 0 when the tag does not parse as a uint.
        /// </summary>
        private uint ConvertToggleButtonTagToEcuSystemGroupID(string toggleButtonViewTag)
        {
            uint ecuSystemGroupID = 0;
            uint.TryParse(toggleButtonViewTag, out ecuSystemGroupID);
            return ecuSystemGroupID;
        }

        /// <summary>
        /// Casts the parsed id to EcuSystemGroup without checking that it is a defined member; an
        /// unparsable tag gives 0 cast to the enum.
        /// </summary>
        private EcuSystemGroup ConvertToggleButtonTagToEcuSystemGroup(string toggleButtonViewTag)
        {
            uint ecuSystemGroupID = ConvertToggleButtonTagToEcuSystemGroupID(toggleButtonViewTag);
            EcuSystemGroup ecuSystemGroup = default(EcuSystemGroup);
            try
            {
                ecuSystemGroup = (EcuSystemGroup)ecuSystemGroupID;

            }
            catch (Exception)
            {
                ecuSystemGroup = default(EcuSystemGroup);
            }
            return ecuSystemGroup;
        }

        /// <summary>
        /// Number of currently selected groups.
        /// </summary>
        int CurrentEnabledSystemCount
        {
            get { return currentUsedEcuSystemAndCommunicationTypeDict.Count; }
        }
        /// <summary>
        /// Stays true until the first checked change has been handled, and only that change is
        /// forwarded to OnClick.
        /// </summary>
        bool IsFirstTimeInitUI = true;
        /// <summary>
        /// Swaps the background image on every checked change, whether it comes from a user click
        /// or from code in OnClick and InitEcuSystemToggleButtonsDynamic. Image errors are written
        /// to the console and do not stop the rest of the handler.
        /// </summary>
        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            try
            {
                uint ecuSystemGroup;
                uint.TryParse(buttonView.Tag.ToString(), out ecuSystemGroup);
                Drawable drawable = null;
                if (CheckEcuGroupHasBtnDrawableRes(ecuSystemGroup))
                {
                    if (isChecked)
                    {
                        drawable = GroupBtnPressedImageDict[ecuSystemGroup];
                    }
                    else
                    {
                        drawable = GroupBtnUnpressedImageDict[ecuSystemGroup];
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
                System.Console.WriteLine(ex.StackTrace);
            }

            // Only the first checked change, the programmatic check of the first button, is
            // forwarded to OnClick. Later user clicks reach OnClick through the click listener.
            // Once the flag is cleared, the Checked changes that OnClick makes itself are not
            // forwarded, so they do not re-enter it.
            if (!IsFirstTimeInitUI)
            {
                return;
            }
            OnClick(buttonView);
            IsFirstTimeInitUI = false;
        }

        /// <summary>
        /// Counts the selected groups per type, with Triggered_Every_Time as CANCount and
        /// Triggered_At_Power_up as KLineCount, and updates CurrentUsedCommunicationType as a side
        /// effect. For example, one group of each type gives CANCount 1 and KLineCount 1, the type
        /// Triggered_Every_Time, and the result true. With no Every_Time group and two or more
        /// At_Power_up groups, the type is left unchanged.
        /// </summary>
        bool IsCANSystemHasKLine
        {
            get
            {
                int CANCount = currentUsedEcuSystemAndCommunicationTypeDict.Values.Where(x =>
                {
                    return x == EcuCommunicationType.Triggered_Every_Time;
                }).Count();
                int KLineCount = currentUsedEcuSystemAndCommunicationTypeDict.Values.Where(x =>
                {
                    return x == EcuCommunicationType.Triggered_At_Power_up;
                }).Count();

                if (CANCount > 0)
                {
                    CurrentUsedCommunicationType = EcuCommunicationType.Triggered_Every_Time;
                }
                else if (CANCount == 0 && KLineCount == 1)
                {
                    CurrentUsedCommunicationType = EcuCommunicationType.Triggered_At_Power_up;
                }
                else if (CANCount == 0 && KLineCount == 0)
                {
                    CurrentUsedCommunicationType = EcuCommunicationType.Unknown;
                }

                // The result is true whenever at least one selected group is
                // Triggered_At_Power_up, and it is also cached in isCANSystemHasKLine.
                if (KLineCount <= 0)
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

        bool isCANSystemHasKLine = false;

        /// <summary>
        /// Decides whether checking a group must first clear every other selection. A
        /// Triggered_Every_Time group can always be added. Any other type forces a reset only if a
        /// Triggered_At_Power_up group is already selected, so at most one Triggered_At_Power_up
        /// group is ever selected.
        /// </summary>
        bool IsNeedToChangeEcuCommunicationType(EcuCommunicationType choiceSystemCommunicationType)
        {

            bool needToChange = false;
            // With nothing selected, the shared selection state is reset first, so the check below
            // starts from empty.
            if (CurrentEnabledSystemCount <= 0)
            {
                CurrentUsedCommunicationType = EcuCommunicationType.Unknown;
                currentUsedEcuSystemAndCommunicationTypeDict.Clear();
                isCANSystemHasKLine = false;
            }

            if (choiceSystemCommunicationType == EcuCommunicationType.Triggered_Every_Time)
            {
                needToChange = false;
            }
            else
            {
                needToChange = IsCANSystemHasKLine ? true : false;
            }

            return needToChange;
        }
        /// <summary>
        /// Converts dp to pixels, and adding 0.5 before the int cast rounds to the nearest pixel:
        /// 45 dp at density 1.5 gives 67.5 + 0.5 = 68.
        /// </summary>
        int ConvertToDPSize(float dps)
        {
            float scale = mContext.Resources.DisplayMetrics.Density;

            return (int)((dps * scale) + 0.5f);
        }

        /// <summary>
        /// Selected groups and their communication types: the selection that OnClick edits and that
        /// IsCANSystemHasKLine and CurrentEnabledSystemCount read.
        /// </summary>
        Dictionary<uint, EcuCommunicationType> currentUsedEcuSystemAndCommunicationTypeDict = new Dictionary<uint, EcuCommunicationType>();
        /// <summary>
        /// Buttons that passed filtering, sorted by DisplayOrder. When this is empty, no group can
        /// be shown, which Refresh and InitModel both check.
        /// </summary>
        List<OrderToggleButton> buttonInOrderList = new List<OrderToggleButton>();

        /// <summary>
        /// Runs after the button has toggled, so Checked already holds the new state. It updates
        /// the selection and then rebuilds the list from the selected ECU ids.
        /// </summary>
        public void OnClick(View v)
        {
            ToggleButton tbuttonView = (ToggleButton)v;
            bool ischecked = tbuttonView.Checked;
            if (tbuttonView == null)
            {
                return;
            }

            List<uint> choiceEcuIdList = null;
            uint ecuSystemGroup;
            uint.TryParse(tbuttonView.Tag.ToString(), out ecuSystemGroup);

            // These lookups throw KeyNotFoundException for a group without ECUs; the buttons of
            // such groups are hidden when the row is built.
            EcuCommunicationType choiceSystemCommunicationType = SystemAndCommunicationTypeDict[ecuSystemGroup];
            choiceEcuIdList = SystemAndEcuIdListDict[ecuSystemGroup];

            if (ischecked)
            {

                // The chosen group joins the current selection, and its ECU ids are appended after
                // those already selected.
                if (!IsNeedToChangeEcuCommunicationType(choiceSystemCommunicationType))
                {
                    //can directly checked
                    if (!currentUsedEcuSystemAndCommunicationTypeDict.ContainsKey(ecuSystemGroup))
                    {
                        currentUsedEcuSystemAndCommunicationTypeDict.Add(ecuSystemGroup, choiceSystemCommunicationType);
                    }
                    else
                    {
                        currentUsedEcuSystemAndCommunicationTypeDict[ecuSystemGroup] = choiceSystemCommunicationType;
                    }

                    currentChoiceEcuIdList.AddRange(choiceEcuIdList);
                }
                else
                {
                    // Exclusive selection unchecks every visible button, which only swaps their
                    // images through OnCheckedChanged. It then re-checks the chosen button,
                    // rebuilds the selection from that group alone, and tells the user with a
                    // toast.
                    foreach (ToggleButton toggleButton in ecuSystemToggleButtonDict.Values)
                    {
                        if (toggleButton.Visibility != ViewStates.Gone)
                        {
                            toggleButton.Checked = false;
                        }
                    }
                    ecuSystemToggleButtonDict[ecuSystemGroup].Checked = true;
                    currentUsedEcuSystemAndCommunicationTypeDict.Clear();
                    currentChoiceEcuIdList.Clear();
                    if (!currentUsedEcuSystemAndCommunicationTypeDict.ContainsKey(ecuSystemGroup))
                    {
                        currentUsedEcuSystemAndCommunicationTypeDict.Add(ecuSystemGroup, choiceSystemCommunicationType);
                    }
                    else
                    {
                        currentUsedEcuSystemAndCommunicationTypeDict[ecuSystemGroup] = choiceSystemCommunicationType;
                    }
                    currentChoiceEcuIdList.AddRange(choiceEcuIdList);
                    Toast.MakeText(mContext, Resources.GetString(Resource.String.K_Line_Needed_To_Cancel_All), ToastLength.Short).Show();
                }

            }
            else
            {
                // The last selected group cannot be unchecked: the button is set back to checked
                // and the list stays as it is.
                if (currentUsedEcuSystemAndCommunicationTypeDict.Count == 1 && currentUsedEcuSystemAndCommunicationTypeDict.ContainsKey(ecuSystemGroup))
                {
                    tbuttonView.Checked = true;
                    return;
                }

                if (currentUsedEcuSystemAndCommunicationTypeDict.ContainsKey(ecuSystemGroup))
                {
                    currentUsedEcuSystemAndCommunicationTypeDict.Remove(ecuSystemGroup);
                }

                // Except removes this group's ECU ids and, being a set operation, also collapses
                // any duplicate ids left in the list.
                this.currentChoiceEcuIdList = this.currentChoiceEcuIdList.Except(choiceEcuIdList).ToList();
                if (currentUsedEcuSystemAndCommunicationTypeDict.Count <= 0)
                {
                    CurrentUsedCommunicationType = EcuCommunicationType.Unknown;
                }
            }

            var items = StateMachine.DataModel.EcuInfoDict.Values;
            List<EcuInfoData> filterEcuInfoList = new List<EcuInfoData>();

            if (currentChoiceEcuIdList != null && currentChoiceEcuIdList.Count > 0)
            {
                // The first selected ECU id becomes the model's current ECU; with nothing
                // selected, EcuID keeps its previous value.
                StateMachine.DataModel.EcuID = currentChoiceEcuIdList[0];
            }
            // Rows are grouped by ECU in selection order and sorted by DisplayOrder within each
            // ECU. For example, the selection [3, 7] lists every row of ECU 3 by DisplayOrder,
            // then every row of ECU 7.
            foreach (uint choiceEcuId in currentChoiceEcuIdList)
            {

                var filterEcuInfos = items.Where(x => x.EcuID == choiceEcuId);
                if (filterEcuInfos.Count() > 0)
                {
                    filterEcuInfos = filterEcuInfos.OrderBy(x => x.DisplayOrder);
                }
                filterEcuInfoList.AddRange(filterEcuInfos);
            }

            Refresh(filterEcuInfoList);

        }



        /// <summary>
        /// create ecu page handle it ...
        /// </summary>

        public void InitModel()
        {
            // Prepares data before the view exists: it marks the page, reloads ECU info rows for
            // DataModel.EcuIdList, and may replace the group definitions. mData is filled only
            // when buttons already exist; on the first OnCreate the button list is still empty, so
            // the list starts empty and is filled later through OnClick and Refresh.
            StateMachine.UIModel.CurrentPage = Page.CreateEcu;
            EcuInfoDataDic.Clear();
            mData.Clear();

            Dictionary<uint, EcuInfoData> dicWithoutExclusive = StateMachine.DataModel.EcuInfoIcmDBHelper.AllEcuInfosByEcuIds(StateMachine.DataModel.EcuIdList);

            foreach (uint exclusiveCmdId in exclusiveCmdIdList)
            {
                if (dicWithoutExclusive.ContainsKey(exclusiveCmdId))
                {
                    dicWithoutExclusive.Remove(exclusiveCmdId);
                }
            }

            if (buttonInOrderList.Count > 0)
            {
                mData = dicWithoutExclusive.Values.ToList();
            }

            // Replaced here, before OnCreateView, because InitEcuSystemToggleButtonsDynamic builds
            // its buttons from this dictionary.
            if (StateMachine.DataModel.EcuGroupsDefineDict != null
              && StateMachine.DataModel.EcuGroupsDefineDict.Count > 0)
            {
                EcuGroupDefinesDict = StateMachine.DataModel.EcuGroupsDefineDict;
            }
        }

        /// <summary>
        /// !@for ui update refresh
        /// </summary>
        public void Refresh(List<EcuInfoData> datas)
        {
            // With no group button, the empty list is shown whatever datas holds; before
            // OnCreateView the adapter is null and the call does nothing.
            if (buttonInOrderList == null || buttonInOrderList.Count == 0)
            {
                datas = emptyEcuInfoDataList;
            }
            if (mAdapter != null)
            {
                mAdapter.Refresh(datas);
            }

        }

        public override void OnHiddenChanged(bool hidden)
        {
            base.OnHiddenChanged(hidden);
        }
        #region Lifecycle Override

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Log.Debug("flow-EcuInfoFragment:", "OnCreate");
            base.OnCreate(savedInstanceState);
            // mContext is used later by ConvertToDPSize, the buttons and the adapter, so it must
            // be set before OnCreateView.
            mContext = MainActivity.Instance;
            Instance = this;
            this.InitModel(); ////  init here due to hide/show fragment
        }

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater,
          Android.Views.ViewGroup container,
          Android.OS.Bundle savedInstanceState)
        {
            // Use this to return your custom view for this Fragment
            var view = inflater.Inflate(Resource.Layout.ecu_main, container, false);
            mRecyclerView = view.FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.view6);
            // Use This Setting To Improve Performance If You Know That Changes
            // In Content Do Not Change The Layout Size Of The RecyclerView
            mRecyclerView.HasFixedSize = true;
            // Plug The Layout Manager Into The RecyclerView
            mLayoutManager = new LinearLayoutManager(mContext, Android.Support.V7.Widget.LinearLayoutManager.Vertical, false);
            mRecyclerView.SetLayoutManager(mLayoutManager);
            // Create An Adapter For The RecyclerView, And Pass It The Data To Display
            mAdapter = new EcuInfoAdapter(mData, mContext);
            mRecyclerView.SetAdapter(mAdapter);
            // Buttons are created after the adapter is attached, because checking the first button
            // triggers OnClick, whose Refresh call needs mAdapter.
            InitEcuSystemToggleButtonsDynamic(view);
            return view;
        }


        #endregion
    }
}
