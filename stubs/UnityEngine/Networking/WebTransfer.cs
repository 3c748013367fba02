// Part of the engine stand-in (stubs/UnityEngine): the transfer behind UnityWebRequest and WWW — real HTTP (or a local file read) on a background task, with the UNITY_HOSTS host mapping.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// One request in flight. The frame loop polls isDone; the results are read once it is set.
    /// </summary>
    internal sealed class WebTransfer
    {
        private static readonly HttpClient Client = new HttpClient();
        private static Dictionary<string, string> hostMap;

        private volatile bool m_Done;

        public byte[] bytes;
        public long responseCode;
        public string statusText;
        public string networkError;
        public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

        public bool isDone { get { return m_Done; } }

        /// <summary>Starts the transfer: method and url, an optional body with its content type, extra request headers.</summary>
        public static WebTransfer Start(string method, string url, byte[] body, string contentType, Dictionary<string, string> headers)
        {
            WebTransfer transfer = new WebTransfer();
            Task.Run(async () =>
            {
                try
                {
                    await transfer.Run(method, url, body, contentType, headers);
                }
                catch (Exception e)
                {
                    transfer.networkError = e.InnerException != null ? e.InnerException.Message : e.Message;
                }
                finally
                {
                    transfer.m_Done = true;
                }
            });
            return transfer;
        }

        private async Task Run(string method, string url, byte[] body, string contentType, Dictionary<string, string> headers)
        {
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                bytes = await File.ReadAllBytesAsync(LocalPath(url));
                return;
            }
            Uri uri = new Uri(url);
            using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), MapHost(uri)))
            {
                if (body != null)
                {
                    request.Content = new ByteArrayContent(body);
                    if (!string.IsNullOrEmpty(contentType))
                    {
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                }
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(header.Key);
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                }
                using (HttpResponseMessage response = await Client.SendAsync(request))
                {
                    responseCode = (long)response.StatusCode;
                    statusText = response.ReasonPhrase;
                    foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
                    {
                        responseHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                    }
                    foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
                    {
                        responseHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                    }
                    bytes = await response.Content.ReadAsByteArrayAsync();
                }
            }
        }

        /// <summary>
        /// The file a file: URL names. The scripts write "file:///" before a path that may itself
        /// start with '/', so any number of slashes is taken as the root.
        /// </summary>
        private static string LocalPath(string url)
        {
            string path = Uri.UnescapeDataString(url.Substring("file:".Length)).TrimStart('/');
            if (path.Length > 1 && path[1] == ':')
            {
                return path;
            }
            return "/" + path;
        }

        /// <summary>
        /// Rewrites the URL's host (and port) when UNITY_HOSTS names it, e.g.
        /// UNITY_HOSTS=host1=127.0.0.1:8080,host2=127.0.0.1:8081. Other hosts are left as they are.
        /// </summary>
        internal static Uri MapHost(Uri uri)
        {
            if (hostMap == null)
            {
                Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                string setting = Environment.GetEnvironmentVariable("UNITY_HOSTS");
                if (!string.IsNullOrEmpty(setting))
                {
                    foreach (string entry in setting.Split(','))
                    {
                        int eq = entry.IndexOf('=');
                        if (eq > 0)
                        {
                            map[entry.Substring(0, eq).Trim()] = entry.Substring(eq + 1).Trim();
                        }
                    }
                }
                hostMap = map;
            }
            string target;
            if (!hostMap.TryGetValue(uri.Host, out target))
            {
                return uri;
            }
            UriBuilder builder = new UriBuilder(uri);
            int colon = target.LastIndexOf(':');
            int port;
            if (colon > 0 && int.TryParse(target.Substring(colon + 1), out port))
            {
                builder.Host = target.Substring(0, colon);
                builder.Port = port;
            }
            else
            {
                builder.Host = target;
            }
            return builder.Uri;
        }
    }
}
