/*
 * Sends HTTP requests and returns the response body read as UTF-8 text. All three senders attach
 * one shared static cookie container to each request. After the response they write the cookies it
 * holds for the URL back under the same address, so a session cookie set by one call goes out with
 * later ones. HttpPost sends a form-encoded body, and HttpPostData sends a multipart body with the
 * fields followed by one file. For https URLs, each sender first installs CheckValidationResult as
 * the process-wide certificate callback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Web;

namespace CommonLibrary.Comm
{
    public class LinkHttp
    {
        /// <summary>
        /// Created on the first read of m_Cookie and kept for the life of the process, so every
        /// request from this class shares the same cookies.
        /// </summary>
        private static CookieContainer _m_Cookie = null;

        public static CookieContainer m_Cookie
        {
            get
            {
                if (_m_Cookie == null)
                {
                    _m_Cookie = new CookieContainer();
                }
                return _m_Cookie;
            }
        }
        public static string GetParamUrl(string url, Dictionary<string, string> param)
        {
            string data = GetUrlParam(param, true);
            if (!string.IsNullOrEmpty(data))
            {
                string[] arr = url.Split('?');
                if (arr.Length > 1)
                {
                    url = url + "&" + data;
                }
                else
                {
                    url = arr[0] + "?" + data;
                }
            }
            return url;
        }

        /// <summary>
        /// Keys are used as given. With encode each value is URL-encoded (the query string and the
        /// form body); without it the value is kept as given (the text ApiHelp signs, which the
        /// server rebuilds from the decoded fields). Pairs follow the dictionary's enumeration
        /// order, so {a:"1", b:"2"} gives "a=1&amp;b=2". A null dictionary gives an empty string.
        /// </summary>
        public static string GetUrlParam(Dictionary<string, string> param, bool encode = false)
        {
            string data = "";
            if (param == null) return data;

            // The first pair gets no separator and each later pair is preceded by "&".
            string separator = "";
            foreach (string key in param.Keys)
            {
                data += separator + key + "=" + (encode ? HttpUtility.UrlEncode(param[key]) : param[key]);
                separator = "&";
            }

            return data;
        }

        /// <summary>
        /// Accepts a server certificate only when the SSL policy check reported no errors. Because
        /// it is set on ServicePointManager, it applies to every later request in the process, not
        /// only to this class's.
        /// </summary>
        public static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

        public static string HttpPost(string url, Dictionary<string, string> PostParam, Dictionary<string, string> GetParam = null)
        {
            // PostParam goes into the body and GetParam onto the URL, and both are URL-encoded.
            string data = GetUrlParam(PostParam, true);
            url = GetParamUrl(url, GetParam);
            if (url.ToLower().IndexOf("https") == 0)
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = m_Cookie;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // ContentLength must be set before GetRequestStream and must match the number of bytes
            // written to the body, so the body is written in UTF-8 too (without a byte order mark).
            request.ContentLength = System.Text.Encoding.UTF8.GetByteCount(data);
            request.UseDefaultCredentials = true;
            // Without this, the request would send an Expect: 100-continue header and wait for the
            // server's interim reply before sending the body.
            request.ServicePoint.Expect100Continue = false;
            Stream stream = request.GetRequestStream();
            StreamWriter sw = new StreamWriter(stream, new UTF8Encoding(false));
            sw.Write(data);
            sw.Flush();
            sw.Close();
            string retstr = "";
            // GetResponse throws WebException for an error status or a failed connection; nothing
            // here catches it, so it reaches the caller.
            using (HttpWebResponse oPosResponse = (HttpWebResponse)request.GetResponse())
            {
                // The container has already taken any cookies the response set. This reads the
                // Cookie header it would send to the URL and stores it back under the same URI.
                string strTmpCookies = request.CookieContainer.GetCookieHeader(new Uri(url));
                m_Cookie.SetCookies(new Uri(url), strTmpCookies);
                using (Stream oPosstream = oPosResponse.GetResponseStream())
                {
                    using (StreamReader oPosstreamreader = new StreamReader(oPosstream, Encoding.GetEncoding("utf-8")))
                    {
                        retstr = oPosstreamreader.ReadToEnd();
                    }
                }
            }
            return retstr;
        }


        public static string HttpGet(string url, Dictionary<string, string> param)
        {
            url = GetParamUrl(url, param);
            if (url.ToLower().IndexOf("https") == 0)
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.ContentType = "text/html;charset=UTF-8";
            request.CookieContainer = m_Cookie;
            // An error status makes GetResponse throw WebException, which reaches the caller.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            string strTmpCookies = request.CookieContainer.GetCookieHeader(new Uri(url));
            m_Cookie.SetCookies(new Uri(url), strTmpCookies);
            Stream myResponseStream = response.GetResponseStream();
            StreamReader myStreamReader = new StreamReader(myResponseStream, System.Text.Encoding.GetEncoding("utf-8"));
            string retString = myStreamReader.ReadToEnd();
            myStreamReader.Close();
            myResponseStream.Close();
            return retString;
        }


        /// <summary>
        /// 文件传输
        /// </summary>
        /// <param name="url"></param>
        /// <param name="fileNameKey"></param>
        /// <param name="filePath"></param>
        public static String HttpPostData(String url, String fileNameKey, String filePath, Dictionary<string, string> PostParam, Dictionary<string, string> GetParam = null)
        {
            // The result stays "" when a step inside the try block fails, because those errors are
            // caught and only logged. A missing or unreadable file throws from the FileStream
            // constructor to the caller.
            string retString = "";
            // The signed query fields go on the URL, as in HttpPost; the router reads the method
            // and the sign from them.
            url = GetParamUrl(url, GetParam);
            // The current tick count in hex serves as the part boundary, so uploads made at
            // different moments get different boundaries.
            String boundary = DateTime.Now.Ticks.ToString("x");
            if (url.ToLower().IndexOf("https") == 0)
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
            }

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(url));
            //设置属性 
            request.Method = "POST";
            // With write buffering off, the body streams straight to the connection, which needs
            // ContentLength set before GetRequestStream; it is computed below. The timeout is
            // 300000 ms, five minutes.
            request.AllowWriteStreamBuffering = false;
            request.Timeout = 300000;
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.UseDefaultCredentials = true;
            request.ServicePoint.Expect100Continue = false;
            request.CookieContainer = m_Cookie;
            FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            //合并数据 
            BinaryReader r = new BinaryReader(fileStream);
            // fileNameKey becomes the form field name, and only the file's name, without its
            // directory, is sent.
            string fileHeaderTemplate = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"{0}\";" + "filename=\"{1}\"\r\nContent-Type:application/octet-stream\r\n\r\n";
            // Each form field goes in its own part before the file part.
            string fileHeader = "";
            if (PostParam != null)
            {
                foreach (string key in PostParam.Keys)
                {
                    // Field values are written as given, with no encoding, and each part ends with
                    // CRLF before the next boundary.
                    fileHeader += "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + key + "\"\r\n\r\n" + PostParam[key] + "\r\n";
                }
            }
            fileHeader += string.Format(fileHeaderTemplate, fileNameKey, Path.GetFileName(filePath));
            // The header, form fields included, is UTF-8 encoded, so a non-ASCII file name or
            // field is counted in bytes, not characters.
            byte[] fileHeaderBytes = Encoding.UTF8.GetBytes(fileHeader);
            // The body is the header bytes, then the raw file, then the closing boundary, and
            // ContentLength is the sum of the three. A 10,000-byte file with a 300-byte header and
            // a 40-byte end gives 10,340.
            byte[] endBytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
            long length = fileStream.Length + fileHeaderBytes.Length + endBytes.Length;
            request.ContentLength = length;

            try
            {
                int bufferSize = 1024 * 4;
                byte[] buffer = new byte[bufferSize];
                long total = 0;
                // The first chunk is read before the request stream opens. The loop writes each
                // chunk and reads the next, and stops when Read returns 0 at the end of the file.
                int size = r.Read(buffer, 0, bufferSize);
                // 写入请求流（POST上传） 
                Stream postStream = request.GetRequestStream();
                postStream.Write(fileHeaderBytes, 0, fileHeaderBytes.Length);
                while (size > 0)
                {
                    postStream.Write(buffer, 0, size);
                    total += size;
                    size = r.Read(buffer, 0, bufferSize);
                }
                postStream.Write(endBytes, 0, endBytes.Length);
                postStream.Close();

                //解析响应流（必须，否则导致请求失败） 
                using (HttpWebResponse oPosResponse = (HttpWebResponse)request.GetResponse())
                {
                    string strTmpCookies = request.CookieContainer.GetCookieHeader(new Uri(url));
                    m_Cookie.SetCookies(new Uri(url), strTmpCookies);
                    Stream myResponseStream = oPosResponse.GetResponseStream();
                    StreamReader myStreamReader = new StreamReader(myResponseStream, Encoding.UTF8);
                    retString = myStreamReader.ReadToEnd();
                    myStreamReader.Close();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("文件传输异常： " + e.Message);
            }
            finally
            {
                // The file stream and its reader are closed whether or not the upload succeeded.
                fileStream.Close();
                r.Close();
            }
            return retString;
        }
    }
}
