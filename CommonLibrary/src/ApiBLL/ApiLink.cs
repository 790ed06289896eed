/*
 * Wraps single cloud API methods (logout, login, template categories, template lists, single
 * templates and a template file download) and returns the raw JSON text. Each method builds fresh
 * parameter dictionaries and passes them to ApiHelp. Login does not store a session. The template
 * list and item lookups send whatever session ApiHelp holds, and logout clears it. Failures inside
 * ApiHelp come back as "", while the file download lets its own exceptions through.
 */
using CommonLibrary.Comm;
using System.Web;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
namespace CommonLibrary.ApiBLL
{
    public class ApiLink
    {
        #region 退出账户userLoginOut
        /// <summary>
        /// 退出账户userLoginOut
        /// </summary>
        /// <returns></returns>
        public static string userLoginOut()
        {
            // The session goes into the dictionary GetPtApi uses as query parameters, so it is
            // signed with the rest. LoginSession is passed as "", so GetPtApi does not add
            // "session" a second time and throw.
            Dictionary<string, string> PostParam = new Dictionary<string, string>();
            PostParam.Add("session", ApiHelp.MyLoginSession);
            string resultJson = ApiHelp.GetPtApi("user.logout", "", ref PostParam, "");
            // Cleared whatever the server answered, even when the call failed and returned "";
            // MyLoginTime is left as it was.
            ApiHelp.MyLoginSession = "";
            ApiHelp.MyLoginName = "";
            return resultJson;
        }
        #endregion

        #region 用户登陆userLogin
        /// <summary>
        /// 用户登陆userLogin
        /// </summary>
        /// <param name="mobile"></param>
        /// <returns></returns>
        public static string userLogin(string mobile, string password)
        {
            Dictionary<string, string> PostParam = new Dictionary<string, string>();
            Dictionary<string, string> GetParam = new Dictionary<string, string>();
            PostParam.Add("mobile", mobile);
            PostParam.Add("password", password);
            // Only returns the answer; no session is stored from it here, so the caller has to set
            // ApiHelp.MyLoginSession.
            string resultJson = ApiHelp.PostPtApi("user.login", "", ref PostParam, ref GetParam);
            return resultJson;
        }
        #endregion

        #region 单据获取公有的种类getPublicCategory
        /// <summary>
        /// 单据获取公有的种类getPublicCategory
        /// </summary>
        /// <returns></returns>
        public static string getPublicCategory()
        {
            Dictionary<string, string> PostParam = new Dictionary<string, string>();
            Dictionary<string, string> GetParam = new Dictionary<string, string>();
            // No session argument is passed, so the request carries an empty session.
            string resultJson = ApiHelp.PostPtApi("template.classification.get", "", ref PostParam, ref GetParam);
            return resultJson;
        }
        #endregion

        #region 单据获取公有的套打样式列表getPublicTemplateTempletList
        /// <summary>
        /// 单据获取公有的套打样式列表getPublicTemplateTempletList
        /// </summary>
        /// <param name="classId">种类classId</param>
        /// <returns></returns>
        public static string getPublicTemplateTempletList(int classId)
        {
            Dictionary<string, string> PostParam = new Dictionary<string, string>();
            Dictionary<string, string> GetParam = new Dictionary<string, string>();
            PostParam.Add("classification_id", classId.ToString());
            PostParam.Add("is_public", "1");
            PostParam.Add("distinguish", "1");
            // filePath is "", so the empty fileNameKey is never used and this goes out as a plain
            // post.
            string resultJson = ApiHelp.PostPtApi("template.get", "", ref PostParam, ref GetParam, "", "", ApiHelp.myLoginSession);
            return resultJson;
        }
        #endregion

        #region 单据获取公有的套打item列表getPublicTemplateTempletItem
        /// <summary>
        /// 单据获取公有的套打item列表
        /// </summary>
        /// <param name="templateId">模板id</param>
        /// <returns></returns>
        public static string getPublicTemplateTempletItem(string templateId)
        {
            Dictionary<string, string> PostParam = new Dictionary<string, string>();
            Dictionary<string, string> GetParam = new Dictionary<string, string>();
            PostParam.Add("is_public", "1");
            PostParam.Add("template_id", templateId);
            PostParam.Add("t_client_type", "1");
            // Same method as the list call; template_id and t_client_type take the place of
            // classification_id and distinguish to select one template.
            string resultJson = ApiHelp.PostPtApi("template.get", "", ref PostParam, ref GetParam, "", "", ApiHelp.myLoginSession);
            return resultJson;
        }
        #endregion

        #region 下载公有的套打模板文件getPublicTemplateTempletFile
        /// <summary>
        /// Asks for one template with getPublicTemplateTempletItem and downloads the file its
        /// answer names (template_file, under BASEURL + "/statics", as the preview images are) into
        /// folder. Returns the answer; fileName is the downloaded file, unchanged when the answer
        /// names none.
        /// </summary>
        /// <param name="templateId">模板id</param>
        /// <param name="folder">下载目录</param>
        /// <param name="fileName">下载的文件</param>
        /// <returns></returns>
        public static string getPublicTemplateTempletFile(string templateId, string folder, ref string fileName)
        {
            string resultJson = getPublicTemplateTempletItem(templateId);
            // A missing template_file (default "") skips the download and leaves fileName as the
            // caller passed it.
            string file = new ApiDictionary(resultJson).GetDataValue("template_file", "");
            if (file != "")
            {
                // Does nothing if folder already exists.
                Directory.CreateDirectory(folder);
                // Only the last segment of the server path is kept. For example, template_file
                // "/tpl/a/b.xls" is saved as folder\b.xls and fetched from BASEURL +
                // "/statics/tpl/a/b.xls".
                fileName = Path.Combine(folder, Path.GetFileName(file));
                // Exceptions from the download are not caught here and reach the caller; an
                // existing file of that name is overwritten.
                new WebClient().DownloadFile(ApiHelp.BASEURL + "/statics" + file, fileName);
            }
            return resultJson;
        }
        #endregion
    }
}
