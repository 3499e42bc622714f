/*
 * Parses a product-number string into a customer, vehicle type and serial number, then sets the
 * connection, video id and logo values that the public properties expose. Parse checks the prefix
 * and counts the '_'-separated parts to pick a parse type. ParseOld reads a trailing serial number
 * and maps it to a customer through the ranges in serialNumbersDict, while ParseNew reads a hex
 * customer code from the third part. A successful parse on either path ends in
 * SetEnvironmentVariable, which looks the customer up in customerAssetsDict. Changes to either
 * dictionary affect only later Parse calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CommonLib.CaldaRel.Utilities;

namespace CommonLib.CaldaRel.Utilities
{
	public class IcmCustomerManager
	{
        /// <summary>
        /// 硬體序號解析類型
        /// </summary>
        public enum LorbefenSerialNumberParseType
        {
            None = -1,
            /// <summary> 舊版字串格式 ex: V.DialogueBLE_Hardware_2100</summary>
            OldType,
            /// <summary> 新版字串格式 ex: V.Dilogue_BLE_101_1160</summary>
            NewType
        }

        /// <summary> 客戶的車輛類型 </summary>
        public enum LorbefenVehicleType
        {
            None = -1,
            /// <summary> 四輪(Car) </summary>
            Car,
            /// <summary> 兩輪(Motorcycle) </summary>
            Motorcycle
        }

        #region Fields -------------------------------

        /// <summary>
        /// Parse invokes this callback, with no arguments, whenever parsing fails; nothing in this
        /// class assigns it, so it stays null unless subclass code sets it.
        /// </summary>
        protected delegate void ErrorLorbefenProductDelegate();
        protected ErrorLorbefenProductDelegate ErrorLorbefenProductCallback;

        /// <summary>
        /// These are the part counts after splitting on '_': "V.Dialogue_BLE_101_1160" gives four
        /// parts, and a three-part name such as "V.Dialogue_BLE_001470" is the old form.
        /// </summary>
        protected readonly int NewProductNameSplitStrsLength = 4;
        protected readonly int OldProductNameSplitStrsLength = 3;
        protected LorbefenSerialNumberParseType serialNumberParseType = LorbefenSerialNumberParseType.None;

        /// <summary>
        /// Every instance shares this one tuple: the None and Pelvetro entries both point to it,
        /// and SetEnvironmentVariable falls back to it for customers missing from
        /// customerAssetsDict.
        /// </summary>
        protected static Tuple<string, string, string> defaultCustomerAssets = new Tuple<string, string, string>("tcp://203.0.113.10:61616", "topic://VTMS_Data", "70O576_rxF4");
        /// <summary> 
        /// 客戶資料包含三項: (amqHostUrl, amqDestination, youtubeVideoId) 
        /// </summary>
        protected Dictionary<IcmCustomer, Tuple<string, string, string>> customerAssetsDict = new Dictionary<IcmCustomer, Tuple<string, string, string>>
        {
            {IcmCustomer.None, defaultCustomerAssets},
            {IcmCustomer.Pelvetro, defaultCustomerAssets}
        };

        protected readonly string ProductName = @"V.Dialogue_BLE";
        /// <summary>
        /// This is the number of trailing characters that ParseOld reads as the serial number.
        /// </summary>
        protected int CompareSnStrLength = 6;

        /// <summary>
        /// Each customer maps to a list of inclusive serial-number ranges; ConvertSnToCustomer
        /// reads only the first range in each list.
        /// </summary>
        protected Dictionary<IcmCustomer, List<Range<long>>> serialNumbersDict = new Dictionary<IcmCustomer, List<Range<long>>>
        {
            {IcmCustomer.Pelvetro, new List<Range<long>>{ new Range<long>(1460, 1489) } },
            {IcmCustomer.Norrelia, new List<Range<long>>{ new Range<long>(1490, 1491) } },
            {IcmCustomer.Telbenia, new List<Range<long>>{ new Range<long>(1802, 1821) } },
            {IcmCustomer.Calroria, new List<Range<long>>{ new Range<long>(2350, 2351) } }
        };

        protected string mProductNumber = "";
        /// <summary>
        /// Stays -1 until ParseOld runs, and ParseNew never sets it; a failed long.TryParse in
        /// ParseOld sets it to 0.
        /// </summary>
        protected long mSerialNumber = -1;
        protected IcmCustomer mLorbefenCustomer = IcmCustomer.None;
        protected LorbefenVehicleType vehicleType = LorbefenVehicleType.None;
        /// <summary>
        /// These start equal to the items of defaultCustomerAssets, so an instance built with parse
        /// false reports the default assets.
        /// </summary>
        protected string mAmqHostUrl = @"tcp://203.0.113.10:61616";
        protected string mAmqDestination = @"topic://VTMS_Data";
        protected string mYoutubeVideoId = @"70O576_rxF4";
        protected string mLogoImageName = @"logo_pelvetro";

        #endregion -----------------------------------

        #region ProductNumbers --------------------

        public LorbefenSerialNumberParseType SerialNumberParseType { get { return serialNumberParseType; } }

        public LorbefenVehicleType VehicleType { get { return vehicleType; } }

        protected string ProductNameInUpper { get { return ProductName.ToUpper(); } }

        protected string ProductNameInLower { get { return ProductName.ToLower(); } }

        /// <summary>
        /// Picks the parse type from shape alone: the text must start with ProductName, ignoring
        /// case, and then the '_'-split count decides, with 4 giving NewType, 3 giving OldType and
        /// any other count giving None. productNumber must be non-null because ToUpper runs before
        /// the try.
        /// </summary>
        protected LorbefenSerialNumberParseType ValidateProductNumber(string productNumber)
        {
            LorbefenSerialNumberParseType result = LorbefenSerialNumberParseType.None;

            if (!productNumber.ToUpper().StartsWith(ProductNameInUpper)) { return LorbefenSerialNumberParseType.None; }

            try
            {
                string[] strs = productNumber.Split('_');

                if (strs.Length == NewProductNameSplitStrsLength)
                {
                    result = LorbefenSerialNumberParseType.NewType;
                }
                else if (strs.Length == OldProductNameSplitStrsLength)
                {
                    result = LorbefenSerialNumberParseType.OldType;
                }
            }
            catch (Exception ex)
            {
                result = LorbefenSerialNumberParseType.None;
                Console.WriteLine(ex.StackTrace);
            }

            return result;
        }

        /// <summary>
        /// Reads the third part as hex into the customer code, and bit 7 of the code's low byte
        /// picks Motorcycle or Car. For example, "81" is 0x81 = 129 with bit 7 set, giving
        /// Motorcycle; "101" is 0x101 = 257, whose low byte is 1, giving Car.
        /// </summary>
        protected virtual bool ParseNew(string pn)
        {
            if (string.IsNullOrEmpty(pn)) { return false; }
            bool isSuccessParseSn = false;
            mProductNumber = pn;

            try
            {
                string[] strs = mProductNumber.Split('_');

                if (strs.Length != NewProductNameSplitStrsLength) { return false; }

                string customerSsitchHexStr = strs[2];
                int result = -1;
                // When parsing fails, TryParse sets result to 0, so the block below still runs
                // with customer 0 and Car while the method returns false.
                isSuccessParseSn = int.TryParse(customerSsitchHexStr, NumberStyles.HexNumber, null, out result);

                mLorbefenCustomer = (IcmCustomer)result;

                if (result != -1)
                {
                    // The byte cast keeps only the low 8 bits, so only the last two hex digits of
                    // the part can set bit 7.
                    if ((((byte)result) & (1 << 7)) > 0)
                    {
                        vehicleType = LorbefenVehicleType.Motorcycle;
                    }
                    else
                    {
                        vehicleType = LorbefenVehicleType.Car;
                    }

                    SetEnvironmentVariable(mLorbefenCustomer);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                mLorbefenCustomer = IcmCustomer.None;
                return false;
            }

            return isSuccessParseSn;
        }
        #endregion ---------------------------

        #region Customer ---------------------

        /// <summary>
        /// Appends the range to the customer's list, or creates the list; a range already present
        /// is added again.
        /// </summary>
        protected void AddSerialNumbers(IcmCustomer customer, Range<long> newSerialNumbers)
        {
            if (serialNumbersDict.ContainsKey(customer))
            {
                serialNumbersDict[customer].Add(newSerialNumbers);
                return;
            }

            serialNumbersDict.Add(customer, new List<Range<long>> { newSerialNumbers });
        }

        /// <summary>
        /// For a new customer the caller's list object itself is stored, so later changes the
        /// caller makes to that list show up here.
        /// </summary>
        protected void AddSerialNumbers(IcmCustomer customer, List<Range<long>> newSerialNumbersList)
        {
            if (serialNumbersDict.ContainsKey(customer)) { serialNumbersDict[customer].AddRange(newSerialNumbersList); return; }

            serialNumbersDict.Add(customer, newSerialNumbersList);
        }

        /// <summary>
        /// Range does not override Equals, so only the same Range instance that was added can be
        /// removed.
        /// </summary>
        protected bool RemoveSerialNumbers(IcmCustomer customer, Range<long> newSerialNumbers)
        {
            if (!serialNumbersDict.ContainsKey(customer)) { return false; }

            return serialNumbersDict[customer].Remove(newSerialNumbers);
        }

        protected bool RemoveSerialNumbers(IcmCustomer customer, List<Range<long>> newSerialNumbersList)
        {
            if (!serialNumbersDict.ContainsKey(customer)) { return false; }

            bool result = true;
            // Every removal is tried, and the result is true only if each one succeeded; an empty
            // list gives true.
            foreach (var serialNumbers in newSerialNumbersList) { result &= serialNumbersDict[customer].Remove(serialNumbers); }

            return result;
        }

        protected void ClearSerialNumbersDict()
        {
            serialNumbersDict?.Clear();
        }

        /// <summary>
        /// assets must be exactly three strings, in the order host URL, destination, video id; an
        /// existing entry for the customer is replaced.
        /// </summary>
        protected bool AddCustomerAssets(IcmCustomer customer, params string[] assets)
        {
            if (assets == null || assets.Length != 3) { return false; }

            var tuple = new Tuple<string, string, string>(assets[0], assets[1], assets[2]);

            if (customerAssetsDict.ContainsKey(customer)) { customerAssetsDict[customer] = tuple; }
            else { customerAssetsDict.Add(customer, tuple); }

            return true;
        }

        protected bool AddCustomerAssets(IcmCustomer customer, Tuple<string, string, string> assetsTuple)
        {
            if (assetsTuple == null) { return false; }

            if (customerAssetsDict.ContainsKey(customer)) { customerAssetsDict[customer] = assetsTuple; }
            else { customerAssetsDict.Add(customer, assetsTuple); }
            return true;
        }

        protected bool RemoveCustomerAssets(IcmCustomer customer)
        {
            return customerAssetsDict.Remove(customer);
        }

        protected void ClearCustomerAssets()
        {
            // Once the dictionary is cleared, SetEnvironmentVariable uses defaultCustomerAssets
            // for every customer.
            customerAssetsDict?.Clear();
        }
        #endregion ---------------------------

        #region Properties -------------------
        public string ProductNumber { get { return mProductNumber; } }

        public long SerialNumber { get { return mSerialNumber; } }
        #endregion ---------------------------

        #region Constructor ------------------
        /// <summary>
        /// With parse false no field is touched, so the instance keeps its default values until
        /// Parse is called.
        /// </summary>
        public IcmCustomerManager(string pn, bool parse = true)
        {
            if (!parse) { return; }

            // Parse also fires ErrorLorbefenProductCallback on failure, but nothing can set the
            // callback before the constructor runs.
            if (!Parse(pn)) { throw new Exception("Erro V.DialogueBLE Hardware SerialNumber Format !"); }
        }

        public bool Parse(string pn)
        {
            bool isSuccessParse = false;

            // The parse type is overwritten before dispatch, so it reflects this input even when
            // parsing fails; a None type skips both parsers and returns false.
            serialNumberParseType = ValidateProductNumber(pn);

            switch (serialNumberParseType)
            {
                case LorbefenSerialNumberParseType.OldType:
                    isSuccessParse = ParseOld(pn);
                    break;
                case LorbefenSerialNumberParseType.NewType:
                    isSuccessParse = ParseNew(pn);
                    break;
                case LorbefenSerialNumberParseType.None:
                    break;
                default:
                    break;
            }

            if(!isSuccessParse && ErrorLorbefenProductCallback != null)
            {
                ErrorLorbefenProductCallback();
            }

            return isSuccessParse;
        }

        /// <summary>
        /// Takes the last CompareSnStrLength characters as the serial number;
        /// "V.Dialogue_BLE_001470" gives "001470", which is 1470. When called through Parse, the
        /// 14-character prefix check keeps fromIndex from going negative. A short third part such
        /// as in "V.Dialogue_BLE_1470" puts "E_1470" in the window, so TryParse fails.
        /// </summary>
        protected virtual bool ParseOld(string pn)
        {
            if (string.IsNullOrEmpty(pn)) { return false; }
            mProductNumber = pn;

            // toIndex is passed to Substring as a length, not as an end index.
            int toIndex = CompareSnStrLength;
            int fromIndex = mProductNumber.Length - toIndex;

            bool isSuccessParseSn = long.TryParse(mProductNumber.Substring(fromIndex, toIndex), out mSerialNumber);

            if (isSuccessParseSn) { mLorbefenCustomer = ConvertSnToCustomer(mSerialNumber); }

            return isSuccessParseSn;
        }

        /// <summary>
        /// Returns the first entry whose first range holds sn, inclusive at both ends. With no
        /// match, FirstOrDefault yields a default pair whose key is (IcmCustomer)0, which the check
        /// below maps to Pelvetro. For example, 1490 gives Norrelia and 1500 gives Pelvetro.
        /// </summary>
        protected virtual IcmCustomer ConvertSnToCustomer(long sn)
        {
            IcmCustomer customer = IcmCustomer.None;

            customer = serialNumbersDict.FirstOrDefault(x => { return x.Value.FirstOrDefault().ContainsValue(sn); }).Key;

            // An unknown or zero customer falls back to Pelvetro.
            if (customer == IcmCustomer.None || (int)customer == 0) { customer = IcmCustomer.Pelvetro; }

            SetEnvironmentVariable(customer);

            return customer;
        }

        /// <summary>
        /// Loads the customer's host, destination and video id tuple, or the default tuple when the
        /// customer has no entry. A customer value with no enum name prints as its number, so the
        /// logo name then becomes "logo_" followed by digits.
        /// </summary>
        protected virtual void SetEnvironmentVariable(IcmCustomer customer = IcmCustomer.Pelvetro)
        {
            var customerAssets = defaultCustomerAssets;
            if (customerAssetsDict.ContainsKey(customer)) { customerAssets = customerAssetsDict[customer]; }

            // AMQ
            mAmqHostUrl = customerAssets.Item1;
            mAmqDestination = customerAssets.Item2;

            //Youtube
            mYoutubeVideoId = customerAssets.Item3;

            // The logo name is left unchanged for None. Otherwise it becomes "logo_" plus the
            // lowercase enum name, for example "logo_pelvetro".
            if (customer != IcmCustomer.None)
            {
                //setting path and images
                mLogoImageName = string.Format(@"logo_" + customer.ToString().ToLower());
            }
        }
        #endregion ---------------------------

        #region Properties -------------------
        public IcmCustomer IcmCustomer { get { return mLorbefenCustomer; } }

        /// <summary>
        /// 為AMQ更改連接位置
        /// </summary>
        public string AmqHostUrl { get { return mAmqHostUrl; } }

        /// <summary>
        /// AMQ校正到的位置
        /// </summary>
        public string AmqDestination { get { return mAmqDestination; } }

        /// <summary>
        /// Youtube網址
        /// </summary>
        public string YoutubeVideoUri { get { return @"https://www.youtube.com/watch?v=" + mYoutubeVideoId; } }

        /// <summary>
        /// 只取Id
        /// </summary>
        public string YoutubeVideoId { get { return mYoutubeVideoId; } }

        /// <summary>
        /// 辨識在首頁的logo名稱
        /// </summary>
        public string LogoImageName { get { return mLogoImageName; } }

        /// <summary>
        /// 資料庫目錄路徑，依客戶加上前綴
        /// </summary>
        public string IcmDbDirPath
        {
            get
            {

                string LorbefenDbDirPathTemp = "IcmDB";
                string LorbefenDbDirPathResult = LorbefenDbDirPathTemp;

                // The same rule applies here: a customer value with no enum name puts its number
                // before "_IcmDB".
                if (this.mLorbefenCustomer != IcmCustomer.None)
                {
                    // For example, customer Pelvetro gives "Pelvetro_IcmDB".
                    LorbefenDbDirPathResult = string.Format(this.mLorbefenCustomer.ToString() + "_" + LorbefenDbDirPathTemp);
                }            
                return LorbefenDbDirPathResult;
            }
        }
        #endregion ---------------------------
    }
}
