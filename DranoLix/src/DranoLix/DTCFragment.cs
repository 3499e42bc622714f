/*
 * Shows diagnostic trouble codes for one ECU system group at a time. On view creation it builds a
 * radio button for each defined group, using images when both drawables load and text otherwise.
 * It keeps only groups that have a detected ECU (and, when a function-support map exists, that
 * support DTC), sorts them by display order and checks the first. Checking a group picks that
 * group's first ECU that has DTC commands and writes it into the shared StateMachine.DataModel. It
 * then shows only the DTC-type buttons that have commands, and each of those writes its command id
 * back into the same model. DTC rows arrive through Value or Refresh, which refill the list the
 * adapter shares; OnCreate must run before OnCreateView because it sets the activity, context and
 * group definitions that the view building reads.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using Icm.AndroidOS.UI.Fragments;

using tw.icm.com.AndroidOS.UI;

using tw.com.icm.android.ui.adapter;
using tw.com.icm.android.ui.custom;


using CaldaRel;
using CaldaRel.Data;

using DranoLix.SRC;

using System.Linq;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using CommonLib.CaldaRel.Data;

namespace DranoLix
{
    /// <summary>
    /// Registers itself as the listener for both radio groups, and OnCheckedChanged tells the two
    /// apart by the string stored in each group's Tag.
    /// </summary>
    public class DTCFragment : BaseFragment, RadioGroup.IOnCheckedChangeListener
    {
        /// <summary>
        /// Created in InitView, so it stays null until OnCreateView runs, and UpdateReadinessStatus
        /// ignores calls made before then.
        /// </summary>
        private ReadinessUISwitcher readinessUISwitcher;

        private ListView listView;
        private DTCAdapter adapter;
        /// <summary>
        /// This single list instance is handed to DTCAdapter, so every update mutates it in place
        /// instead of assigning a new list; replacing it would detach the adapter from later data.
        /// </summary>
        private IList<DtcData> mList = new List<DtcData>();
        private MainActivity mActivity;
        private Context mContext;

        private View view;

		public delegate void UIUpdateHandler();
		public UIUpdateHandler UpdateTimerValue;

		private AutoFitButton btnClearDTC;

        /// <summary>
        /// Filled in OnCreate from the application context and used by GetDtcImage to resolve
        /// drawable names in this package.
        /// </summary>
        private string packageName = "";

        /// <summary>
        /// The two tag values are assigned to the radio groups before their listeners are
        /// registered, which is what OnCheckedChanged compares against.
        /// </summary>
        private const string EcuSystemRadioGroupTagName = "EcuSystem";
        private const string DtcTypeRadioGroupTagName = "DtcType";

        private RadioButton rbEngine;
        private RadioButton rbIsg;
        private RadioButton rbObd2;
        private RadioButton rbAbs;
        private RadioButton rbBms;
        private RadioButton rbMcu;
        private RadioButton rbIcm;
        private RadioButton rbEps;
        private RadioButton rbEv;

        private RadioGroup rgEcuSystem;
        private LinearLayout llBtnContainer;

        private Dictionary<uint, string> EcuGroupDefine = new Dictionary<uint, string>()
        {
            {2u, "Engine"},
            {4u, "ISG"},
            {9u, "OBD2"},
            {10u, "ABS"},
            {20u, "BMS"},
            {30u, "MCU"},
            {60u, "ICM"},
            {11u, "EPS"},
            {3u, "EV"}
        };

        /// <summary>
        /// Definitions keyed by group id, where each key matches its entry's GroupId. OnCreate
        /// replaces the whole dictionary with DataModel.EcuGroupsDefineDict when that one is
        /// non-null and non-empty.
        /// </summary>
        private Dictionary<uint, EcuGroupDefineData> EcuGroupDefinesDict = new Dictionary<uint, EcuGroupDefineData>()
        {
            {2u, 
             new EcuGroupDefineData(){GroupId = 2u, 
                                      GroupName = "Engine", 
                                      ExternalPressedBtnImagePathStr = "", 
                                      ExternalUnpressedBtnImagePathStr = ""}},
            {4u, 
             new EcuGroupDefineData(){GroupId = 4u, 
                                      GroupName = "ISG", 
                                      ExternalPressedBtnImagePathStr = "", 
                                      ExternalUnpressedBtnImagePathStr = ""}},
            {9u, 
             new EcuGroupDefineData(){GroupId = 9u, 
                                      GroupName = "OBD2", 
                                      ExternalPressedBtnImagePathStr = "", 
                                      ExternalUnpressedBtnImagePathStr = ""}},
            {10u, 
             new EcuGroupDefineData(){GroupId = 10u, 
                                      GroupName = "ABS", 
                                      ExternalPressedBtnImagePathStr = "", 
                                      ExternalUnpressedBtnImagePathStr = ""}},
            {20u, 
             new EcuGroupDefineData(){GroupId = 20u, 
                                      GroupName = "BMS", 
                                      ExternalPressedBtnImagePathStr = "", 
                                      ExternalUnpressedBtnImagePathStr = ""}},
            {30u, 
             new EcuGroupDefineData(){GroupId = 30u, 
                                      GroupName = "MCU", 
                                      ExternalPressedBtnImagePathStr = "", 
                                      ExternalUnpressedBtnImagePathStr = ""}},
            {60u, 
             new EcuGroupDefineData(){GroupId = 60u, 
                                      GroupName = "ICM", 
                                      ExternalPressedBtnImagePathStr = "", 
                                      ExternalUnpressedBtnImagePathStr = ""}},
            {11u, 
             new EcuGroupDefineData(){GroupId = 11u, 
                                      GroupName = "EPS", 
                                      ExternalPressedBtnImagePathStr = "", 
                                      ExternalUnpressedBtnImagePathStr = ""}},
            {3u, 
             new EcuGroupDefineData(){GroupId = 3u, 
                                      GroupName = "EV", 
                                      ExternalPressedBtnImagePathStr = "", 
                                      ExternalUnpressedBtnImagePathStr = ""}}
        };

        private RadioButton rbCurrentDtc;
        private RadioButton rbPendingDtc;
        private RadioButton rbHistoryDtc;

        private RadioGroup rgDtcType;

        /// <summary>
        /// Set to true near the end of OnCreateView and never cleared in this class.
        /// </summary>
        private bool isInited = false;
        public bool IsInited
        {
            get { return isInited;}
        }

        /// <summary>
        /// 使用者所選取的EcuSystemRadioButton字典。(EcuSystemGroup,對應的RadioButtonView)
        /// </summary>
        private Dictionary<uint, RadioButton> ecuSystemRadioButtonDict = new Dictionary<uint, RadioButton>();
        /// <summary>
        /// 存在的系統清單(系統ID,(系統ID,ECUID清單)，{句號分隔，左邊為系統ID，右邊為ECU清單}，上層為系統，下層為系統所屬ECU ID清單)
        /// </summary>
        private Dictionary<uint, List<uint>> SystemAndEcuIdListDict = new Dictionary<uint, List<uint>>();
        /// <summary>
        /// 存在的功能系統清單(系統ID,ECU通訊模式)
        /// </summary>
        private Dictionary<uint, EcuCommunicationType> SystemAndCommunicationTypeDict = new Dictionary<uint, EcuCommunicationType>();

        /// <summary>
        /// 上一次選中的System RadioButton
        /// </summary>
        private List<uint> currentChoiceEcuIdList = new List<uint>();

        /// <summary>
        /// 判斷第一次系統註冊建立的RadioButton是否已選擇
        /// </summary>
        private bool IsFirstInitRadioButtonChecked = false;

        /// <summary>
        /// Written as a side effect by the IsCANSystemHasKLine getter and by
        /// IsNeedToChangeEcuCommunicationType.
        /// </summary>
        private EcuCommunicationType CurrentUsedCommunicationType = EcuCommunicationType.NotSupported;

        /// <summary>
        /// Filled by AddEcuGroupBtnResource. A group counts as image-backed only when it has a
        /// non-null entry here and in GroupBtnUnpressedImageDict.
        /// </summary>
        private Dictionary<uint, Drawable> GroupBtnPressedImageDict = new Dictionary<uint, Drawable>();

        private Dictionary<uint, Drawable> GroupBtnUnpressedImageDict = new Dictionary<uint, Drawable>();

        /// <summary>
        /// 目前顯示的系統按鈕
        /// </summary>
        private List<OrderRadioButton> buttonInOrderList = new List<OrderRadioButton>();

        /// <summary>
        /// 功能系統及其傳輸模式
        /// </summary>
        private Dictionary<EcuSystemGroup, EcuCommunicationType> currentUsedEcuSystemAndCommunicationTypeDict = new Dictionary<EcuSystemGroup, EcuCommunicationType>();

        /// <summary>
        /// Backing value that the IsCANSystemHasKLine getter recomputes on every read.
        /// </summary>
        private bool isCANSystemHasKLine = false;
        /// <summary>
        /// 前一次點按的系統按鈕Id
        /// </summary>
        private int prevBtnCheckedId = -1;

        /// <summary>
        /// Each of the three lists is rebuilt by ChangeDtcTypeUI for the selected ECU and stays
        /// null until a group is first chosen; DtcTypeOnCheckedChanged reads element 0 of the list
        /// for the checked type.
        /// </summary>
        private List<DtcCmdInfo> currentDtcCmdList;
        private List<DtcCmdInfo> pendingDtcCmdList;
        private List<DtcCmdInfo> historyDtcCmdList;

        /// <summary>
        /// Must run before OnCreateView, because that method and the button building read
        /// mActivity, mContext, packageName and EcuGroupDefinesDict.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The cast throws InvalidCastException if the host activity is not a MainActivity.
            this.mActivity = (MainActivity)this.Activity;
            this.mContext = this.Activity;
            this.packageName = mActivity.ApplicationContext.PackageName;

            // The list starts with the placeholder entry unless a read has already filled it, so
            // the adapter has a row before any data arrives.
            if (mList.Count == 0)
            {
                mList.Add(DataModel.NoDtcData);
            }

            // An empty or missing model dictionary keeps the nine built-in definitions; otherwise
            // the model's definitions are used as they are, with no merging.
            if (StateMachine.DataModel.EcuGroupsDefineDict != null && StateMachine.DataModel.EcuGroupsDefineDict.Count > 0)
            {
                EcuGroupDefinesDict = StateMachine.DataModel.EcuGroupsDefineDict;
            }
        }

        /// <summary>
        /// The getter returns the live list that the adapter also holds, not a copy.
        /// </summary>
        public IList<DtcData> Value
        {
            get
            {
                return mList;
            }
            set
            {
                // The list is filled in place rather than replaced, because the adapter keeps a
                // reference to this same list. The refill and notify call are posted to the UI
                // thread because this setter may be called from another thread.
                List<DtcData> newData = new List<DtcData>(value);
                Action refill = () =>
                {
                    mList.Clear();
                    foreach (DtcData data in newData)
                    {
                        mList.Add(data);
                    }
                };

                // Before OnCreate there is no activity and no adapter, so the refill runs
                // synchronously on the calling thread and there is nothing to notify.
                if (mActivity == null)
                {
                    refill();
                }
                else
                {
                    mActivity.RunOnUiThread(new Action(() =>
                    {
                        refill();
                        if (adapter != null)
                        {
                            adapter.NotifyDataSetChanged();
                        }
                    }
                    ));
                }
            }
        }

        /// <summary>
        /// The order matters: InitView creates listView and btnClearDTC, which SetComponentListener
        /// and the adapter binding need. ChangeUIWhenNoEcuGroup goes last because it inspects
        /// buttonInOrderList, which InitView fills.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.InitView(inflater, container);

            this.SetComponentListener();

            // The adapter receives mList itself, which is why Value refills that list instead of
            // replacing it.
            adapter = new DTCAdapter(mContext, mList);
            listView.Adapter = adapter;

            adapter.NotifyDataSetChanged();

            this.isInited = true;

            this.ChangeUIWhenNoEcuGroup();

            return view;
        }

        /// <summary>
        /// Inflates with attachToRoot false because the fragment returns the view from OnCreateView
        /// for the framework to attach.
        /// </summary>
        private void InitView(LayoutInflater inflater, ViewGroup container)
        {
            view = inflater.Inflate(Resource.Layout.fragment_dtc_page, container, false);
            this.readinessUISwitcher = new ReadinessUISwitcher(mActivity, view);

            listView = (ListView)view.FindViewById(Resource.Id.lst_dtc);
            listView.ItemClick += ListView_ItemClick;

            //clear dtc button================================================
            this.btnClearDTC = (AutoFitButton)view.FindViewById(Resource.Id.btn_clear_dtc);


            // The DTC type buttons must exist before the system buttons are built. Checking the
            // first system button inside InitEcuSystemRadioButtonsDynamic fires the selection path
            // into ChangeDtcTypeUI, which returns early if any type button is still null.
            this.InitDtcTypeRadioButtons(view);

            //Dynamic
            this.InitEcuSystemRadioButtonsDynamic(view);
        }

        protected void ShowWebsite(string url)
        {
            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
            {
                url = "http://" + url;
            }

            Intent browserIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            StartActivity(browserIntent);
        }

        private void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
        }

        /// <summary>
        /// Only the clear button gets a click handler here; the two radio groups register their
        /// listeners during InitView.
        /// </summary>
        private void SetComponentListener()
        {
            if (this.btnClearDTC != null)
            { this.btnClearDTC.Click += BtnClearDTC_Click; }
        }

        /// <summary>
        /// Disables the button, resets the list to the single NoDtcData row and asks the state
        /// machine to start clearing current DTCs. It then pauses the UI thread for 50 ms before
        /// notifying the adapter.
        /// </summary>
        private void BtnClearDTC_Click(object sender, EventArgs e)
        {
            this.btnClearDTC.Enabled = false;

            mList.Clear();
            mList.Add(DataModel.NoDtcData);

            StateMachine.Instance.SendMessage(StateMachineStatus.DiagnosisClearCurrentDTCStart);

            System.Threading.Thread.Sleep(50);
            adapter.NotifyDataSetChanged();

            // The two-second wait runs on a thread-pool task so the UI thread is not held.
            // Re-enabling is posted back with RunOnUiThread because views may only be changed on
            // the UI thread.
            Task.Factory.StartNew(
                () =>
                {
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(2));

                    mActivity.RunOnUiThread(new Action(
                        () => { this.btnClearDTC.Enabled = true; }
                    ));
                }
            );
        }

        /// <summary>
        /// Returns null for a null or empty name. GetIdentifier yields 0 for an unknown name, and
        /// the resulting lookup exception is caught, so any name that cannot be resolved also gives
        /// null.
        /// </summary>
        private Drawable GetDtcImage(string str)
        {
            if (str == null || str.Equals(""))
            {
                return null;
            }

            int id = Resources.GetIdentifier(str, "drawable", packageName);
            try
            {
                return Resources.GetDrawable(id);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Calls made before OnCreateView has created the switcher are dropped silently.
        /// </summary>
        public void UpdateReadinessStatus(int readinessId, float value)
        {
            if (this.readinessUISwitcher == null)
            {
                return;
            }

            this.readinessUISwitcher.SetImage(readinessId, value);
        }

        /// <summary>
        /// 目前存在的系統代號
        /// </summary>
        private List<uint> ExistSystemGroupIdList
        {
            get
            {
                // Builds a new list from the keys on each read, so callers get a snapshot rather
                // than a live view.
                return SystemAndEcuIdListDict.Keys.ToList();
            }
        }

        /// <summary>
        /// A group whose images fail to load, for any exception, gets no entries in the image
        /// dictionaries, and its button later falls back to text.
        /// </summary>
        private void CreateEcuGroupBtnResources()
        {
            foreach (uint groupId in EcuGroupDefinesDict.Keys)
            {
                try
                {
                    AddEcuGroupBtnResource(groupId);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Loads one group's pressed and unpressed images and stores them under the group id. Ids
        /// missing from EcuGroupDefinesDict and null internal paths throw here;
        /// CreateEcuGroupBtnResources catches those exceptions.
        /// </summary>
        private void AddEcuGroupBtnResource(uint ecuGroupId)
        {
            EcuGroupDefineData defineData = EcuGroupDefinesDict[ecuGroupId];

            string internalPressedPathStr = defineData.InternalPressedBtnImagePathStr;
            string internalUnpressedPathStr = defineData.InternalUnpressedBtnImagePathStr;

            Drawable pressedImageDrawable = null;
            Drawable unpressedImageDrawable = null;

            // Both internal names are needed to use packaged drawables; if either one is missing,
            // both images come from external files instead.
            if (!internalPressedPathStr.Equals("") && !internalUnpressedPathStr.Equals(""))
            {
                string btnName = defineData.GroupName;

                var internalPressedName = internalPressedPathStr;
                var internalUnpressedName = internalUnpressedPathStr;

                var internalPressedBtnId = Resources.GetIdentifier(internalPressedName, "drawable", Application.Context.PackageName);
                var internalUnpressedBtnId = Resources.GetIdentifier(internalUnpressedName, "drawable", Application.Context.PackageName);

                pressedImageDrawable = Resources.GetDrawable(internalPressedBtnId);
                unpressedImageDrawable = Resources.GetDrawable(internalUnpressedBtnId);
            }
            else
            {
                // The stored relative path is appended to the SD card root with no separator
                // added, so it must begin with one.
                string sdCardRoot = string.Format("{0}", DataModel.SDCard.AbsolutePath);

                string externalPressedPathStr = sdCardRoot;
                externalPressedPathStr += defineData.ExternalPressedBtnImagePathStr;

                string externalUnpressedPathStr = sdCardRoot;
                externalUnpressedPathStr += defineData.ExternalUnpressedBtnImagePathStr;

                var btnOptions = new BitmapFactory.Options();
                // Decodes into ARGB_8888, which keeps full alpha for the button artwork.
                btnOptions.InPreferredConfig = Bitmap.Config.Argb8888;

                Bitmap pressedBitmap = BitmapFactory.DecodeFile(externalPressedPathStr, btnOptions);
                Bitmap unpressedBitmap = BitmapFactory.DecodeFile(externalUnpressedPathStr, btnOptions);

                // DecodeFile returns null for a missing or unreadable file. Both images are
                // required, so a single failure throws and the group gets no image entries.
                if (pressedBitmap == null || unpressedBitmap == null)
                {
                    throw new Exception("Ecu System Group Image Bitmap is null.");
                }

                pressedImageDrawable = new BitmapDrawable(pressedBitmap);
                unpressedImageDrawable = new BitmapDrawable(unpressedBitmap);
            }

            if (pressedImageDrawable != null &&
                unpressedImageDrawable != null)
            {
                // Add-or-replace, so loading the same group again overwrites the earlier drawables
                // instead of throwing on a duplicate key.
                if (!GroupBtnPressedImageDict.ContainsKey(ecuGroupId))
                {
                    GroupBtnPressedImageDict.Add(ecuGroupId, pressedImageDrawable);
                }
                else
                {
                    GroupBtnPressedImageDict[ecuGroupId] = pressedImageDrawable;
                }

                if (!GroupBtnUnpressedImageDict.ContainsKey(ecuGroupId))
                {
                    GroupBtnUnpressedImageDict.Add(ecuGroupId, unpressedImageDrawable);
                }
                else
                {
                    GroupBtnUnpressedImageDict[ecuGroupId] = unpressedImageDrawable;
                }
            }
        }

        /// <summary>
        /// Returns true only when both dictionaries hold a non-null drawable for the id. An empty
        /// dictionary or a missing key gives false, which is what makes a button use text instead
        /// of images.
        /// </summary>
        private bool CheckEcuGroupHasBtnDrawableRes(uint ecuGroupId)
        {
            bool image_exist = false;

            if (GroupBtnUnpressedImageDict.Count <= 0 ||
                GroupBtnPressedImageDict.Count <= 0)
            {
                return false;
            }

            if (!GroupBtnUnpressedImageDict.ContainsKey(ecuGroupId) ||
                !GroupBtnPressedImageDict.ContainsKey(ecuGroupId))
            {
                return false;
            }

            Drawable checkPressedImgDrawable = GroupBtnPressedImageDict[ecuGroupId];
            Drawable checkUnpressedImgDrawable = GroupBtnUnpressedImageDict[ecuGroupId];

            if (checkPressedImgDrawable != null &&
                checkUnpressedImgDrawable != null)
            {
                image_exist = true;
            }

            return image_exist;
        }

        /// <summary>
        /// 初始化DTC類型選擇的RadioButton
        /// </summary>
        /// <param name="inflaterView"></param>
        private void InitDtcTypeRadioButtons(View inflaterView)
        {
            // The layout must contain rgDtcType, because its Tag is set without a null check. The
            // three type buttons are checked for null individually, and ChangeDtcTypeUI does
            // nothing if any of them is missing.
            this.rbCurrentDtc = inflaterView.FindViewById<RadioButton>(Resource.Id.rbCurrentDtc);
            this.rbPendingDtc = inflaterView.FindViewById<RadioButton>(Resource.Id.rbPendingDtc);
            this.rbHistoryDtc = inflaterView.FindViewById<RadioButton>(Resource.Id.rbHistoryDtc);

            if (this.rbCurrentDtc != null)
            { this.rbCurrentDtc.Text = Resources.GetString(Resource.String.rbCurrentDtc); }

            if (this.rbPendingDtc != null)
            { this.rbPendingDtc.Text = Resources.GetString(Resource.String.rbPendingDtc); }

            if (this.rbHistoryDtc != null)
            { this.rbHistoryDtc.Text = Resources.GetString(Resource.String.rbHistoryDtc); }

            this.rgDtcType = inflaterView.FindViewById<RadioGroup>(Resource.Id.rgDtcType);
            this.rgDtcType.Tag = DtcTypeRadioGroupTagName;
            this.rgDtcType.SetOnCheckedChangeListener(this);
        }

        /// <summary>
        /// 初始化並動態設置系統按鈕
        /// </summary>
        /// <param name="view"></param>
        private void InitEcuSystemRadioButtonsDynamic(View view)
        {
            // The tag is set before the listener is registered so that the first check-change
            // event can already be dispatched by tag.
            this.rgEcuSystem = view.FindViewById<RadioGroup>(Resource.Id.rgEcuSystem);
            this.rgEcuSystem.Tag = EcuSystemRadioGroupTagName;
            this.rgEcuSystem.SetOnCheckedChangeListener(this);

            this.llBtnContainer = view.FindViewById<LinearLayout>(Resource.Id.llBtnContainer);

            // The size is converted to pixels by ConvertToDPSize. At density 2.0, 52 becomes (52 ×
            // 2) + 0.5 = 104.5, truncated to 104 px, and 44 becomes 88 px.
            var btnWidth = ConvertToDPSize(52);

            var btnHeight = ConvertToDPSize(44);

            //間距
            int margin_size_value = 0;

            // Image buttons get a fixed size, while text buttons take the full width of the group
            // with content height.
            var btnHasImageLayoutParams = new Android.App.ActionBar.LayoutParams(btnWidth, btnHeight);
            var btnHasTextLayoutParams = new Android.App.ActionBar.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            if (this.rgEcuSystem != null)
            {
                // Images are loaded before the buttons are built, so the check below can choose
                // between an image button and a text button.
                this.CreateEcuGroupBtnResources();

                btnHasImageLayoutParams.LeftMargin = margin_size_value;

                foreach (var ecuGroup in this.EcuGroupDefinesDict.Keys)
                {
                    OrderRadioButton btn = new OrderRadioButton(mContext);
                    EcuGroupDefineData groupData = this.EcuGroupDefinesDict[ecuGroup];

                    Drawable pressedDrawable = null;
                    Drawable unpressedDrawable = null;

                    string btnName = groupData.GroupName;

                    // The tag holds the group id as a decimal string. Every later lookup parses it
                    // back with uint.TryParse, so this tag is the only link between a button and
                    // its group.
                    btn.Tag = ecuGroup.ToString();
                    btn.TransitionName = "btn" + btnName;

                    if (GroupBtnPressedImageDict.ContainsKey(ecuGroup))
                    {
                        pressedDrawable = GroupBtnPressedImageDict[ecuGroup];
                    }

                    if (GroupBtnUnpressedImageDict.ContainsKey(ecuGroup))
                    {
                        unpressedDrawable = GroupBtnUnpressedImageDict[ecuGroup];
                    }

                    // Text fallback. The color list maps both the disabled state (negated
                    // StateEnabled) and the enabled state to white, so the radio mark stays white
                    // either way.
                    if (!this.CheckEcuGroupHasBtnDrawableRes(ecuGroup))    //無相對應按鈕可使用
                    {
                        var textColors = new Android.Content.Res.ColorStateList(
                            new int[][] {
                                new[] { -Android.Resource.Attribute.StateEnabled } ,
                                new[] {Android.Resource.Attribute.StateEnabled }
                            },
                            new int[] { (int)Android.Graphics.Color.White, (int)Android.Graphics.Color.White }
                        );

                        btn.Text = btnName;
                        btn.SetTextColor(Android.Graphics.Color.White);
                        btn.ButtonTintList = textColors;
                    }
                    else
                    {
                        // The button starts with the unpressed image. The check-change handlers
                        // swap in the pressed image when it is checked, and the native radio mark
                        // is removed so only the image shows.
                        btn.Background = unpressedDrawable;
                        btn.Text = "";

                        //去除RadioButton原始左邊的選擇圖片
                        btn.SetButtonDrawable((Drawable)null);
                    }

                    // The display order is converted through its text form, so a value that is not
                    // a non-negative integer within uint range throws here.
                    var order = uint.Parse(groupData.DisplayOrder.ToString());
                    btn.DisplayOrder = order;

                    this.buttonInOrderList.Add(btn);

                    // Add-or-replace keeps one button per group id. Every defined group gets a
                    // button here, even groups later filtered out of buttonInOrderList.
                    if (!this.ecuSystemRadioButtonDict.ContainsKey(ecuGroup))
                    {
                        this.ecuSystemRadioButtonDict.Add(ecuGroup, btn);
                    }
                    else
                    {
                        this.ecuSystemRadioButtonDict[ecuGroup] = btn;
                    }
                }
            }

            //新增存在系統
            var ecuListId = StateMachine.DataModel.EcuIdList;
            // Groups the detected ECU ids by group. For example, two detected ECUs that both map
            // to group 2 give SystemAndEcuIdListDict[2] containing both ids in detection order.
            // ECU ids with no group entry are skipped, and a repeated id is added twice.
            var allEcuGroupsDict = StateMachine.DataModel.EcuGroupsDict;

            foreach (uint ecuID in ecuListId)
            {
                if (allEcuGroupsDict.ContainsKey(ecuID))
                {
                    uint groupId = allEcuGroupsDict[ecuID].GroupID;

                    if (!this.SystemAndEcuIdListDict.ContainsKey(groupId))
                    {
                        this.SystemAndEcuIdListDict.Add(groupId, new List<uint>());

                        this.SystemAndEcuIdListDict[groupId].Add(ecuID);

                        this.SystemAndCommunicationTypeDict.Add(groupId,
                                                                allEcuGroupsDict[ecuID].EcuCommunicationType);
                    }
                    else
                    {
                        this.SystemAndEcuIdListDict[groupId].Add(ecuID);

                        // The communication type is overwritten for each ECU, so the last ECU of a
                        // group in detection order decides the group's type.
                        this.SystemAndCommunicationTypeDict[groupId] =
                                                            allEcuGroupsDict[ecuID].EcuCommunicationType;
                    }
                }
            }

            //取得目前存在的EcuGroupId
            var ecuGroupIdList = this.SystemAndCommunicationTypeDict.Keys;

            // If a function-support map exists, a button survives only if its group is detected
            // and listed under Dtc. A non-empty map without a Dtc key leaves the supported list
            // empty, so no button survives; an empty map requires only detection.
            var ecuGroupFunctionsSupportedDict = StateMachine.DataModel.EcuGroupFunctionsSupportedDict;

            List<uint> ecuGroupFunctionSupportedList = new List<uint>();

            if (ecuGroupFunctionsSupportedDict.Count > 0)
            {
                var dtcFunc = IcmAppFunctions.Dtc;
                if (ecuGroupFunctionsSupportedDict.ContainsKey(dtcFunc))
                {
                    ecuGroupFunctionSupportedList = ecuGroupFunctionsSupportedDict[dtcFunc];
                }

                this.buttonInOrderList = this.buttonInOrderList
                                        .Where(x =>
                                        {
                                            string tag = ((View)x).Tag.ToString();
                                            uint groupId = 0;

                                            uint.TryParse(tag, out groupId);

                                            if (ecuGroupIdList.Contains(groupId) &&
                                                ecuGroupFunctionSupportedList.Contains(groupId))
                                                return true;
                                            else
                                                return false;

                                        }).ToList();
            }
            else
            {
                this.buttonInOrderList = this.buttonInOrderList
                                        .Where(x =>
                                        {
                                            string tag = ((View)x).Tag.ToString();
                                            uint groupId = 0;

                                            uint.TryParse(tag, out groupId);

                                            if (ecuGroupIdList.Contains(groupId))
                                                return true;
                                            else
                                                return false;

                                        }).ToList();
            }

            // OrderBy is a stable sort, so groups with equal DisplayOrder keep the order of the
            // definitions dictionary.
            this.buttonInOrderList = this.buttonInOrderList.OrderBy(x => { return x.DisplayOrder; }).ToList();

            // With no surviving button, nothing is added or checked. OnCreateView then calls
            // ChangeUIWhenNoEcuGroup, which hides the DTC list and type selector.
            if (this.buttonInOrderList == null ||
                this.buttonInOrderList.Count == 0)
            {
                return;
            }

            // Buttons are added to the group in display order, each with the layout params that
            // match whether it got images.
            foreach (var ecuGtoupBtn in this.buttonInOrderList)
            {
                string groupIdStr = ((View)ecuGtoupBtn).Tag.ToString();

                uint groupId = 0;
                uint.TryParse(groupIdStr, out groupId);

                if (!this.CheckEcuGroupHasBtnDrawableRes(groupId))
                {
                    this.rgEcuSystem.AddView(ecuGtoupBtn, btnHasTextLayoutParams);
                }
                else
                {
                    this.rgEcuSystem.AddView(ecuGtoupBtn, btnHasImageLayoutParams);
                }
            }

            //處理目前有的系統，若無的系統，則將其隱藏
            foreach (var rbItem in this.ecuSystemRadioButtonDict.Values)
            {
                // Walks every created button, including ones that were filtered out and never
                // added to the group, and hides those whose group has no detected ECU. For the
                // first detected group it meets, it checks buttonInOrderList[0], the lowest
                // display order, rather than the current item.
                uint systemGroupId = 0;
                var systemGroupIdStr = ((View)rbItem).Tag.ToString();
                uint.TryParse(systemGroupIdStr, out systemGroupId);

                if (!this.SystemAndEcuIdListDict.ContainsKey(systemGroupId))
                {
                    ((View)rbItem).Visibility = ViewStates.Gone;
                }
                else
                {
                    //只觸發存在的系統按鈕，否則Adapter會由利系統存在順序作為List順序
                    //而非使用該系統在Table內已設定好的顯示位置
                    //在此之後，有點擊事件後對應處理

                    var choicedBtnView = buttonInOrderList[0];
                    // The flag limits this to one check per fragment instance. Setting Checked
                    // fires the group listener registered above, which selects the ECU and sets up
                    // the DTC type buttons during view creation.
                    if (!IsFirstInitRadioButtonChecked)
                    {
                        IsFirstInitRadioButtonChecked = true;
                        choicedBtnView.Checked = true;
                    }
                }
            }

            return;
        }

        /// <summary>
        /// 當ECU我群組沒有定義時，改變部分功能
        /// </summary>
        protected void ChangeUIWhenNoEcuGroup()
        {
            // Runs only when no system button survived filtering. It disables and dims the clear
            // button to half opacity, and hides the type selector and the list. It relies on
            // OnCreateView having set rgDtcType and listView.
            if (this.buttonInOrderList != null &&
                this.buttonInOrderList.Count > 0)
            {
                return;
            }

            //ClearDTC Button
            bool enableBtnClearDTC = false;
            float btnClearDTCAlpha = 0.5f;
            if (this.btnClearDTC != null)
            {
                this.btnClearDTC.Enabled = enableBtnClearDTC;
                this.btnClearDTC.Alpha = btnClearDTCAlpha;
            }

            rgDtcType.Visibility = ViewStates.Gone;
            listView.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// 轉換系統選擇按鈕的Tag Value，轉換成數值
        /// </summary>
        /// <param name="RadioButtonViewTag"></param>
        /// <returns></returns>
        private uint ConvertRadioButtonTagToEcuSystemGroupID(string RadioButtonViewTag)
        {
            // An unparsable tag leaves the result at 0.
            uint systemGroupId = 0;
            uint.TryParse(RadioButtonViewTag, out systemGroupId);

            return systemGroupId;
        }

        /// <summary>
        /// 轉換系統選擇按鈕的Tag Value,轉換成ECU系統群組型態
        /// </summary>
        /// <param name="RadioButtonViewTag"></param>
        /// <returns></returns>
        private EcuSystemGroup ConvertRadioButtonTagToEcuSystemGroup(string RadioButtonViewTag)
        {
            // The tag is parsed first, so an unparsable tag becomes 0 and is then cast to the
            // enum.
            uint systemGroupId = ConvertRadioButtonTagToEcuSystemGroupID(RadioButtonViewTag);

            EcuSystemGroup ecuSystemGroup = EcuSystemGroup.NotSupported;

            try
            {
                ecuSystemGroup = (EcuSystemGroup)systemGroupId;
            }
            catch (Exception)
            {
                ecuSystemGroup = EcuSystemGroup.NotSupported;
            }

            return ecuSystemGroup;
        }

        /// <summary>
        /// 目前使用中的系統數量
        /// </summary>
        private int CurrentEnabledSystemCount
        {
            // Counts the entries of currentUsedEcuSystemAndCommunicationTypeDict;
            // IsNeedToChangeEcuCommunicationType uses it to decide whether to reset its state.
            get
            {
                return this.currentUsedEcuSystemAndCommunicationTypeDict.Count;
            }
        }

        /// <summary>
        /// Same as assigning Value, so the caller's list is copied and the refill is posted to the
        /// UI thread when an activity exists.
        /// </summary>
        public void Refresh(List<DtcData> dtcDatas)
        {
            Value = dtcDatas;
        }

        /// <summary>
        /// 目前使用中的CAN系統是否有使用KLine
        /// </summary>
        private bool IsCANSystemHasKLine
        {
            // A getter with side effects: it updates CurrentUsedCommunicationType and
            // isCANSystemHasKLine. With no CAN entries and two KLineCAN entries, no branch
            // matches, so the communication type keeps its previous value, yet the result is true
            // because at least one KLineCAN entry exists.
            get
            {
                int canSystemCount = this.currentUsedEcuSystemAndCommunicationTypeDict.Values.
                                      Where(x => { return x == EcuCommunicationType.CAN; }).Count();


                int kLineSystemCount = this.currentUsedEcuSystemAndCommunicationTypeDict.Values
                                            .Where(x => { return x == EcuCommunicationType.KLineCAN; }).Count();

                if (canSystemCount > 0)
                {
                    CurrentUsedCommunicationType = EcuCommunicationType.CAN;
                }
                else if (canSystemCount == 0 && kLineSystemCount == 1)
                {
                    CurrentUsedCommunicationType = EcuCommunicationType.KLineCAN;
                }
                else if (canSystemCount == 0 && kLineSystemCount == 0)
                {
                    CurrentUsedCommunicationType = EcuCommunicationType.NotSupported;
                }


                if (kLineSystemCount <= 0)
                {
                    this.isCANSystemHasKLine = false;
                }
                else
                {
                    this.isCANSystemHasKLine = true;
                }

                return this.isCANSystemHasKLine;
            }
        }

        /// <summary>
        /// 是否須改變ECU的通訊模式
        /// </summary>
        /// <param name="choiceSystemCommunicationType"></param>
        /// <returns></returns>
        private bool IsNeedToChangeEcuCommunicationType(EcuCommunicationType choiceSystemCommunicationType)
        {
            // With no systems in use, the tracked type, dictionary and flag are reset first. A CAN
            // choice always returns false. Any other choice returns the IsCANSystemHasKLine
            // getter, so one KLineCAN entry sets the type to KLineCAN and returns true.
            bool needChangeCommunicationType = false;

            if (this.CurrentEnabledSystemCount <= 0)
            {
                CurrentUsedCommunicationType = EcuCommunicationType.NotSupported;
                this.currentUsedEcuSystemAndCommunicationTypeDict.Clear();
                this.isCANSystemHasKLine = false;
            }

            if (choiceSystemCommunicationType == EcuCommunicationType.CAN)
            {
                needChangeCommunicationType = false;
            }
            else
            {
                needChangeCommunicationType = IsCANSystemHasKLine;
            }
            return needChangeCommunicationType;
        }

        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            // Both groups have their Tag set before listener registration, so the tag is present
            // when this fires; a tag matching neither name is ignored.
            string groupType = ((View)group).Tag.ToString();
            System.Console.WriteLine("RadioGroup Tag : " + groupType);

            if (groupType == EcuSystemRadioGroupTagName)
            {
                this.EcuSystemOnCheckedChanged(group, checkedId);
            }
            else if (groupType == DtcTypeRadioGroupTagName)
            {
                this.DtcTypeOnCheckedChanged(group, checkedId);
            }
        }

        /// <summary>
        /// 改變RadioButton的圖像
        /// </summary>
        /// <param name="group"></param>
        /// <param name="checkedId"></param>
        private void ChangeRadioButtonImage(RadioGroup group, int checkedId)
        {
            // Restores the image of the previously checked button. The first call only records the
            // id. Because the radio group has already unchecked the previous button by the time
            // this runs, that button gets its unpressed image.
            if (prevBtnCheckedId == -1)
            {
                prevBtnCheckedId = checkedId;
                return;
            }

            try
            {
                Drawable stateImageDrawable = null;

                // If the previous button cannot be found, the null dereference below is caught and
                // logged, and the new id is still recorded so the next change starts from the
                // right button.
                var prevCheckButton = ((View)group).FindViewById<RadioButton>(prevBtnCheckedId);
                uint ecu_group_id = 0;
                uint.TryParse(((View)prevCheckButton).Tag.ToString(), out ecu_group_id);

                var checkedState = prevCheckButton.Checked;

                if (CheckEcuGroupHasBtnDrawableRes(ecu_group_id))
                {
                    if (checkedState)
                    {
                        stateImageDrawable = this.GroupBtnPressedImageDict[ecu_group_id];
                    }
                    else
                    {
                        stateImageDrawable = this.GroupBtnUnpressedImageDict[ecu_group_id];
                    }

                    if (stateImageDrawable == null)
                    {
                        throw new Exception("Ecu System Group Image Drawable is null.");
                    }

                    ((View)prevCheckButton).Background = stateImageDrawable;
                }

                prevBtnCheckedId = checkedId;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                prevBtnCheckedId = checkedId;
            }
        }

        /// <summary>
        /// 當RadioButton被點選時的改變事件
        /// </summary>
        /// <param name="group"></param>
        /// <param name="checkedId"></param>
        public void EcuSystemOnCheckedChanged(RadioGroup group, int checkedId)
        {
            // Runs on each system selection: it updates the button images, looks up the group's
            // detected ECUs, and hands the first ECU that has DTC commands to ChangeDtcTypeUI. A
            // cleared group reports an id that matches no view, which returns at the null check.
            Console.WriteLine("checkedId : " + checkedId);

            var rb = ((View)group).FindViewById<RadioButton>(checkedId);
            if (rb == null)
            {
                return;
            }

            var rbChecked = rb.Checked;

            var viewId = ((View)rb).Id;

            try
            {
                //最後才回復原圖
                //為了加快回應時間(圖片讀取花費時間較多)
                uint ecu_group_id = 0;
                uint.TryParse(((View)rb).Tag.ToString(), out ecu_group_id);

                // The previous button is reset before the new one gets its pressed image. Any
                // image failure is only logged, so the ECU selection below still runs.
                this.ChangeRadioButtonImage(group, checkedId);

                Drawable stateImageDrawable = null;

                if (CheckEcuGroupHasBtnDrawableRes(ecu_group_id))
                {
                    if (rbChecked)
                    {
                        stateImageDrawable = this.GroupBtnPressedImageDict[ecu_group_id];
                    }
                    else
                    {
                        stateImageDrawable = this.GroupBtnUnpressedImageDict[ecu_group_id];
                    }

                    if (stateImageDrawable == null)
                    {
                        throw new Exception("Ecu System Group Image Drawable is null.");
                    }

                    ((View)rb).Background = stateImageDrawable;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
            }

            List<uint> selectedIdList = null;

            uint ecuGroupId = 0;
            // The group id must be a key in both dictionaries, or the indexers throw
            // KeyNotFoundException. That holds for buttons that passed detection filtering.
            uint.TryParse(((View)rb).Tag.ToString(), out ecuGroupId);
            var ecuSystemGroupCommunicationType = this.SystemAndCommunicationTypeDict[ecuGroupId];
            selectedIdList = this.SystemAndEcuIdListDict[ecuGroupId];

            if (selectedIdList == null || selectedIdList.Count <= 0)
            {
                return;
            }

            // Picks the first ECU, in detection order, that has DTC commands, stores it as
            // DataModel.EcuID and rebuilds the type buttons. If no ECU of the group has commands,
            // neither the model nor the type buttons change.
            var allDtcCmdsDict = StateMachine.DataModel.DtcCmdsDict;

            foreach (var ecuId in selectedIdList)
            {
                if (allDtcCmdsDict.ContainsKey(ecuId))
                {
                    StateMachine.DataModel.EcuID = ecuId;
                    this.ChangeDtcTypeUI(ecuId);

                    break;
                }
            }
        }

        /// <summary>
        /// Writes the first command of the checked type into DataModel.CurrentDtcCmdId. A null or
        /// empty list leaves the id unchanged, and other ids, such as the one reported when the
        /// group is cleared, are ignored.
        /// </summary>
        public void DtcTypeOnCheckedChanged(RadioGroup group, int checkedId)
        {
            switch (checkedId)
            {
                case Resource.Id.rbCurrentDtc:
                    {
                        if (this.currentDtcCmdList != null && this.currentDtcCmdList.Count > 0)
                        {
                            StateMachine.DataModel.CurrentDtcCmdId = this.currentDtcCmdList[0].DtcCmd;
                        }
                    }
                    break;
                case Resource.Id.rbPendingDtc:
                    {
                        if (this.pendingDtcCmdList != null && this.pendingDtcCmdList.Count > 0)
                        {
                            StateMachine.DataModel.CurrentDtcCmdId = this.pendingDtcCmdList[0].DtcCmd;
                        }
                    }
                    break;
                case Resource.Id.rbHistoryDtc:
                    {
                        if (this.historyDtcCmdList != null && this.historyDtcCmdList.Count > 0)
                        {
                            StateMachine.DataModel.CurrentDtcCmdId = this.historyDtcCmdList[0].DtcCmd;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Splits the ECU's commands into MIL, Pending and History lists, checks the first
        /// non-empty type in that priority order, writes its first command id, and hides each type
        /// button that has no commands.
        /// </summary>
        private void ChangeDtcTypeUI(uint currentEcuId)
        {
            if (this.rbCurrentDtc == null ||
                this.rbPendingDtc == null ||
                this.rbHistoryDtc == null)
            {
                return;
            }

            var dtcCmdsDict = StateMachine.DataModel.DtcCmdsDict;

            if (!dtcCmdsDict.ContainsKey(currentEcuId))
            {
                return;
            }

            var dtcCmdsList = dtcCmdsDict[currentEcuId];

            // Ensures that only the highest-priority non-empty type is checked. For example, an
            // ECU with no MIL command, two Pending and one History checks Pending and stores the
            // first Pending command id.
            bool hasCheckedIssued = false;

            //currentDtc
            this.currentDtcCmdList = dtcCmdsList.Where(x => { return x.DtcType == DtcType.MIL; }).ToList();

            if (!hasCheckedIssued && this.currentDtcCmdList.Count > 0)
            {
                hasCheckedIssued = true;
                this.rbCurrentDtc.Checked = true;

                if (this.currentDtcCmdList != null && this.currentDtcCmdList.Count > 0)
                {
                    // The id is written directly as well, because checking a button that is
                    // already checked raises no change event; without this, switching between ECUs
                    // that keep the same type would leave the previous ECU's command id in the
                    // model.
                    StateMachine.DataModel.CurrentDtcCmdId = this.currentDtcCmdList[0].DtcCmd;
                }
            }

            //pendingDTC
            this.pendingDtcCmdList = dtcCmdsList.Where(x => { return x.DtcType == DtcType.Pending; }).ToList();

            if (!hasCheckedIssued && this.pendingDtcCmdList.Count > 0)
            {
                hasCheckedIssued = true;
                this.rbPendingDtc.Checked = true;

                if (this.pendingDtcCmdList != null && this.pendingDtcCmdList.Count > 0)
                {
                    StateMachine.DataModel.CurrentDtcCmdId = this.pendingDtcCmdList[0].DtcCmd;
                }
            }

            //eventLog
            this.historyDtcCmdList = dtcCmdsList.Where(x => { return x.DtcType == DtcType.History; }).ToList();

            if (!hasCheckedIssued && this.historyDtcCmdList.Count > 0)
            {
                hasCheckedIssued = true;
                this.rbHistoryDtc.Checked = true;

                if (this.historyDtcCmdList != null && this.historyDtcCmdList.Count > 0)
                {
                    StateMachine.DataModel.CurrentDtcCmdId = this.historyDtcCmdList[0].DtcCmd;
                }
            }


            // If all three lists are empty, nothing new is checked and all three buttons are
            // hidden; whichever type was checked before stays checked and the model's command id
            // is unchanged.
            if (this.currentDtcCmdList.Count > 0)
            {
                this.rbCurrentDtc.Visibility = ViewStates.Visible;
            }
            else
            {
                this.rbCurrentDtc.Visibility = ViewStates.Gone;
            }

            if (this.pendingDtcCmdList.Count > 0)
            {
                this.rbPendingDtc.Visibility = ViewStates.Visible;
            }
            else
            {
                this.rbPendingDtc.Visibility = ViewStates.Gone;
            }

            if (this.historyDtcCmdList.Count > 0)
            {
                this.rbHistoryDtc.Visibility = ViewStates.Visible;
            }
            else
            {
                this.rbHistoryDtc.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Converts a raw format obd dtc data to a byte array format that each bit setting position is stored in byte[0]:byte[1] byte[1]:byte[2] ..
        /// </summary>
        /// <param name="dtcRawData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static byte[] ConvertDtcRawDataToByteBitPosFormat(byte[] dtcRawData)
        {
            // Returns null for null input, input shorter than two bytes, or a non-zero filter
            // byte. The output keeps the two header bytes and then adds one pair for each set bit:
            // the data byte's offset and that bit's mask.
            if (dtcRawData == null || dtcRawData.Length < 2)
            {
                return null;
            }

            byte[] obdByteBitPosData = null;

            // Byte 0 is the record count and byte 1 the filter. Both are copied to the output
            // unchanged.
            byte numberOfRecords = dtcRawData[0];
            byte filter = dtcRawData[1];//目前只處理 mode2

            if (filter != 0x00) //DTC filter is not Mode2
            {
                return null;
            }

            using (MemoryStream memoryStream = new MemoryStream())
            {
                // Only single bytes are written, so the encoding passed to the writer does not
                // affect the output.
                using (BinaryWriter writer = new BinaryWriter(memoryStream, System.Text.Encoding.BigEndianUnicode))
                {
                    writer.Write(numberOfRecords);
                    writer.Write(filter);

                    // Data starts after the two header bytes. For example, {3, 0, 0x05, 0x80}
                    // becomes {3, 0, 0, 0x01, 0, 0x04, 1, 0x80}.
                    for (int index = 0x02; index < dtcRawData.Length; index++)
                    {
                        int dataValue = dtcRawData[index];

                        for (int bitPos = 0; bitPos < 8; bitPos++)
                        {
                            // Masks run 1, 2, 4 … 128 from the lowest bit up, so the pairs for one
                            // byte come out in ascending bit order.
                            int pow = (int)Math.Pow(2, bitPos);

                            int result = dataValue & pow;
                            if (result != 0)
                            {
                                // The offset counts from the first data byte and is truncated to a
                                // byte, so offsets above 255 wrap around; a data byte at offset
                                // 256 is reported as 0.
                                writer.Write((byte)(index - 2));
                                writer.Write((byte)(pow));
                            }
                        }
                    }

                    obdByteBitPosData = memoryStream.ToArray();
                }
            }

            return obdByteBitPosData;
        }

        private int ConvertToDPSize(float dps)
        {
            // Uses the display density of mContext, so OnCreate must have run. The result is
            // rounded half up by truncation: 44 dp at density 1.5 gives 66 + 0.5 = 66.5, which
            // becomes 66 px.
            var scale = mContext.Resources.DisplayMetrics.Density;
            return (int)((dps * scale) + 0.5f);
        }
    }
}
