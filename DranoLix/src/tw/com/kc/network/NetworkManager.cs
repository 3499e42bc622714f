/*
 * Supplies network helpers in two classes. The static methods of NetworkManager probe connectivity
 * by opening a fixed public web page, download text, read one query parameter from a URL, and find
 * the URI a request finally lands on. WebClientFileDownloader works per instance: DownloadAsync
 * probes connectivity, clears the progress text, starts a stopwatch, checks the remote file with a
 * HEAD request and then starts an asynchronous file download. After that, ProgressChanged updates
 * the speed, percentage and size strings on each event. Completed resets the stopwatch, sets the
 * completed flag unless cancelled, and calls the user callback.
 */
using System.Web;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Diagnostics;
using System.Threading.Tasks;
using System.ComponentModel;

namespace tw.com.kc.network
{
    /// <summary>
    /// 網路管理器
    /// </summary>
    public class NetworkManager
    {

        
        /// <summary>
        /// 同步檢查網路是否在線
        /// </summary>
        public static bool InternetAvailable()
        {
            // Any exception, from a DNS failure to an HTTP error status, counts as offline; the
            // using blocks close the stream and the client even on the early return.
            try
            {
                using (var client = new WebClient())
                using (client.OpenRead("http://www.google.com/"))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 非同步檢查網路是否在線
        /// </summary>
        public async static Task<bool> InternetAvailableAsync()
        {
            try
            {
                // Same probe without blocking the thread; a fault in the awaited task is also
                // caught and gives false.
                using (var client = new WebClient())
                using (await client.OpenReadTaskAsync("http://www.google.com/"))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 同步抓下通訊協定的內容
        /// </summary>
        public static string FetchHttpContents(string getProtocolUrl)
        {
            // Returns null when offline or given an empty URL, but an empty string when the
            // download itself fails, so callers can tell the two apart. The probe runs first, even
            // for an empty URL.
            if (!InternetAvailable() || string.IsNullOrEmpty(getProtocolUrl))
            {
                return null;
            }
            string results = "";
            try
            {
                using (WebClient client = new WebClient())
                {
                    // ServicePointManager.SecurityProtocol is process-wide, so this choice of
                    // protocols also governs every later request in the application.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                    string requstUrl = getProtocolUrl;
                    byte[] data = client.DownloadData(requstUrl);
                    var header = client.ResponseHeaders;
                    // The bytes are decoded as UTF-8, whatever charset the response declares.
                    results = new UTF8Encoding().GetString(data);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                return "";
            }
            return results;
        }

        /// <summary>
        /// 非同步抓下通訊協定的內容
        /// </summary>
        public async static Task<string> FetchHttpContentsAsync(string getProtocolUrl)
        {
            // InternetAvailable here is the blocking probe and runs before the first await, so the
            // caller's thread waits for it.
            if (!InternetAvailable() || string.IsNullOrEmpty(getProtocolUrl))
            {
                return null;
            }
            string results = "";
            try
            {
                using (WebClient client = new WebClient())
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                    string requstUrl = getProtocolUrl;
                    byte[] data = await client.DownloadDataTaskAsync(requstUrl);
                    var header = client.ResponseHeaders;
                    results = new UTF8Encoding().GetString(data);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                return "";
            }
            return results;
        }

        /// <summary>
        /// 分析指定參數名對應的參數數值
        /// </summary>
        /// <param name="url">欲去分析的url字串</param>
        /// <param name="parameterName">欲查詢的參數名稱</param>
        public static string ParseUrl(string url, string parameterName)
        {
            // Empty inputs, and a URL that Uri cannot parse such as a relative one, give an empty
            // string; a parameter missing from the query gives null from Get instead.
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(parameterName))
            {
                return "";
            }

            string parameterValue = "";

            try
            {
                Uri myUri = new Uri(url);
                // For a URL whose query is ?status=3&pwd=a%20b, asking for status gives 3 and pwd
                // gives a b, since ParseQueryString decodes escapes. Repeated keys come back
                // joined by commas.
                parameterValue = HttpUtility.ParseQueryString(myUri.Query).Get(parameterName);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                return "";
            }

            return parameterValue;
        }

        /// <summary>
        /// 同步抓取網站Uri
        /// </summary>
        public static Uri FetchWebsiteUri(string requestUrl)
        {
            if(string.IsNullOrEmpty(requestUrl))
            {
                return null;
            }

            Uri responseUri = null;

            try
            {
                // Sets the same process-wide protocol list as FetchHttpContents before the
                // request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                var request = WebRequest.Create(requestUrl);
                // ResponseUri is the address that finally answered, which differs from requestUrl
                // after an automatic redirect. Disposing the response right after reading it frees
                // the connection.
                using (var response = request.GetResponse())
                    responseUri = response.ResponseUri;
            }
            catch (Exception ex)
            {
                // Any failure, including an HTTP error status that GetResponse raises as an
                // exception, is printed and gives null.
                System.Console.WriteLine(ex.StackTrace);
                System.Console.WriteLine(ex.Message);
                responseUri = null;
            }

            return responseUri;
        }

        /// <summary>
        /// 非同步抓取網站Uri
        /// </summary>
        public static async Task<Uri> FetchWebsiteUriAsync(string requestUrl)
        {
            // Task.Run moves the blocking call onto a thread-pool thread, so the caller can await
            // it.
            return await Task.Run(() => FetchWebsiteUri(requestUrl));
        }

    }

    /// <summary>
    /// 利用 WebClient 類別來實現網路檔案下載功能
    /// </summary>
    public class WebClientFileDownloader
    {

        /// <summary>
        /// Replaced by a new WebClient in DownloadAsync and in GetFileSize, and disposed when each
        /// method's using block ends.
        /// </summary>
        protected WebClient webClient;

        /// <summary>
        /// 表示檔案下載過程中異動的代理方法
        /// </summary>
        public delegate void ProgressChangeDelegate(DownloadProgressChangedEventArgs downloadProgressChangedEventArgs, string speedRateText, string percentageText, string downloadedSizeText);

        /// <summary>
        /// 表示檔案下載過程中正常或異常完成的代理方法
        /// </summary>
        public delegate void AsyncCompletedDelegate(AsyncCompletedEventArgs asyncCompletedEventArgs);

        /// <summary>
        /// 表示欲下載的遠端目標不存在的事件代理
        /// </summary>
        /// <param name="url">遠端目標</param>
        /// <param name="savePath">下載目標儲存在次機的位置</param>
        public delegate void RemoteResourceNotExistDelegate(string url, string savePath);

        /// <summary>
        /// 下載進度更動事件代理物件
        /// </summary>
        public ProgressChangeDelegate ProgressChangeCallback;

        /// <summary>
        /// 下載完成事件代理物件
        /// </summary>
        public AsyncCompletedDelegate AsyncCompletedCallback;

        /// <summary>
        /// 遠端檔案不存在事件代理物件
        /// </summary>
        public RemoteResourceNotExistDelegate RemoteResourceNotExistCallback;

        /// <summary>
        /// Started just before the remote check in DownloadAsync and reset in Completed;
        /// ProgressChanged divides the bytes received by its elapsed time.
        /// </summary>
        protected Stopwatch sw = new Stopwatch();


        private string speedRateText = "";
        private string percentageText = "";
        private string downloadedSizeText = "";
        /// <summary>
        /// Cleared by InitDownload and set true in Completed whenever the transfer was not
        /// cancelled.
        /// </summary>
        protected bool bDownloadCompleted = false;

        /// <summary>
        /// 下載速率
        /// </summary>
        public string SpeedRate
        {
            get { return speedRateText; }
        }

        /// <summary>
        /// 下載進度百分比
        /// </summary>
        public string Percentage
        {
            get { return percentageText; }
        }

        /// <summary>
        /// 已經下載的數據量大小
        /// </summary>
        public string DownloadedSize
        {
            get { return downloadedSizeText; }
        }

        /// <summary>
        /// 表示下載是否已經完成
        /// </summary>
        public bool DownloadCompleted
        {
            get { return bDownloadCompleted; }
        }

        /// <summary>
        /// 表示下載過程中的異狀代碼
        /// </summary>
        public enum WebClineFileDownloaderStatus
        {
            /// <summary>
            /// None is the starting value, meaning no outcome has been decided yet.
            /// </summary>
            None = -1,

            Success = 0,            // 成功
            
            NameResolutionFailure = 1,      // 名稱解析失敗

            ConnectFailure = 2,            // 連線失敗

            UnknownError = 16,              // 未知 Error

            UriParseError = 10001,          // Uri 解析失敗
        }

        /// <summary>
        /// 非同步執行函式庫的檔案下載
        /// </summary>
        /// <param name="url">下載檔案 url</param>
        /// <param name="saveFilePath">檔案儲存在本機的絕對路徑</param>
        /// <returns>若執行回傳成功錯誤碼則表示檔案下載成功, 反之若不是則表示檔案下載失敗</returns>
        public WebClineFileDownloaderStatus DownloadAsync(string url, string saveFilePath)
        {
            WebClineFileDownloaderStatus result = WebClineFileDownloaderStatus.None;

            // A failed probe ends the call with ConnectFailure before any state is reset.
            if (!InternetAvailable())
            {
                result = WebClineFileDownloaderStatus.ConnectFailure;
                return result;
            }

            // Clears the texts and the completed flag before the events of a new transfer can
            // fire.
            InitDownload();

            using (webClient = new WebClient())
            {
                // Handlers go on the fresh client created here, so each download registers them
                // once.
                webClient.DownloadFileCompleted +=
                    new AsyncCompletedEventHandler(Completed);
                webClient.DownloadProgressChanged +=
                    new DownloadProgressChangedEventHandler(ProgressChanged);

                Uri uri = null;

                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    uri = new Uri(url);
                else
                    uri = new Uri("http://" + url);

                sw?.Start();

                try
                {
                    // RemoteFileExists is given the original url, not uri, so a url lacking a
                    // scheme fails there as UriParseError and the download never starts.
                    if (!RemoteFileExists(url, out result))
                    {
                        // 遠端資源不存在
                        if (RemoteResourceNotExistCallback != null)
                        {
                            RemoteResourceNotExistCallback(url, saveFilePath);
                        }

                        return result;
                    }
                    else
                    {
                        // DownloadFileAsync returns as soon as the transfer starts, so Success
                        // means started, not finished; completion arrives later through Completed.
                        webClient.DownloadFileAsync(uri, saveFilePath);
                        result = WebClineFileDownloaderStatus.Success;
                        return result;
                    }

                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    if (result == WebClineFileDownloaderStatus.None)
                    {
                        result = WebClineFileDownloaderStatus.UnknownError;
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// 執行下載前的初始化動作
        /// </summary>
        protected void InitDownload()
        {
            ClearText();
            bDownloadCompleted = false;
        }

        /// <summary>
        /// 清除所有文字訊息
        /// </summary>
        protected void ClearText()
        {
            speedRateText = "";
            percentageText = "";
            downloadedSizeText = "";
        }

        /// <summary>
        /// 檔案下載進度改變的事件處理
        /// </summary>
        protected virtual void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // 下载速度
            speedRateText =
                string.Format("{0} kb/s",
                (e.BytesReceived / 1024d / sw.Elapsed.TotalSeconds).ToString("0.00"));

            // The speed just computed is KiB per second of stopwatch time: 2,097,152 bytes after 4
            // s gives 2048 / 4 = 512.00 kb/s. In double arithmetic, a zero elapsed time gives
            // infinity rather than an exception.
            System.Console.WriteLine(speedRateText);

            // 百分比
            System.Console.WriteLine(e.ProgressPercentage);
            percentageText = e.ProgressPercentage.ToString() + "%";
            System.Console.WriteLine(percentageText);

            // 已经下载的的数据大小 MB's / 总大小 MB's
            downloadedSizeText =
                string.Format("{0} MB's / {1} MB's",
                (e.BytesReceived / 1024d / 1024d).ToString("0.00"),
                (e.TotalBytesToReceive / 1024d / 1024d).ToString("0.00"));

            // The size text just built uses MiB with two decimals, so 2,097,152 of 10,485,760
            // bytes reads 2.00 MB's / 10.00 MB's.
            System.Console.WriteLine(downloadedSizeText);

            if (ProgressChangeCallback != null)
            {
                // The callback receives the same three strings just stored, so it may also read
                // them from the properties.
                ProgressChangeCallback(e, speedRateText, percentageText, downloadedSizeText);
            }
        }

        /// <summary>
        /// 檔案下載集數的事件處理
        /// </summary>
        protected virtual void Completed(object sender, AsyncCompletedEventArgs e)
        {
            // Resetting here makes the next download's speed start from zero elapsed time.
            sw?.Reset();

            if (e.Cancelled)
            {
                System.Console.WriteLine("Download has been canceled.");
            }
            else
            {
                System.Console.WriteLine("Download completed!");
                bDownloadCompleted = true;
            }

            if(AsyncCompletedCallback != null)
            {
                // Called for both cancelled and finished transfers, after the flag is updated.
                AsyncCompletedCallback(e);
            }
        }

  

        /// <summary>
        /// 檢查網路是否在線
        /// </summary>
        public bool InternetAvailable()
        {
            // Instance copy of NetworkManager.InternetAvailable that probes the same page the same
            // way.
            try
            {
                using (var client = new WebClient())
                using (client.OpenRead("http://www.google.com/"))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 檢查遠端檔案是否存在
        /// </summary>
        /// <param name="url">檔案的儲存遠端的 URL</param>
        /// <param name="errorCode">回傳檢查過程中的狀態碼</param>
        /// <returns>true 表示檔案存在; false 表示檔案不存在</returns>
        public bool RemoteFileExists(string url, out WebClineFileDownloaderStatus errorCode)
        {
            try
            {
                // A HEAD request fetches headers only. For a non-HTTP scheme such as ftp, the
                // as-cast yields null and setting Method then throws, which the last catch reports
                // as UnknownError.
                var request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "HEAD";
                var response = request.GetResponse() as HttpWebResponse;
                response.Close();
                errorCode = WebClineFileDownloaderStatus.Success;

                // Only status 200 counts as existing.
                return (response.StatusCode == HttpStatusCode.OK);
            }
            catch (UriFormatException ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                errorCode = WebClineFileDownloaderStatus.UriParseError;
                return false;
            }
            catch (WebException ex)
            {
                System.Console.WriteLine(ex.Status);
                // Every WebException, including an error status such as 404 raised by GetResponse,
                // is reported as NameResolutionFailure.
                errorCode = WebClineFileDownloaderStatus.NameResolutionFailure;
                return false;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.GetType());
                System.Console.WriteLine(ex.StackTrace);
                errorCode = WebClineFileDownloaderStatus.UnknownError;
                return false;
            }
        }

        /// <summary>
        /// 獲取遠端檔案大小
        /// </summary>
        /// <param name="url">換檔遠遠端的 URL</param>
        /// <returns>檔案大小</returns>
        public long GetFileSize(string url)
        {
            // Opens a GET stream only to read the response headers. A missing Content-Length gives
            // null, which Convert.ToInt64 turns into 0, and any error also leaves 0.
            long size = 0;
            try
            {
                // Reuses the webClient field, replacing whatever client it held.
                using (webClient = new WebClient())
                {
                    using (Stream stream = webClient.OpenRead(url))
                    {
                        size = Convert.ToInt64(webClient.ResponseHeaders["Content-Length"]);
                        System.Console.WriteLine(size.ToString() + " Bytes");
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
            }
            return size;
        }

    }
}
