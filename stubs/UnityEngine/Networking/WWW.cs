// Part of the engine stand-in (stubs/UnityEngine): WWW, a simple download (http(s) or file://) a coroutine can yield on.
using System;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly WebTransfer m_Transfer;
        private Texture2D m_Texture;
        private AssetBundle m_AssetBundle;

        public WWW(string url)
        {
            this.url = url;
            m_Transfer = WebTransfer.Start("GET", url, null, null, null);
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            m_Transfer = WebTransfer.Start("POST", url, form.data, "application/x-www-form-urlencoded", null);
        }

        /// <summary>Downloads a bundle; nothing is cached here, so the version only names it.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
        {
            return new WWW(url);
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return m_Transfer.isDone; }
        }

        public float progress
        {
            // Only 0 or 1 here, unlike Unity, which reports the download's progress in between.
            get { return m_Transfer.isDone ? 1f : 0f; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        /// <summary>Null on success; the failure, or the HTTP status line, otherwise.</summary>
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
                    return m_Transfer.responseCode + " " + m_Transfer.statusText;
                }
                return null;
            }
        }

        public byte[] bytes
        {
            get { return isDone && error == null ? m_Transfer.bytes : null; }
        }

        public string text
        {
            get
            {
                byte[] data = bytes;
                return data == null ? "" : Encoding.UTF8.GetString(data);
            }
        }

        /// <summary>The downloaded image as a texture (it keeps the bytes).</summary>
        public Texture2D texture
        {
            get
            {
                // The texture is made once and the same object is returned on every read, unlike
                // Unity, where each read of texture allocates a new Texture2D.
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D(2, 2);
                    byte[] data = bytes;
                    if (data != null)
                    {
                        m_Texture.LoadImage(data);
                    }
                }
                return m_Texture;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            byte[] data = bytes;
            if (data != null)
            {
                tex.LoadImage(data);
            }
        }

        /// <summary>A placeholder bundle holding nothing: bundle contents can't be read here.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (m_AssetBundle == null && isDone && error == null)
                {
                    m_AssetBundle = new AssetBundle();
                    m_AssetBundle.name = url;
                }
                return m_AssetBundle;
            }
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which stops a download that is still running.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
