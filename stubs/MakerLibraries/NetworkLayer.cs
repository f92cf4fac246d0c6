// Stand-in for the maker's NetworkLayer library (HTTP client on WebClient, network URLs), which
// no registry serves: only the members that the project calls.
using System;
using System.IO;
using System.Net;
using System.Net.Mime;
using TemplateObjet;

namespace NetworkLayer.Utilitaires
{
    /// <summary>A network address "protocol://host:port/path", saved in XML settings.</summary>
    [Serializable]
    public class VNWURL
    {
        public string Protocol = "";
        public string Host = "";
        public ushort Port;
        public string Path = "";

        /// <summary>"host:port/path", IPv6 hosts in brackets, with "protocol://" in front when asked.</summary>
        public string ToString(bool withProtocol)
        {
            string host = Host.Contains(":") ? "[" + Host + "]" : Host;
            string text = host + (Port != 0 ? ":" + Port : "") + Path;
            if (!withProtocol)
                return Host == "" ? "" : text;
            return Protocol + "://" + text;
        }

        public override string ToString()
        {
            return ToString(true);
        }

        public static VNWURL FromString(string url)
        {
            var result = new VNWURL();
            int sep = url.IndexOf("://", StringComparison.Ordinal);
            if (sep >= 0)
            {
                result.Protocol = url.Substring(0, sep);
                url = url.Substring(sep + 3);
            }
            int slash = url.IndexOf('/');
            if (slash >= 0)
            {
                result.Path = url.Substring(slash);
                url = url.Substring(0, slash);
            }
            int close = url.LastIndexOf(']');
            int colon = url.LastIndexOf(':');
            if (colon > close && (close >= 0 || url.IndexOf(':') == colon))
            {
                result.Port = ushort.Parse(url.Substring(colon + 1));
                url = url.Substring(0, colon);
            }
            result.Host = url.Trim('[', ']');
            return result;
        }

        public VNWURL Clone()
        {
            return (VNWURL)MemberwiseClone();
        }
    }

    /// <summary>Leaves the wrapped stream open when it is closed itself.</summary>
    public class NonClosingStream : Stream
    {
        private readonly Stream _Inner;

        public NonClosingStream(Stream inner)
        {
            _Inner = inner;
        }

        public override bool CanRead => _Inner.CanRead;
        public override bool CanSeek => _Inner.CanSeek;
        public override bool CanWrite => _Inner.CanWrite;
        public override long Length => _Inner.Length;
        public override long Position { get => _Inner.Position; set => _Inner.Position = value; }
        public override void Flush() => _Inner.Flush();
        public override int Read(byte[] buffer, int offset, int count) => _Inner.Read(buffer, offset, count);
        public override long Seek(long offset, SeekOrigin origin) => _Inner.Seek(offset, origin);
        public override void SetLength(long value) => _Inner.SetLength(value);
        public override void Write(byte[] buffer, int offset, int count) => _Inner.Write(buffer, offset, count);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _Inner.Flush();
        }
    }

    /// <summary>A WebClient on a base address, sending the session id as the SESSION_ID cookie.</summary>
    public class HttpClient : WebClient
    {
        public class DownloadedFile
        {
            public string Path;
        }

        public bool AllowAutoRedirect = true;
        public string PolarisSessionID;

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = (HttpWebRequest)base.GetWebRequest(address);
            request.AllowAutoRedirect = AllowAutoRedirect;
            if (!string.IsNullOrEmpty(PolarisSessionID))
                request.Headers[HttpRequestHeader.Cookie] = "SESSION_ID=" + PolarisSessionID;
            return request;
        }

        private Uri Resolve(string url)
        {
            return string.IsNullOrEmpty(BaseAddress) ? new Uri(url) : new Uri(new Uri(BaseAddress), url);
        }

        /// <summary>A request for a path under the base address (or an absolute URL).</summary>
        public HttpWebRequest GetWebRequest(string path)
        {
            return (HttpWebRequest)GetWebRequest(Resolve(path));
        }

        public string DownloadFile(ProgressTraitment traitment, string url, string destination, bool resume, int maxRetries)
        {
            return Download(traitment, url, destination, resume, maxRetries).Path;
        }

        /// <summary>
        /// Downloads url into outPath: a file, a folder (the name then comes from the answer or the
        /// URL) or null (the temporary folder). With resume, a partial file is continued with a
        /// Range request; a failed transfer is tried again up to maxRetries times.
        /// </summary>
        public DownloadedFile Download(ProgressTraitment traitment, string url, string outPath, bool resume = true, int maxRetries = 10)
        {
            var uri = Resolve(url);
            string folder = outPath == null ? System.IO.Path.GetTempPath() : Directory.Exists(outPath) ? outPath : null;
            string target = folder == null ? outPath : null;
            using (traitment?.Doing("Téléchargement de " + uri))
                for (int attempt = 0; ; attempt++)
                    try
                    {
                        traitment?.CancelCheck();
                        var request = (HttpWebRequest)GetWebRequest(uri);
                        long existing = resume && target != null && File.Exists(target) ? new FileInfo(target).Length : 0;
                        if (existing > 0)
                            request.AddRange(existing);
                        using (var response = (HttpWebResponse)request.GetResponse())
                        {
                            if (target == null)
                                target = System.IO.Path.Combine(folder, FileName(response, uri));
                            bool append = existing > 0 && response.StatusCode == HttpStatusCode.PartialContent;
                            using (var input = response.GetResponseStream())
                            using (var output = new FileStream(target, append ? FileMode.Append : FileMode.Create))
                                input.CopyTo(output);
                        }
                        return new DownloadedFile { Path = target };
                    }
                    catch (WebException exception) when (attempt < maxRetries && !IsClientError(exception))
                    {
                        traitment?.CancelableSleep(500);
                    }
                    catch (IOException) when (attempt < maxRetries)
                    {
                        traitment?.CancelableSleep(500);
                    }
        }

        /// <summary>A 4xx answer (a missing file) will not change on a new try.</summary>
        private static bool IsClientError(WebException exception)
        {
            var response = exception.Response as HttpWebResponse;
            return response != null && (int)response.StatusCode >= 400 && (int)response.StatusCode < 500
                && response.StatusCode != HttpStatusCode.RequestedRangeNotSatisfiable;
        }

        private static string FileName(WebResponse response, Uri uri)
        {
            var disposition = response.Headers["Content-Disposition"];
            if (!string.IsNullOrEmpty(disposition))
                return System.IO.Path.GetFileName(new ContentDisposition(disposition).FileName);
            var file = System.Web.HttpUtility.ParseQueryString(uri.Query)["file"];
            return System.IO.Path.GetFileName(file ?? uri.AbsolutePath);
        }
    }
}
