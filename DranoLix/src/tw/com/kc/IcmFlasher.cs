/*
 * Asks a web service for file names, memos and codes that match a hwsn and ecuchkver pair, and
 * keeps the answer in shared static state. Fetch and FetchAsync build the request URL from the
 * current base URL. NetworkManager then resolves the URI the server finally answers with, and the
 * result fields are read out of that URI's query string into urlStruct. RequestUrl, ResponseUrl
 * and Values expose the last call's outcome. All state is static, so every call overwrites the one
 * before, and IsUseIcmWebsite must be set before a fetch for it to take effect.
 */
using SimpleExpressionEvaluator;
using System;
using System.Linq;
using System.Threading.Tasks;
using tw.com.kc.network;
using CaldaRel.Data;

namespace tw.com.kc
{
    /// <summary>
    /// 整車韌體更新功能元件
    /// </summary>
    public class IcmFlasher
    {
        /// <summary>
        /// Result holder shared by every call; Fetch and FetchAsync clear it and refill it, and
        /// Values exposes it.
        /// </summary>
        protected static IcmFlashUrlStruct urlStruct = new IcmFlashUrlStruct();
        protected static bool isUseIcmWebsite =  false;

        /// <summary>
        /// Starts equal to the URL that the IsUseIcmWebsite setter picks for false, so the default
        /// matches the initial value of isUseIcmWebsite.
        /// </summary>
        protected static string flashRequestBaseUrl =  "https://primary-server.example/ecu/test03.asp";
        /// <summary>
        /// Last request and response URLs; an early return for empty arguments leaves them at the
        /// previous call's values.
        /// </summary>
        protected static string requestUrl = "";
        protected static string responseUrl = "";

        public static IcmFlashUrlStruct Values
        {
            get
            {
                return urlStruct;
            }
        }
        /// <summary>
        /// 設定使用對象：true 表示更新指令來自 Icm 網站，false 則表示更新指令來自預設網站
        /// </summary>
        public static bool IsUseIcmWebsite
        {
            // Each assignment switches flashRequestBaseUrl at once; only requests built afterwards
            // by CreateTargetWebsiteUrl use the new base.
            set
            {
                isUseIcmWebsite = value;
                if (isUseIcmWebsite)
                {
                    flashRequestBaseUrl =  "https://secondary-server.example/qry_flash_filename.php";
                }
                else
                {
                    flashRequestBaseUrl = "https://primary-server.example/ecu/test03.asp";
                }
            }
            get
            {
                return isUseIcmWebsite;
            }
        }

        /// <summary>請求 url 字串</summary>
        public static string RequestUrl
        {
            get
            {
                return requestUrl;
            }
        }

        /// <summary>回應 url 字串</summary>
        public static string ResponseUrl
        {
            get
            {
                return responseUrl;
            }
        }

      

        /// <summary>建立 Request 的 URL</summary>
        protected static string CreateTargetWebsiteUrl(string hardwareSn, string ecuCheckVer)
        {
            // Appends the two values exactly as passed, with no escaping, so the base must not
            // already carry a query. For hwsn A1 and version V2, the tail is
            // ?hwsn=A1&ecuchkver=V2.
            return flashRequestBaseUrl + "?hwsn=" + hardwareSn + "&ecuchkver=" + ecuCheckVer;
        }

        /// <summary>
        /// 非同步請求指令(含網路下載檔案)
        /// </summary>
        /// <param name="hardwareSn">硬體序號</param>
        /// <param name="ecuCheckVer">軟體程式版本</param>
        /// <returns>true 表示成功; false 表示失敗</returns>
        public static async Task<bool> FetchAsync(string hardwareSn, string ecuCheckVer)
        {
            // Stays false unless every field below is read without an exception.
            bool status = false;

            // This return happens before Clear, so Values, RequestUrl and ResponseUrl still show
            // the previous call's results.
            if (string.IsNullOrEmpty(hardwareSn) ||
                string.IsNullOrEmpty(ecuCheckVer))
            {
                return false;
            }
            // Reset first so that results from an earlier call cannot mix with this one's.
            urlStruct.Clear();
            urlStruct.HardwareSerialNumber = hardwareSn;
            urlStruct.EcuCheckVersion = ecuCheckVer;

            requestUrl = CreateTargetWebsiteUrl(hardwareSn, ecuCheckVer);

            // The answer is carried by the URI the server ends up at, not by a response body. A
            // null URI becomes a null string through ?. and ends the call below.
            responseUrl = (await NetworkManager.FetchWebsiteUriAsync(requestUrl))?.ToString();

            // On this exit, urlStruct holds only the serial number and check version set above.
            if (string.IsNullOrEmpty(responseUrl))
            {
                return false;
            }

            try
            {

                int tmpInt = -1;
                // When status is absent, ParseUrl yields null, and int.TryParse then writes 0
                // rather than keeping -1, so Status becomes the enum value 0.
                int.TryParse(NetworkManager.ParseUrl(responseUrl, "status"), out tmpInt);
                urlStruct.Status = (IcmFlashStatus)tmpInt;

                // Each file name is stored under its query parameter name, and only when it is
                // present and non-empty.
                var chkFileName1 = NetworkManager.ParseUrl(responseUrl, "chkfile1");
                if (!string.IsNullOrEmpty(chkFileName1))
                {
                    urlStruct.CalibrationFiles.Add("chkfile1", chkFileName1);
                }

                var chkFileName2 = NetworkManager.ParseUrl(responseUrl, "chkfile2");
                if (!string.IsNullOrEmpty(chkFileName2))
                {
                    urlStruct.CalibrationFiles.Add("chkfile2", chkFileName2);
                }

                var swFileName1 = NetworkManager.ParseUrl(responseUrl, "swfile1");
                if (!string.IsNullOrEmpty(swFileName1))
                {
                    urlStruct.SoftwareFiles.Add("swfile1", swFileName1);
                }

                var swFileName2 = NetworkManager.ParseUrl(responseUrl, "swfile2");
                if (!string.IsNullOrEmpty(swFileName2))
                {
                    urlStruct.SoftwareFiles.Add("swfile2", swFileName2);
                }

                bool ctrlpntmemo = false;
                var ctrlpntmemoValue = NetworkManager.ParseUrl(responseUrl, "ctrlpntmemo");
                if (!string.IsNullOrEmpty(ctrlpntmemoValue))
                {
                    // bool.TryParse accepts only true or false, in any letter case; a value such
                    // as 1 fails and leaves the flag false.
                    bool.TryParse(ctrlpntmemoValue, out ctrlpntmemo);
                }
                urlStruct.HasControlPoint = ctrlpntmemo;

                bool displaymemo1 = false;
                var displaymemo1Value = NetworkManager.ParseUrl(responseUrl, "displaymemo1");
                if (!string.IsNullOrEmpty(displaymemo1Value))
                {
                    bool.TryParse(displaymemo1Value, out displaymemo1);
                }
                // Unlike files and memos, both display flags are always added, as false when
                // missing or unparsable.
                urlStruct.DisplayMemoShowFalgs.Add("displaymemo1", displaymemo1);

                bool displaymemo2 = false;
                var displaymemo2Value = NetworkManager.ParseUrl(responseUrl, "displaymemo2");
                if (!string.IsNullOrEmpty(displaymemo2Value))
                {
                    bool.TryParse(displaymemo2Value, out displaymemo2);
                }
                urlStruct.DisplayMemoShowFalgs.Add("displaymemo2", displaymemo2);

                // Memo texts are added only when present, so DisplayMemos may hold fewer keys than
                // DisplayMemoShowFalgs.
                var showMemo1 = NetworkManager.ParseUrl(responseUrl, "memo1");
                if (!string.IsNullOrEmpty(showMemo1))
                {
                    urlStruct.DisplayMemos.Add("memo1", showMemo1);
                }

                var showMemo2 = NetworkManager.ParseUrl(responseUrl, "memo2");
                if (!string.IsNullOrEmpty(showMemo2))
                {
                    urlStruct.DisplayMemos.Add("memo2", showMemo2);
                }

                // When pwd or engcode is absent, Password and EngineCode keep whatever Clear left.
                var passwordValue = NetworkManager.ParseUrl(responseUrl, "pwd");
                if (!string.IsNullOrEmpty(passwordValue))
                {
                    urlStruct.Password = passwordValue;
                }

                var engCodeValue = NetworkManager.ParseUrl(responseUrl, "engcode");
                if (!string.IsNullOrEmpty(engCodeValue))
                {
                    urlStruct.EngineCode = engCodeValue;
                }

                status = true;
            }
            catch (Exception ex)
            {
                // Any exception while filling urlStruct gives false and leaves it filled only up
                // to the failing step.
                status = false;
                System.Console.WriteLine(ex.StackTrace);
            }
            return status;
        }


        /// <summary>
        /// 同步請求指令(含網路下載檔案)
        /// </summary>
        /// <param name="hardwareSn">硬體序號</param>
        /// <param name="ecuCheckVer">軟體程式版本</param>
        /// <returns>true 表示成功; false 表示失敗</returns>
        public static bool Fetch(string hardwareSn, string ecuCheckVer)
        {
            // Does the same work as FetchAsync but blocks on the network call. Both parse the
            // response identically, so a change to one must be copied to the other.
            bool status = false;

            if (string.IsNullOrEmpty(hardwareSn) ||
                string.IsNullOrEmpty(ecuCheckVer))
            {
                return false;
            }
            urlStruct.Clear();
            urlStruct.HardwareSerialNumber = hardwareSn;
            urlStruct.EcuCheckVersion = ecuCheckVer;

            requestUrl = CreateTargetWebsiteUrl(hardwareSn, ecuCheckVer);

            // Blocks until NetworkManager.FetchWebsiteUri returns the answering URI, or null after
            // any failure.
            responseUrl = NetworkManager.FetchWebsiteUri(requestUrl)?.ToString();

            if (string.IsNullOrEmpty(responseUrl))
            {
                return false;
            }

            try
            {

                int tmpInt = -1;
                // As in FetchAsync, a missing or non-numeric status becomes 0, not -1.
                int.TryParse(NetworkManager.ParseUrl(responseUrl, "status"), out tmpInt);
                urlStruct.Status = (IcmFlashStatus)tmpInt;

                var chkFileName1 = NetworkManager.ParseUrl(responseUrl, "chkfile1");
                if (!string.IsNullOrEmpty(chkFileName1))
                {
                    urlStruct.CalibrationFiles.Add("chkfile1", chkFileName1);
                }

                var chkFileName2 = NetworkManager.ParseUrl(responseUrl, "chkfile2");
                if (!string.IsNullOrEmpty(chkFileName2))
                {
                    urlStruct.CalibrationFiles.Add("chkfile2", chkFileName2);
                }

                var swFileName1 = NetworkManager.ParseUrl(responseUrl, "swfile1");
                if (!string.IsNullOrEmpty(swFileName1))
                {
                    urlStruct.SoftwareFiles.Add("swfile1", swFileName1);
                }

                var swFileName2 = NetworkManager.ParseUrl(responseUrl, "swfile2");
                if (!string.IsNullOrEmpty(swFileName2))
                {
                    urlStruct.SoftwareFiles.Add("swfile2", swFileName2);
                }

                bool ctrlpntmemo = false;
                var ctrlpntmemoValue = NetworkManager.ParseUrl(responseUrl, "ctrlpntmemo");
                if(!string.IsNullOrEmpty(ctrlpntmemoValue))
                {
                    // Any value other than true or false, in any case, leaves HasControlPoint
                    // false.
                    bool.TryParse(ctrlpntmemoValue, out ctrlpntmemo);
                }
                urlStruct.HasControlPoint = ctrlpntmemo;

                bool displaymemo1 = false;
                var displaymemo1Value = NetworkManager.ParseUrl(responseUrl, "displaymemo1");
                if (!string.IsNullOrEmpty(displaymemo1Value))
                {
                    bool.TryParse(displaymemo1Value, out displaymemo1);
                }
                // Display flags are always added, even as false, while files and memos are added
                // only when present.
                urlStruct.DisplayMemoShowFalgs.Add("displaymemo1", displaymemo1);
 
                bool displaymemo2 = false;
                var displaymemo2Value = NetworkManager.ParseUrl(responseUrl, "displaymemo2");
                if (!string.IsNullOrEmpty(displaymemo2Value))
                {
                    bool.TryParse(displaymemo2Value, out displaymemo2);
                }
                urlStruct.DisplayMemoShowFalgs.Add("displaymemo2", displaymemo2);

                var showMemo1 = NetworkManager.ParseUrl(responseUrl, "memo1");
                if(!string.IsNullOrEmpty(showMemo1))
                {
                    urlStruct.DisplayMemos.Add("memo1", showMemo1);
                }

                var showMemo2 = NetworkManager.ParseUrl(responseUrl, "memo2");
                if (!string.IsNullOrEmpty(showMemo2))
                {
                    urlStruct.DisplayMemos.Add("memo2", showMemo2);
                }

                var passwordValue = NetworkManager.ParseUrl(responseUrl, "pwd");
                if (!string.IsNullOrEmpty(passwordValue))
                {
                    urlStruct.Password = passwordValue;
                }

                var engCodeValue = NetworkManager.ParseUrl(responseUrl, "engcode");
                if (!string.IsNullOrEmpty(engCodeValue))
                {
                    urlStruct.EngineCode = engCodeValue;
                }

                // Reached only after every ParseUrl result has been stored.
                status = true;
            }
            catch (Exception ex)
            {
                status = false;
                System.Console.WriteLine(ex.StackTrace);
            }
            return status;
        }

        /// <summary>
        /// Runs the blocking Fetch once with fixed sample inputs, then prints the URLs, the outcome
        /// and the stored fields. The password shows only as asterisks, and only when one is set.
        /// </summary>
        public static void ShowDemo()
        {
            var hardwareSn = "A3571B1057";
            var ecuCheckVer = "SYA01TW1104001";

            bool result = Fetch(hardwareSn, ecuCheckVer);

            // ResponseUrl prints empty when the server could not be reached, since Fetch stores
            // null there.
            System.Console.WriteLine("◆ Icm Flash Request Url : " + RequestUrl);
            System.Console.WriteLine("◆ Icm Flash Response Url : " + ResponseUrl);
            System.Console.WriteLine("◆ Icm Flash Fetch Result : " + (result ? "Succeeded" : "Failed"));

            var urlStruct = IcmFlasher.Values;
            System.Console.WriteLine("■ HardwareSerialNumber : " + urlStruct.HardwareSerialNumber);
            System.Console.WriteLine("■ EcuCheckVersion : " + urlStruct.EcuCheckVersion);
            // Status is printed as its enum name and its number; a number with no matching name
            // appears twice.
            System.Console.WriteLine(string.Format("■ Status : {0} , {1}", 
                urlStruct.Status, (int)urlStruct.Status));

            // File names are joined with CRLF so that several files print on separate lines; an
            // empty collection prints nothing after the label.
            var CalibrationFilesStr = string.Join("\r\n", urlStruct.CalibrationFiles.Values.ToArray());
            System.Console.WriteLine("■ Calibration Files : " + CalibrationFilesStr);

            var SoftwareFilesStr = string.Join("\r\n", urlStruct.SoftwareFiles.Values.ToArray());
            System.Console.WriteLine("■ SoftwareFiles Files : " + SoftwareFilesStr);
            System.Console.WriteLine(string.Format("■ HasControlPoint : {0}", urlStruct.HasControlPoint));
            System.Console.WriteLine("■ Password : " + (string.IsNullOrEmpty(urlStruct.Password) ? "" : "******"));
 
            System.Console.WriteLine("■ Engine Code : " + urlStruct.EngineCode);
        }

        /// <summary>
        /// Gives the same output as ShowDemo for a second pair of sample inputs; neither demo
        /// prints the display memos or their flags.
        /// </summary>
        public static void ShowDemoNew()
        {
            var hardwareSn = "040001011313000008";
            var ecuCheckVer = "FEA-02A";


            bool result = Fetch(hardwareSn, ecuCheckVer);

            System.Console.WriteLine("◆ Icm Flash Request Url : " + RequestUrl);
            System.Console.WriteLine("◆ Icm Flash Response Url : " + ResponseUrl);
            System.Console.WriteLine("◆ Icm Flash Fetch Result : " + (result ? "Succeeded" : "Failed"));

            var urlStruct = IcmFlasher.Values;
            System.Console.WriteLine("■ HardwareSerialNumber : " + urlStruct.HardwareSerialNumber);
            System.Console.WriteLine("■ EcuCheckVersion : " + urlStruct.EcuCheckVersion);
            System.Console.WriteLine(string.Format("■ Status : {0} , {1}",
                urlStruct.Status, (int)urlStruct.Status));

            var CalibrationFilesStr = string.Join("\r\n", urlStruct.CalibrationFiles.Values.ToArray());
            System.Console.WriteLine("■ Calibration Files : " + CalibrationFilesStr);

            var SoftwareFilesStr = string.Join("\r\n", urlStruct.SoftwareFiles.Values.ToArray());
            System.Console.WriteLine("■ SoftwareFiles Files : " + SoftwareFilesStr);
            System.Console.WriteLine(string.Format("■ HasControlPoint : {0}", urlStruct.HasControlPoint));
            System.Console.WriteLine("■ Password : " + (string.IsNullOrEmpty(urlStruct.Password) ? "" : "******"));

            System.Console.WriteLine("■ Engine Code : " + urlStruct.EngineCode);
        }
        

    }
}
