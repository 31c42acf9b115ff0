/*
 * Builds a link preview: it downloads a page, reads its title, Open Graph and itemprop meta values
 * and the first icon link that loads, and fetches those images as frozen WPF bitmaps. getUrlInfo
 * runs _statics_getUrlInfo, which uses FetchHtml for the markup, _statics_getAbsUrl to resolve
 * image and icon paths against the page's scheme and host, and _statics_getBitmapFromUrl for each
 * download. The resulting UrlInfo goes to every delegate added through UrlInfoChangedHandler.
 * Network and parse failures are logged rather than thrown, and show up as a null image, an empty
 * string or loaded set to false. isUrl is a separate test of whether text looks like a URL.
 */
using NorvaVan.Properties;
using System;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Web;
using System.Windows.Media.Imaging;
using System.Text.RegularExpressions;
using System.Windows.Interop;

namespace NorvaVan.Utilities
{
    public class UrlUtil
    {
        #region consts
        private static readonly log4net.ILog m_log = log4net.LogManager.GetLogger("UrlUtil");
        #endregion //const

        #region UrlInfo 
        public delegate void UrlInfoChangedDelegate(UrlInfo urlInfo);
        #endregion //UrlInfo

        #region privates
        /// <summary>
        /// Multicast chain of subscribers; it is null until a handler is added, so each call site
        /// checks for null before invoking it.
        /// </summary>
        UrlInfoChangedDelegate m_urlInfoChanged;
        #endregion //privates

        #region statics
        /// <summary>
        /// Buffers the whole response in memory and decodes it as a bitmap; a relative address, a
        /// network error or bytes that are not an image all end in the catch and return null.
        /// </summary>
        private static BitmapImage  _statics_getBitmapFromUrl(string sUrl)
        {
            try
            {
                BitmapImage oBitmap = new BitmapImage();                
                string imageUrl = sUrl;
                int bufferSize = 100;
            
                
                // UriKind.Absolute makes a path such as images/a.png throw here, so relative
                // addresses yield null.
                var webRequest = WebRequest.Create(new Uri(imageUrl, UriKind.Absolute));
                // 100 seconds, the web requests' own default, so a stalled server ends in an
                // exception and null.
                webRequest.Timeout = 100000;
                var ms = new MemoryStream();
                var buffer = new byte[bufferSize];
                // Closing the reader closes the response stream, which frees the connection.
                using (var reader = new BinaryReader(webRequest.GetResponse().GetResponseStream()))
                {
                    // Each read returns at most 100 bytes and 0 marks the end; a 250-byte image
                    // could arrive as reads of 100, 100, 50 and then 0.
                    int count = reader.Read(buffer, 0, bufferSize);
                    while (count > 0)
                    {
                        ms.Write(buffer, 0, count);
                        count = reader.Read(buffer, 0, bufferSize);
                    }
                }

                oBitmap.BeginInit();
                // Writing left the position at the end, so without the rewind the decoder would
                // see no data.
                ms.Seek(0, SeekOrigin.Begin);
                oBitmap.StreamSource = ms;
                oBitmap.EndInit();
                // Freezing makes the bitmap read-only, so a thread other than the one that built
                // it, such as the UI thread, can use it.
                oBitmap.Freeze();
                return oBitmap;
            }
            catch (Exception ex)
            {
                m_log.Debug("_getBitmapFromUrl:"+sUrl);
                m_log.Error("getBitmapFromUrl Exception:"+ex.Message); 
            }
            return null;

        }
      
        /// <summary>
        /// loaded stays true only if the page came back non-empty and parsing threw nothing; fields
        /// the page does not supply keep their defaults.
        /// </summary>
        private static UrlInfo _statics_getUrlInfo(string url, string clip_id)
        {
            //urlファビコン取得
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase) &&
                 !url.StartsWith("http:", StringComparison.OrdinalIgnoreCase) &&
                  !url.StartsWith("https:", StringComparison.OrdinalIgnoreCase))
            {
                url = "http://" + url;
            }
            
            UrlInfo urlInfo = new UrlInfo();
            urlInfo.loaded = true;
            urlInfo.clip_id = clip_id;
            urlInfo.url = url;
            try
            {               
                Uri instUri = new Uri(url, UriKind.RelativeOrAbsolute);
                string domain = instUri.GetLeftPart(UriPartial.Authority);
                string html = UrlUtil.FetchHtml(url);
                if (string.IsNullOrEmpty(html))
                {
                    urlInfo.loaded = false;
                    return urlInfo;
                }
                // Takes the first title element, even across line breaks, and decodes entities; if
                // there is none the value is an empty string, which lets og:title fill it below.
                urlInfo.title = System.Web.HttpUtility.HtmlDecode(Regex.Match(html, @"<title>(?<title>[\s\S]*?)</title>", RegexOptions.IgnoreCase).Groups["title"].Value);
                

                HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(html);

                // meta tagsの解析を行います
                HtmlAgilityPack.HtmlNodeCollection nodes = doc.DocumentNode.SelectNodes(@"/html/head/meta");
                // SelectNodes returns null rather than an empty collection when nothing matches,
                // and this absolute path only finds meta elements that are direct children of
                // head.
                if (nodes != null)
                {
                    // Every meta is tested against every rule and later matches overwrite earlier
                    // ones, so the last og:description, og:site_name or og:type in the document
                    // wins.
                    foreach (HtmlAgilityPack.HtmlNode n in nodes)
                    {
                        // 'property="og:description"'属性をもったタグからは content属性を取得して出力します
                        if (n.Attributes["property"] != null && n.Attributes["content"] != null && n.Attributes["property"].Value == "og:description")
                        {
                            urlInfo.description = n.Attributes["content"].Value;
                        }
                        // Each matching image tag starts its own download, and a later tag's
                        // result, even null, replaces the earlier image.
                        if (n.Attributes["property"] != null && n.Attributes["content"] != null && n.Attributes["property"].Value == "og:image")
                        {
                            urlInfo.image = _statics_getBitmapFromUrl(_statics_getAbsUrl(domain, n.Attributes["content"].Value));
                        }else if (n.Attributes["itemprop"] != null && n.Attributes["content"] != null && n.Attributes["itemprop"].Value == "image")
                        {
                            urlInfo.image = _statics_getBitmapFromUrl(_statics_getAbsUrl(domain, n.Attributes["content"].Value));
                        }
                        // 'property="og:title"'属性をもったタグからは content属性を取得して出力します
                        if (string.IsNullOrEmpty(urlInfo.title) && n.Attributes["property"] != null && n.Attributes["content"] != null && n.Attributes["property"].Value == "og:title")
                        {
                            urlInfo.title = n.Attributes["content"].Value;
                        }

                        if (n.Attributes["rel"] != null && n.Attributes["content"] != null && n.Attributes["rel"].Value == "og:image")
                        {
                            // This value is downloaded as given, without _statics_getAbsUrl, so
                            // only an absolute address can produce an image.
                            urlInfo.image = _statics_getBitmapFromUrl(n.Attributes["content"].Value);
                        }

                        // 'property="og:site_name"'属性をもったタグからは content属性を取得して出力します
                        if (n.Attributes["property"] != null && n.Attributes["content"] != null && n.Attributes["property"].Value == "og:site_name")
                        {
                            urlInfo.site_name = n.Attributes["content"].Value;
                        }

                        // 'property="og:type"'属性をもったタグからは content属性を取得して出力します
                        if (n.Attributes["property"] != null && n.Attributes["content"] != null && n.Attributes["property"].Value == "og:type")
                        {
                            urlInfo.type = n.Attributes["content"].Value;
                        }
                    }
                }

                // link tagsの解析を行います
                HtmlAgilityPack.HtmlNodeCollection linknodes = doc.DocumentNode.SelectNodes(@"//link");
                if (linknodes != null)
                {
                    foreach (HtmlAgilityPack.HtmlNode n in linknodes)
                    {
                        HtmlAgilityPack.HtmlAttributeCollection attrs = n.Attributes;
                        // Only the exact rel values "shortcut icon" and "icon" count; other
                        // casings or values are skipped.
                        string href = null;

                        // relがアイコンのタグからは href属性を取得して出力します
                        if (attrs["rel"] != null && attrs["href"] != null && attrs["rel"].Value == "shortcut icon")
                        {
                            href = attrs["href"].Value;
                        }
                        else if (attrs["rel"] != null && attrs["href"] != null && attrs["rel"].Value == "icon")
                        {
                            href = attrs["href"].Value;
                        }
                        if (href != null)
                        {


                            urlInfo.favIcon = _statics_getBitmapFromUrl(_statics_getAbsUrl(domain,href));
                            // The first icon that downloads and decodes ends the search, while a
                            // failed one leaves favIcon null and the next link is tried.
                            if (urlInfo.favIcon != null)
                            {
                                break;
                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // The partly filled UrlInfo is still returned, marked as not loaded.
                m_log.Error(url + " error:"+ex.Message);
                urlInfo.loaded = false;   
                return urlInfo;
            }
            return urlInfo;
        }
        private static string _statics_getAbsUrl(string host, string url)
        {
            if (url.StartsWith("//"))
            {
                return "https:"+url;
            } else if (url.StartsWith("/"))
            {
                return  host + url;
            }
            // Anything else is returned with HTML entities decoded, such as &amp; becoming &.
            return HttpUtility.HtmlDecode(url);
        }
        /// <summary>
        /// Returns the body of a GET as text, or an empty string when the request, a redirect or
        /// the read fails.
        /// </summary>
        public static string FetchHtml(string url)
        {
            string html = "";
            try
            {
                HttpWebRequest httpWReq =
                    (HttpWebRequest)WebRequest.Create(url);
                httpWReq.UserAgent=("Mozilla/5.0 (Windows NT 6.3; WOW64; Trident/7.0; Touch; rv:11.0) like Gecko");
                httpWReq.Method = "GET";
                // A fresh cookie container per call carries cookies set during redirects to the
                // following hops, without keeping them between calls.
                httpWReq.CookieContainer = new CookieContainer();
                httpWReq.AllowAutoRedirect = true;
                // 応答データを受信するためのStreamを取得
                using (StreamReader sr = new StreamReader(
                    ((System.Net.HttpWebResponse)httpWReq.GetResponse())
                        .GetResponseStream()))
                {
                    // StreamReader decodes as UTF-8 unless the body begins with a byte order mark
                    // for another encoding.
                    html = sr.ReadToEnd();
                }

            }
            catch (Exception ex)
            {
                m_log.Error(string.Format("FetchHtml Exception:{0}",ex.Message));
            }
            return html;
        }
        #endregion //statics

        #region property

        /// <summary>
        /// URL情報変更ハンドラハンドラ
        /// </summary>
        /// <param name="urlInfo">urlInfo</param>
        public UrlInfoChangedDelegate UrlInfoChangedHandler
        {
            get { return m_urlInfoChanged; }
            // The setter adds with += instead of replacing, so each assignment subscribes one more
            // handler and assigning null leaves the existing ones in place.
            set { m_urlInfoChanged += value; }
        }

        #endregion //property


        #region handlers

       System.Func<string, string, UrlInfo> getUrlInfoDelegate = UrlUtil._statics_getUrlInfo;   
       
        /// <summary>
        /// 情報取得終了イベント
        /// </summary>
        /// <param name="ar"></param>
        private void EndGetUrlInformation(IAsyncResult ar)
        {
            // Completes the asynchronous call that ar identifies; urlInfo is null when the
            // delegate field is null.
            UrlInfo urlInfo = getUrlInfoDelegate?.EndInvoke(ar);

            if (m_urlInfoChanged != null)
            {
                m_urlInfoChanged(urlInfo);
            }
        }
        #endregion //async handlers

        #region public

        /// <summary>
        /// URL情報を取得非同期
        /// </summary>
        /// <param name="url">URL</param>
        /// <param name="clip_id">clipid</param>
        public void getUrlInfo(string url,string clip_id)
        {
            // The fetch and every image download run on the calling thread, which blocks until
            // they finish; with no subscriber nothing is fetched.
            if (m_urlInfoChanged != null)
            {
                m_urlInfoChanged(_statics_getUrlInfo(url, clip_id));
            }
        }
        
        /// <summary>
        /// URLかどうか？
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static  Boolean isUrl(String data)
        {
            // A null data throws from Trim before any test.
            Boolean matched = false;
            
            if (data.Trim().Contains(" "))
            {
                return false;
            } 
            Regex reg = new Regex(@"(http|ftp|https)?(://[-_.!~*\'()a-zA-Z0-9;/?:@&=+$,%#]+)(.+?)",
                       RegexOptions.IgnoreCase | RegexOptions.Compiled);
            matched = reg.IsMatch(data);
            if (matched)
            {
                try
                {
                    if (!data.ToLower().StartsWith("http://") && !data.ToLower().StartsWith("https://"))
                    {
                        data = "http://" + data;
                    }
                    // Building the Uri is the validation; the object is discarded, and only an
                    // exception here turns the result to false.
                    Uri t = new Uri(data, UriKind.RelativeOrAbsolute);
                }catch (Exception e)
                {
                    m_log.Error(string.Format("URL isn't valid exception:{0}", e.Message));
                    return false;
                }

           
            }

            return matched;
        }
        #endregion //public
    }


}
