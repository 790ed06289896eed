/*
 * Builds signed requests to the cloud router and returns the raw response text. PostPtApi and
 * GetPtApi both resolve the URL from BASEROUTER and fill the caller's GetParam with method,
 * session, timestamp, language, format, sign method, client type and version. They then sign those
 * query parameters and pass everything to LinkHttp. The login session, name and time sit in static
 * fields that ApiLink reads and clears. Any exception in either call is shown in a message box and
 * becomes an empty string, so callers see "" on failure.
 */
using CommonLibrary.Comm;
using System;
using System.Collections.Generic;
using System.Configuration;


namespace CommonLibrary.ApiBLL
{
    public class ApiHelp
    {
        /// <summary>
        /// The cloud address. The appSettings key CloudBaseUrl in the program's .config file points
        /// it at another server; without the key this address is used.
        /// </summary>
        public static string BASEURL = ConfigurationManager.AppSettings["CloudBaseUrl"] ?? "https://app1.docprint.example:8099";
        /// <summary>
        /// Built on each read, so a change to BASEURL at run time is picked up; with urladdress "x"
        /// a request goes to BASEURL + "/router/x".
        /// </summary>
        public static string BASEROUTER { get { return BASEURL + "/router"; } }
        public static string LANGUAGE = "CN";
        public static string CLIENTTYPE = "2"; 
        /// <summary>
        /// Each property and its public field below hold the same value; ApiLink reads
        /// myLoginSession directly and writes through the properties.
        /// </summary>
        public static string MyLoginSession { get { return myLoginSession; } set { myLoginSession = value; } }
        public static string MyLoginTime { get { return myLoginTime; } set { myLoginTime = value; } }
        public static string MyLoginName { get { return myLoginName; } set { myLoginName = value; } }
        public static string myLoginSession = "";
        public static string myLoginName = "";
        public static string myLoginTime = "";
        #region API Post公开方法:单据api请求
        /// <summary>
        /// Post单据api请求
        /// </summary>
        /// <param name="action">api的Method Apps.user.login</param>
        /// <param name="urladdress">api的额外地址</param>
        /// <param name="PostParam">post参数</param>
        /// <param name="GetParam">get参数</param>
        /// <param name="filePath">文件路径</param>
        /// <param name="fileNameKey">文件字段key</param>
        /// <param name="LoginSession">LoginSession</param>
        /// <returns></returns>
        public static string PostPtApi(string action, string urladdress, ref Dictionary<string, string> PostParam, ref Dictionary<string, string> GetParam, string filePath = "", string fileNameKey = "file", string LoginSession = "")
        {
            // GetParam is passed by ref and filled in place, and a null one is replaced by a new
            // dictionary that the caller gets back.
            try
            {

                #region HTTP方式对接

                // An empty urladdress means the bare router path, with no trailing slash.
                string _url = BASEROUTER + (urladdress == "" ? "" : "/" + urladdress);
                if (GetParam == null)
                {
                    GetParam = new Dictionary<string, string>();
                }
                // Add throws on a key that is already present. A GetParam that already holds any
                // of these keys ends in the catch and returns "". One reused from an earlier call,
                // which comes back holding all of them, is such a case.
                if (action != "")
                {
                    GetParam.Add("method", action);
                }
                // Unlike GetPtApi, session is sent here even when it is empty.
                GetParam.Add("session", LoginSession);
                GetParam.Add("timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                GetParam.Add("language", LANGUAGE);
                GetParam.Add("format", "json");
                GetParam.Add("sign_method", "md5");
                GetParam.Add("client_type", CLIENTTYPE);
                GetParam.Add("v", "V1.1.3");

                // The sign covers every parameter added so far and is computed before "sign"
                // itself is added; any key added after this line would go out unsigned.
                string UrlParam = LinkHttp.GetUrlParam(GetParam);
                string sign = TextHelp.ToHex(UrlParam, "utf-8", false);
                sign = TextHelp.Md5(sign);

                GetParam.Add("sign", sign);
                string remoteResult = "";
                // With no filePath only PostParam is posted; otherwise HttpPostData also uploads
                // the file under the field name fileNameKey.
                if (filePath == "")
                {

                    remoteResult = LinkHttp.HttpPost(_url, PostParam, GetParam);
                }
                else
                {
                    remoteResult = LinkHttp.HttpPostData(_url, fileNameKey, filePath, PostParam, GetParam);
                }
                return remoteResult;
                #endregion
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            // Reached only after an exception, so "" is the failure result.
            return "";
        }
        #endregion

        #region API Get公开方法:单据api请求
        /// <summary>
        /// Get单据api请求
        /// </summary>
        /// <param name="action">api的Method Apps.user.login</param>
        /// <param name="urladdress">api的额外地址</param>
        /// <param name="GetParam">get参数</param>
        /// <param name="LoginSession">LoginSession</param>
        /// <returns></returns>
        public static string GetPtApi(string action, string urladdress, ref Dictionary<string, string> GetParam, string LoginSession = "")
        {
            try
            {

                #region HTTP方式对接

                string _url = BASEROUTER + (urladdress == "" ? "" : "/" + urladdress);
                if (GetParam == null)
                {
                    GetParam = new Dictionary<string, string>();
                }
                if (action != "")
                {
                    GetParam.Add("method", action);
                }
                // Here session is left out when LoginSession is empty, which lets a caller put its
                // own session into GetParam without a duplicate key.
                if (LoginSession != "")
                {
                    GetParam.Add("session", LoginSession);
                }
                GetParam.Add("timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                GetParam.Add("language", LANGUAGE);
                GetParam.Add("format", "json");
                GetParam.Add("sign_method", "md5");
                GetParam.Add("client_type", CLIENTTYPE);
                GetParam.Add("v", "1.8");
                string UrlParam = LinkHttp.GetUrlParam(GetParam);
                string sign = TextHelp.ToHex(UrlParam, "utf-8", false);
                sign = TextHelp.Md5(sign);

                GetParam.Add("sign", sign);
                string remoteResult = LinkHttp.HttpGet(_url, GetParam);
                return remoteResult;
                #endregion

            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            return "";
        }
        #endregion

        /// <summary>
        /// Shows a failed call's exception in a message box.
        /// </summary>
        private static void ShowError(Exception ex)
        {
            // Modal, so the failing call does not return "" until the box is dismissed.
            System.Windows.MessageBox.Show(ex.ToString());
        }
    }
}
