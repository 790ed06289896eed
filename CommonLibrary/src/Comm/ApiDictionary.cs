/*
 * Reads values out of JSON responses that JavaScriptSerializer has turned into nested
 * Dictionary<string, object> trees. ApiDictionary keeps the raw text, parses it on the first read
 * of JsonObj, and passes the tree to the static ApiDictionaryHelp methods. Those methods walk
 * slash-separated key paths and fall back to a caller's default when a value is missing or
 * unreadable. GetCode checks the "code" field against a shared message table parsed once from
 * errCodeStr, and GetDataValue looks up paths under the top-level "data" object.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace CommonLibrary.Comm
{
    public class ApiDictionaryHelp
    {
        /// <summary>
        /// Returns obj itself when it already is a Dictionary&lt;string, object&gt;, such as a
        /// nested object taken from the tree, and null for anything else, null included.
        /// </summary>
        public static Dictionary<string, object> GetDicTionary(object obj)
        {
            if (obj is Dictionary<string, object>)
            {
                try
                {
                    return (Dictionary<string, object>)obj;
                }
                catch
                {
                    throw new Exception("GetStr json error");
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the value with a plain cast, so a boxed value needs its exact type: an int stored
        /// by the parser and read as long throws, and the failure surfaces as a generic Exception.
        /// A null dictionary or a missing key gives defaultValue.
        /// </summary>
        public static T GetDicTionaryValue<T>(Dictionary<string, object> dic, string key, T defaultValue = default(T))
        {
            if (dic != null && dic.ContainsKey(key))
            {
                try
                {
                    return (T)dic[key];
                }
                catch
                {
                    throw new Exception("GetStr json error");
                }
            }
            return defaultValue;
        }



        /// <summary>
        /// keyPath is split before the try block, so it must not be null. Any failure inside the
        /// walk is caught and logged, and defaultValue is then returned; a null JsonObj also yields
        /// defaultValue.
        /// </summary>
        public static T GetValue<T>(string keyPath, Dictionary<string, object> JsonObj, T defaultValue = default(T))
        {
            T value = default(T);
            bool isErr = false;
            string[] segments = keyPath.Split('/');
            if (JsonObj != null)
            {
                try
                {
                    Dictionary<string, object> node = JsonObj;
                    object found = null;
                    int i = 0;
                    // Walks one level per segment: for "data/user/id" on
                    // {"data":{"user":{"id":5}}}, the first two segments step into the nested
                    // dictionaries and the third reads 5. A missing intermediate key throws, and
                    // so does a cast on a value that is not a dictionary; both are caught below.
                    foreach (string segment in segments)
                    {
                        // The last segment is read here. If it is missing, found stays null
                        // and the lookup fails below.
                        if (segments.Length == ++i)
                        {
                            if (node.ContainsKey(segment))
                            {
                                found = node[segment];
                            }
                            break;
                        }

                        if (node.ContainsKey(segment))
                        {
                            if (node != null)
                            {
                                node = (Dictionary<string, object>)node[segment];
                                continue;
                            }
                        }
                        throw new Exception("GetStr json error");
                    }

                    if (found != null)
                    {
                        // A value already of type T, such as 5 read as int, is returned as is; 5
                        // read as string goes through Conversion.ConvertType.
                        if (found is T)
                        {
                            return (T)found;
                        }
                        else
                        {
                            return Conversion.ConvertType<T>(found);
                        }
                    }
                    else
                    {
                        throw new Exception("GetStr object type or no have error");
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                    isErr = true;
                }
            }
            // Whichever path leads here, the result equals defaultValue, because otherwise value
            // already holds default(T), which then equals defaultValue.
            if (isErr || defaultValue == null || !defaultValue.Equals(default(T)))
            {
                value = defaultValue;
            }
            return value;
        }
    }

    /// <summary>
    /// http 请求返回数据解析类
    /// </summary>
    public class ApiDictionary
    {
        /// <summary>
        /// Entries have the form code:message and are separated by '#'; ErrObj parses them.
        /// </summary>
        protected static string errCodeStr = "-1:非法参数.#0:成功#-2:服务器异常#-3:签名错误#-4:时间不正确#-5:语言不正确#-6 :未登录或登录过期#-7:登录失败#-8:验证码失效#-9:图片不存在#-10:用户名已存在#-11:邮箱已存在#-12:手机号已存在#-13:验证码错误#-14:私有模板数超过数量#-15:用户名不存在#-16:用户被锁定#-17:用户已作废#-18:密码错误#-19:两次密码不一样#";

        /// <summary>
        /// Shared by all instances and filled on the first read of ErrObj.
        /// </summary>
        protected static Dictionary<int, string> errObj = null;

        protected string json = "";

        protected Dictionary<string, object> jsonObj = null;

        public static Dictionary<int, string> ErrObj
        {
            get
            {
                if (errObj == null)
                {
                    errObj = new Dictionary<int, string>();
                    // The trailing '#' leaves an empty last entry, which the two-part check skips.
                    // A code for which Conversion.ToInt returns the fallback -100000 is skipped
                    // too.
                    string[] errAr = errCodeStr.Split('#');
                    foreach (string onemsg in errAr)
                    {
                        string[] errOne = onemsg.Split(':');
                        if (errOne.Length != 2)
                        {
                            continue;
                        }
                        int key = Conversion.ToInt(errOne[0], -100000);
                        string msg = Conversion.ToString(errOne[1], "");
                        if (key == -100000)
                        {
                            continue;
                        }
                        errObj.Add(key, msg);
                    }
                }

                return errObj;
            }
        }

        public ApiDictionary(string _json)
        {
            json = _json;
        }

        public Dictionary<string, object> JsonObj
        {
            get
            {
                // If parsing fails, the error is logged and jsonObj stays null, so the next read
                // tries again and lookups meanwhile return their defaults.
                if (jsonObj == null)
                {
                    try
                    {
                        JavaScriptSerializer jss = new JavaScriptSerializer();
                        jsonObj = jss.Deserialize<Dictionary<string, object>>(json);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.ToString());
                    }
                }
                return jsonObj;
            }
        }

        /// <summary>
        /// 获取返回代码
        /// </summary>
        /// <returns>获取返回描述</returns>
        public bool GetCode(ref string desc)
        {
            // -100000 marks a missing or unreadable "code" field. A known code takes its text from
            // ErrObj, and only code 0 returns true: for {"code":-3}, desc gets the table's text
            // for -3 and the result is false. An unknown code such as 7 takes desc from the
            // response's own "desc" field.
            int errValue = -100000;
            int errKey = this.GetValue("code", errValue);
            if (errKey == errValue)
            {
                desc = "数据错误#v#";
                return false;
            }
            if (ErrObj != null && ErrObj.ContainsKey(errKey))
            {
                desc = ErrObj[errKey].ToString();

                if (errKey == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                desc = this.GetValue("desc", "");
                return false;
            }
        }

        public Dictionary<string, object> GetDicTionary(object obj)
        {
            return ApiDictionaryHelp.GetDicTionary(obj);
        }

        
        public T GetDicTionaryValue<T>(Dictionary<string, object> dic, string key, T defaultValue = default(T))
        {
            return ApiDictionaryHelp.GetDicTionaryValue(dic, key, defaultValue);
        }

        /// <summary>
        /// 获取data中的一个值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="keyPath"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public T GetDataValue<T>(string keyPath, T defaultValue = default(T))
        {
            // A blank keyPath reads the "data" object itself, and "user/id" becomes
            // "data/user/id". keyPath must not be null, because Trim is called on it.
            string path = keyPath.Trim() == "" ? "data" : "data" + "/" + keyPath;
            return this.GetValue<T>(path, defaultValue);
        }

        public T GetValue<T>(string keyPath, T defaultValue = default(T))
        {
            return ApiDictionaryHelp.GetValue<T>(keyPath, JsonObj, defaultValue);
        }
    }
}
