/*
 * Wraps HTTP access to a remote web API. A WebAPI instance keeps a base URI, a port and a session
 * ID, and builds links or requests from them. On first real use, Init probes the server, and when
 * the server answers with a Location header, it moves the base URI and port to that origin for all
 * later calls. Get and Post build the core API URL with escaped key/value arguments and a session
 * cookie. The string and typed helpers then read the response or deserialize it as JSON. File
 * helpers download through the server or a sync proxy route, and WebAPIResponse converts a reply
 * between stream, string, bytes and JSON.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data.Common;
using System.Data.SqlClient;
using NetworkLayer;
using IOLicence;
using logger;
using TemplateObjet;
using Microsoft.Win32;
using System.Windows.Forms;

namespace RepClient
{
    /// <summary>
    /// Carries no message or data; only its type tells it apart from other exceptions.
    /// </summary>
    public class RepCaisseBindException : System.Exception
    {

        public RepCaisseBindException()
        {
        }
    }

    public class WebAPI
    {
        /// <summary>
        /// Root of the sync proxy routes; TryDownloadFileWithSyncProxy appends the licence ID,
        /// service port and file route to it.
        /// </summary>
        public const string PROXY_SYNC_URL = "https://proxysync.example:4443";
        /// <summary>
        /// _OrgPort and _OrgHost keep the host and port exactly as passed to the constructor: not
        /// bracketed, and not changed by Init. CreateURIsWebApp reads them.
        /// </summary>
        private int _OrgPort;
        private string _OrgHost = "";

        /// <summary>
        /// With a null host nothing is set and _WebServiceURI stays null. CreateURI then returns
        /// about:blank, GetHttpClient returns null, and the request and download helpers throw
        /// FileNotFoundException. sessionID may be null; it only becomes a query parameter or token
        /// when it is non-empty.
        /// </summary>
        public WebAPI(string host, int port, string sessionID = null)
        {
            if (host != null)
            {
                string theHost = host;
                System.Net.IPAddress ip;
                if (System.Net.IPAddress.TryParse(theHost, out ip) && ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                    theHost = "[" + theHost + "]";

                _WebServiceURI = "http://" + theHost + ":" + port.ToString();
                _ServicePort = port;
                _SessionID = sessionID;
                _OrgHost = host;
                _OrgPort = port;
            }

        }

        /// <summary>
        /// Runs at most once per instance, lazily from UpdateSessionId or GetHttpClient. _Inited is
        /// set even when there is no URI, so the probe is never retried.
        /// </summary>
        private void Init()
        {
            if (_WebServiceURI != null)
            {
                // Test si on n'est pas sur un port TLS; en cas de redirection (302), on met à jour le serveur utilisé
                var client = new NetworkLayer.Utilitaires.HttpClient()
                {
                    BaseAddress = _WebServiceURI,
                    AllowAutoRedirect = false
                };
                // Redirects are disabled so that the Location header of a redirect reply stays
                // readable instead of being followed.
                client.DownloadString("/core/api/ACL.SSL?onlyIfUnsecure=true");
                var locWebserviceUrl = client.ResponseHeaders.Get("location");
                if (locWebserviceUrl != null)
                {
                    var wsuri = new Uri(locWebserviceUrl);
                    // Only the scheme, host and port of the redirect target are kept; its path and
                    // query are dropped, so every later URL is built on the new origin.
                    _WebServiceURI = wsuri.Scheme + "://" + wsuri.Host + ":" + wsuri.Port.ToString();
                    _ServicePort = wsuri.Port;
                }

            }
            _Inited = true;
        }

        /// <summary>
        /// Init runs first so the base URI is settled before the session changes.
        /// </summary>
        public void UpdateSessionId(string newSessionId)
        {
            if (!_Inited)
                Init();

            _SessionID = newSessionId;
        }

        /// <summary>
        /// Does not call Init, so before the first GetHttpClient or UpdateSessionId it uses the
        /// constructor's URI. The session is added as sessionId and joined with &amp; when path
        /// already has a query: "/x?a=1" becomes "/x?a=1&amp;sessionId=S", while "/x" becomes
        /// "/x?sessionId=S".
        /// </summary>
        public Uri CreateURI(string path = "/")
        {
            if (_WebServiceURI == null)
                return new Uri("about:blank", UriKind.Absolute);

            var session = _SessionID;
            if (session != null && session != "")
                if (path.Contains("?"))
                    return new Uri(_WebServiceURI + path + "&sessionId=" + session);
                else
                    return new Uri(_WebServiceURI + path + "?sessionId=" + session);
            return new Uri(_WebServiceURI + path);
        }
        /// <summary>
        /// Adds the session as token. When path has no query, the token goes after "/#?", that is,
        /// into the fragment, which browsers do not send to the server. With no session the result
        /// is about:blank.
        /// </summary>
        public Uri CreateURIWebApp(string path = "/")
        {
            var session = _SessionID;
            {
                if (session != null && session != "")
                    if (path.Contains("?"))
                        return new Uri(_WebServiceURI + path + "&token=" + session);
                    else
                        return new Uri(_WebServiceURI + path + "/#?token=" + session);
                return new Uri("about:blank");
            }
        }

        public Uri CreateURIsWebApp(string path = "/")
        {
            var session = _SessionID;
            {
                if (session != null && session != "")
                    if (path.Contains("?"))
                        return new Uri("https://" + _OrgHost + ":" + (_OrgPort + 443) + path + "&token=" + session);
                    else
                        return new Uri("https://" + _OrgHost + ":" + (_OrgPort + 443) + path + "/#?token=" + session);
                return new Uri("about:blank");
            }
        }

        /// <summary>
        /// Each call returns a new client that carries the current base URI and session. It returns
        /// null only when no host was given.
        /// </summary>
        public NetworkLayer.Utilitaires.HttpClient GetHttpClient()
        {
            if (_WebServiceURI == null)
                return null;

            if (!_Inited)
                Init();
            return new NetworkLayer.Utilitaires.HttpClient()
            {
                BaseAddress = _WebServiceURI,
                PolarisSessionID = _SessionID
            };
        }

        /// <summary>
        /// args is a flat key, value, key, value list, and an odd count throws ArgumentException.
        /// Each pair is written as "&amp;key=value" with both sides percent-escaped: {"file","a b"}
        /// appends "&amp;file=a%20b".
        /// </summary>
        internal static void AppendURIWithArgs(StringBuilder uri, string[] args)
        {
            if (args.Length % 2 == 1)
                throw new System.ArgumentException("les arguments pour les WebAPI doivent toujours être spécifié sous la suite clé, valeur", "args");

            for (int i = 0; i < args.Length; i += 2)
            {
                uri.Append("&");
                uri.Append(Uri.EscapeDataString(args[i]));
                uri.Append("=");
                uri.Append(Uri.EscapeDataString(args[i + 1]));
            }
        }

        /// <summary>
        /// Flattens a collection into the key/value layout that AppendURIWithArgs expects. A key
        /// with several values yields them comma-joined, as the indexer returns them.
        /// </summary>
        public static string[] ToArgs(System.Collections.Specialized.NameValueCollection collection)
        {
            List<string> result = new List<string>();
            foreach (string key in collection.AllKeys)
            {
                result.Add(key);
                result.Add(collection[key]);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Reads the whole POST reply as text, then disposes the response.
        /// </summary>
        public string PostString(ProgressTraitment apiTraitment, string apiName, Stream data, params string[] args)
        {
            using (var wRequest = Post(apiTraitment, apiName, data, args))
            using (var stream = wRequest.GetResponseStream())
            using (var streamReader = new StreamReader(stream))
                return streamReader.ReadToEnd();
        }

        /// <summary>
        /// Works like the GET variant below, but sends data as the POST body.
        /// </summary>
        public TypeObject Get<TypeObject>(ProgressTraitment apiTraitment, string apiName, Stream data, params string[] args)
        {
            var jsreader = new Newtonsoft.Json.JsonSerializer()
            {
                DateFormatHandling = Newtonsoft.Json.DateFormatHandling.MicrosoftDateFormat,
                DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include
            };
            // output=json is joined with & or ? depending on whether apiName already has a query;
            // "X" becomes "X?output=json".
            using (var streamResponse = Post(apiTraitment, apiName + (apiName.Contains("?") ? "&" : "?") + "output=json", data, args))
            using (var stream = streamResponse.GetResponseStream())
            using (var reader = new StreamReader(stream))
                return jsreader.Deserialize<TypeObject>(new Newtonsoft.Json.JsonTextReader(reader));
        }

        /// <summary>
        /// The caller owns the returned response and must dispose it. The data stream is copied
        /// from its current position into the request body before the reply is awaited.
        /// </summary>
        public System.Net.HttpWebResponse Post(ProgressTraitment apiTraitment, string apiName, Stream data, params string[] args)
        {
            var wc = GetHttpClient();
            if (wc is null)
                throw new FileNotFoundException("Non connecté !");

            StringBuilder uri = new StringBuilder();
            uri.Append(wc.BaseAddress.Substring(0, wc.BaseAddress.Length - 1));
            // Names without a leading slash are taken as core API methods; a name starting with /
            // is used as a full path.
            if (!apiName.StartsWith("/"))
                uri.Append("/core/api/");
            uri.Append(apiName);

            if (args != null && args.Length > 0)
            {
                // apiName may carry its own query; only when it has none is ? added before the
                // arguments.
                if (!apiName.Contains("?"))
                    uri.Append("?");
                AppendURIWithArgs(uri, args);
            }
            var httpRequest = System.Net.HttpWebRequest.CreateHttp(uri.ToString());
            httpRequest.Method = "POST";
            httpRequest.KeepAlive = true;
            httpRequest.ContinueTimeout = 0;
            // Here the session travels as a SESSION_ID cookie, not as the query parameter
            // CreateURI uses.
            httpRequest.Headers["Cookie"] = "SESSION_ID=" + _SessionID;
            httpRequest.UserAgent = "Polaris legacy api getter v1";
            httpRequest.Accept = "application/json";
            // POST does not follow redirects, while Get below does.
            httpRequest.AllowAutoRedirect = false;
            // Turning off Expect: 100-continue sends the body at once instead of waiting for an
            // interim reply.
            httpRequest.ServicePoint.Expect100Continue = false;
            using (var inStream = httpRequest.GetRequestStream())
                data.CopyTo(inStream);
            // A non-success status surfaces as a WebException from GetResponse rather than as a
            // returned response.
            return httpRequest.GetResponse() as System.Net.HttpWebResponse;
        }

        /// <summary>
        /// Reads the whole GET reply as text, then disposes the response.
        /// </summary>
        public string GetString(ProgressTraitment apiTraitment, string apiName, params string[] args)
        {
            using (var wRequest = Get(apiTraitment, apiName, args))
            using (var stream = wRequest.GetResponseStream())
            using (var streamReader = new StreamReader(stream))
                return streamReader.ReadToEnd();
        }

        public TypeObject Get<TypeObject>(ProgressTraitment apiTraitment, string apiName, params string[] args)
        {
            var jsreader = new Newtonsoft.Json.JsonSerializer()
            {
                DateFormatHandling = Newtonsoft.Json.DateFormatHandling.MicrosoftDateFormat,
                DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include
            };
            using (var streamResponse = Get(apiTraitment, apiName + (apiName.Contains("?") ? "&" : "?") + "output=json", args))
            using (var stream = streamResponse.GetResponseStream())
            using (var reader = new StreamReader(stream))
                return jsreader.Deserialize<TypeObject>(new Newtonsoft.Json.JsonTextReader(reader));
        }

        /// <summary>
        /// Builds the URL the same way as Post but sends no body; the caller disposes the returned
        /// response.
        /// </summary>
        public System.Net.HttpWebResponse Get(ProgressTraitment apiTraitment, string apiName, params string[] args)
        {
            var wc = GetHttpClient();
            if (wc is null)
                throw new FileNotFoundException("Non connecté !");
            StringBuilder uri = new StringBuilder();
            uri.Append(wc.BaseAddress.Substring(0, wc.BaseAddress.Length - 1));
            if (!apiName.StartsWith("/"))
                uri.Append("/core/api/");
            uri.Append(apiName);

            if (args != null && args.Length > 0)
            {
                if (!apiName.Contains("?"))
                    uri.Append("?");
                AppendURIWithArgs(uri, args);
            }
            var httpRequest = System.Net.HttpWebRequest.CreateHttp(uri.ToString());
            httpRequest.Method = "GET";
            httpRequest.KeepAlive = true;

            httpRequest.Headers["Cookie"] = "SESSION_ID=" + _SessionID;
            httpRequest.ContinueTimeout = 0;

            httpRequest.UserAgent = "Polaris legacy api getter v1";
            httpRequest.Accept = "application/json";
            httpRequest.AllowAutoRedirect = true;
            httpRequest.ServicePoint.Expect100Continue = false;
            return httpRequest.GetResponse() as System.Net.HttpWebResponse;
        }

        /// <summary>
        /// Passes url unchanged to the client's DownloadFile and returns its string result.
        /// </summary>
        public string DirectDownloadFile(ProgressTraitment downloadTraitment, string url, string destinationFilename = null, bool resume = true, int maxRetries = 10)
        {
            var wc = GetHttpClient();
            if (wc is null)
                throw new FileNotFoundException("Non connecté !");
            return wc.DownloadFile(downloadTraitment, url, destinationFilename, resume, maxRetries);
        }

        /// <summary>
        /// Returns null when the proxy answers 503 Service Unavailable. Every other WebException is
        /// rethrown, and other exception types are not caught.
        /// </summary>
        public NetworkLayer.Utilitaires.HttpClient.DownloadedFile TryDownloadFileWithSyncProxy(ProgressTraitment downloadTraitment, IOLicence.IOLicence licence, string serverFilePath, string outPath = null, bool resume = true, int maxRetries = 10)
        {
            var wc = GetHttpClient();
            if (wc is null)
                throw new FileNotFoundException("Non connecté !");

            try
            {
                var url = new Uri(_WebServiceURI);

                // Backslashes become slashes before the test below. A path starting with / is used
                // as a route; any other path is wrapped in Files.Download, so "dir\a.txt" gives
                // ".../{LicenceID}/{port}/core/api/Files.Download?file=dir%2Fa.txt".
                string filePath = serverFilePath.Replace("\\", "/");
                filePath = PROXY_SYNC_URL + "/" + licence.LicenceID + "/" + _ServicePort + (filePath.Substring(0, 1) == "/" ? filePath : "/core/api/Files.Download?file=" + Uri.EscapeDataString(filePath));
                return wc.Download(downloadTraitment, filePath, outPath, resume, maxRetries);
            }
            catch (System.Net.WebException Exp)
            {
                // Répondre null si un service sync proxy est présent, mais que le poste à la licence est absent
                var errorResponse = Exp.Response as System.Net.HttpWebResponse;
                if (errorResponse != null && errorResponse.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable)
                    return null;
                throw;
            }

        }
        /// <summary>
        /// Unlike the proxy variant, the path is escaped as given, with no slash conversion.
        /// </summary>
        public NetworkLayer.Utilitaires.HttpClient.DownloadedFile DownloadFile(ProgressTraitment downloadTraitment, string serverFilePath, string outPath = null, bool resume = true, int maxRetries = 10)
        {
            var wc = GetHttpClient();
            if (wc is null)
                throw new FileNotFoundException("Non connecté !");

            return wc.Download(downloadTraitment, "/core/api/Files.Download?file=" + Uri.EscapeDataString(serverFilePath), outPath, resume, maxRetries);
        }

        /// <summary>
        /// Permet de supprimer un fichier du serveur
        /// </summary>
        public void DeleteFile(ProgressTraitment traitment, string serverFilePath)
        {
            if ((serverFilePath is null) || serverFilePath == "")
                throw new FileNotFoundException("Aucun nom de fichier fourni !");

            // Only success matters: the response is closed unread, and an error status throws from
            // Get.
            Get(traitment, "Files.Delete", "file", serverFilePath).Close();
        }


        private string _WebServiceURI;
        public string WebServiceURI
        {
            get
            {
                return _WebServiceURI;
            }
        }
        private int _ServicePort;
        private string _SessionID;
        public string SessionID
        {
            get
            {
                return _SessionID;
            }
        }
        /// <summary>
        /// False until Init has run; it guards the one-time redirect probe.
        /// </summary>
        private bool _Inited;
        private string _CertificateFingerPrint;
        public string CertificateFingerPrint
        {
            get
            {
                return _CertificateFingerPrint;
            }
        }
        /// <summary>
        /// Holds a reply as a stream, a string or both, converting between them on demand and
        /// caching the result.
        /// </summary>
        public class WebAPIResponse
        {
            private Stream _ResponseStream;
            private string _ResponseString;
            private System.Net.WebHeaderCollection _ResponseHeaders;
            public Stream ResponseStream
            {
                get
                {
                    // The stream is built from the string once and then cached, so every later
                    // caller shares the same stream position.
                    if (_ResponseStream is null && !(_ResponseString is null))
                    {
                        MemoryStream memStream = new MemoryStream();
                        // The writer is disposed so that it flushes, and memStream is seeked right
                        // after, so the wrapper must leave memStream open.
                        using (var sWriter = new StreamWriter(new NetworkLayer.Utilitaires.NonClosingStream(memStream)))
                            sWriter.Write(_ResponseString);
                        memStream.Seek(0, SeekOrigin.Begin);
                        _ResponseStream = memStream;
                    }
                    return _ResponseStream;
                }
            }

            public string ResponseString
            {
                get
                {
                    // The stream is read to its end once; later calls return the cached string.
                    if (_ResponseString is null && !(_ResponseStream is null))
                    {
                        using (var sReader = new StreamReader(_ResponseStream))
                            _ResponseString = sReader.ReadToEnd();
                        // The reader closed the stream: ResponseStream rebuilds it from the string.
                        _ResponseStream = null;
                    }
                    return _ResponseString;
                }
            }
            public System.Net.WebHeaderCollection ResponseHeaders
            {
                get
                {
                    return _ResponseHeaders;
                }
            }

            /// <summary>
            /// Copies from the stream's current position, so it returns the whole body only if the
            /// stream has not already been read.
            /// </summary>
            public byte[] ConvertToByteArray()
            {
                using (MemoryStream memStream = new MemoryStream())
                {
                    this.ResponseStream.CopyTo(memStream);
                    memStream.Seek(0, SeekOrigin.Begin);
                    return memStream.ToArray();
                }
            }

            /// <summary>
            /// Uses the same serializer settings as WebAPI.Get and reads from the shared
            /// ResponseStream.
            /// </summary>
            public TypeObject ToJson<TypeObject>()
            {
                return new Newtonsoft.Json.JsonSerializer()
                {
                    DateFormatHandling = Newtonsoft.Json.DateFormatHandling.MicrosoftDateFormat,
                    DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Include
                }.Deserialize<TypeObject>(new Newtonsoft.Json.JsonTextReader(new StreamReader(ResponseStream)));
            }

            internal WebAPIResponse(Stream responseStream, string responseString, System.Net.WebHeaderCollection responseHeaders)
            {
                _ResponseStream = responseStream;
                _ResponseString = responseString;
                _ResponseHeaders = responseHeaders;
            }
        }

    }
}
