// Part of the engine stand-in (stubs/UnityEngine): UnityWebRequest, an HTTP request sent for real; a coroutine waits on what Send returns.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        private byte[] m_Body;
        private string m_ContentType;
        private WebTransfer m_Transfer;
        private UnityWebRequestAsyncOperation m_Operation;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
            downloadHandler = new DownloadHandler(this);
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET");
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "POST");
            request.m_Body = formData.data;
            foreach (KeyValuePair<string, string> header in formData.headers)
            {
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    request.m_ContentType = header.Value;
                }
                else
                {
                    request.m_Headers[header.Key] = header.Value;
                }
            }
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            // A header set after sending is stored but never reaches the transfer already started,
            // whereas Unity throws once the request has been sent.
            if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase))
            {
                m_ContentType = value;
            }
            else
            {
                m_Headers[name] = value;
            }
        }

        /// <summary>Starts the request; the result is done when the answer (or the failure) is in.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Sending the same request again returns the first operation in this stub, unlike
            // Unity, which throws because a request can be sent only once.
            if (m_Operation == null)
            {
                m_Transfer = WebTransfer.Start(method, url, m_Body, m_ContentType, m_Headers);
                m_Operation = new UnityWebRequestAsyncOperation(this);
            }
            return m_Operation;
        }

        public AsyncOperation Send()
        {
            return SendWebRequest();
        }

        public bool isDone
        {
            get { return m_Transfer != null && m_Transfer.isDone; }
        }

        /// <summary>The request could not be carried out (no connection, unknown host…).</summary>
        public bool isNetworkError
        {
            get { return isDone && m_Transfer.networkError != null; }
        }

        /// <summary>The server answered with an error status (400 or above).</summary>
        public bool isHttpError
        {
            get { return isDone && m_Transfer.networkError == null && m_Transfer.responseCode >= 400; }
        }

        /// <summary>A system error: the same as isNetworkError.</summary>
        public bool isError
        {
            get { return isNetworkError; }
        }

        public string error
        {
            get
            {
                if (!isDone)
                {
                    return null;
                }
                if (m_Transfer.networkError != null)
                {
                    return m_Transfer.networkError;
                }
                if (m_Transfer.responseCode >= 400)
                {
                    return "HTTP/1.1 " + m_Transfer.responseCode + " " + m_Transfer.statusText;
                }
                return null;
            }
        }

        public long responseCode
        {
            get { return isDone ? m_Transfer.responseCode : 0; }
        }

        public string GetResponseHeader(string name)
        {
            string value;
            if (isDone && m_Transfer.responseHeaders.TryGetValue(name.ToUpperInvariant(), out value))
            {
                return value;
            }
            return null;
        }

        internal byte[] ResponseBytes
        {
            get { return isDone ? m_Transfer.bytes : null; }
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which aborts a transfer that is still running
        /// and frees the request's resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>What SendWebRequest returns: done when the request is.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }

        public override bool isDone
        {
            get
            {
                if (webRequest.isDone)
                {
                    SetDone();
                }
                return webRequest.isDone;
            }
        }

        public override float progress
        {
            // Progress jumps straight from 0 to 1 here, unlike Unity, which reports the transfer's
            // progress in between.
            get { return webRequest.isDone ? 1f : 0f; }
        }
    }

    /// <summary>Holds what a request received.</summary>
    public class DownloadHandler
    {
        private readonly UnityWebRequest m_Request;

        internal DownloadHandler(UnityWebRequest request)
        {
            m_Request = request;
        }

        public byte[] data
        {
            get { return m_Request.ResponseBytes; }
        }

        public string text
        {
            get
            {
                byte[] bytes = data;
                return bytes == null ? null : Encoding.UTF8.GetString(bytes);
            }
        }
    }
}
