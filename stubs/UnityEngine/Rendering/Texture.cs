// Part of the engine stand-in (stubs/UnityEngine): Texture, Texture2D, RenderTexture and Sprite — images that keep their size and pixel data; nothing is drawn.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public int width
        {
            get { return m_Width; }
            internal set { m_Width = value; }
        }

        public int height
        {
            get { return m_Height; }
            internal set { m_Height = value; }
        }
    }

    public class Texture2D : Texture
    {
        private Color[] m_Pixels;
        private byte[] m_EncodedData;

        /// <summary>A blank 2x2 texture (what a missing asset loads as).</summary>
        private Texture2D()
            : this(2, 2)
        {
        }

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
            {
                m_Pixels[y * m_Width + x] = color;
            }
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Pixels.Length == 0)
            {
                return default(Color);
            }
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        /// <summary>Uploads the pixels to the graphics card; there is none, so nothing happens.</summary>
        public void Apply()
        {
        }

        /// <summary>
        /// Takes an encoded image. The bytes are kept as they are (EncodeToPNG gives them back);
        /// a PNG's size is read from its header. No pixels are decoded.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            m_EncodedData = (byte[])data.Clone();
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
            {
                m_Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                m_Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                m_Pixels = new Color[0];
            }
            return true;
        }

        /// <summary>The image last loaded with LoadImage; nothing is encoded here.</summary>
        public byte[] EncodeToPNG()
        {
            return m_EncodedData == null ? new byte[0] : (byte[])m_EncodedData.Clone();
        }
    }

    public class RenderTexture : Texture
    {
        private RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
        }

        public int depth { get; set; }
    }

    public class Sprite : Object
    {
        internal Sprite()
        {
        }

        /// <summary>The sprite's area in its texture, in pixels.</summary>
        public Rect rect { get; internal set; }
    }
}
