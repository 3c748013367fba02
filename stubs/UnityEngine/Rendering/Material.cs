// Part of the engine stand-in (stubs/UnityEngine): Material and Shader — a material keeps the property values set on it; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Found = new Dictionary<string, Shader>();

        internal Shader()
        {
        }

        /// <summary>Shaders are not compiled here: any name gives a (shared) shader of that name.</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!Found.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                Found[name] = shader;
            }
            return shader;
        }
    }

    /// <summary>
    /// A material: its shader and the values set on it. A property "exists" (HasProperty) once a
    /// value has been set on it, since no shader source is here to list them.
    /// </summary>
    public class Material : Object
    {
        [Serializable]
        internal struct Property
        {
            public string name;
            public Color color;
            public float value;
            public Texture texture;
            public Vector2 offset;
            public Vector2 scale;
            public bool hasColor;
            public bool hasValue;
            public bool hasTexture;
            public bool hasOffset;
            public bool hasScale;
        }

        private Shader m_Shader;
        private int m_RenderQueue = -1;
        private List<Property> m_Properties = new List<Property>();

        /// <summary>A blank material (what a missing asset loads as).</summary>
        private Material()
        {
        }

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_RenderQueue = source.m_RenderQueue;
            m_Properties = new List<Property>(source.m_Properties);
            name = source.name;
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        public int renderQueue
        {
            // Gives -1 until a queue is set, unlike Unity, where a material left at -1 reports its
            // shader's render queue.
            get { return m_RenderQueue; }
            set { m_RenderQueue = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public bool HasProperty(string propertyName)
        {
            return IndexOf(propertyName) >= 0;
        }

        public void SetColor(string propertyName, Color color)
        {
            Property p = Get(propertyName);
            p.color = color;
            p.hasColor = true;
            Put(p);
        }

        public Color GetColor(string propertyName)
        {
            Property p = Get(propertyName);
            return p.hasColor ? p.color : default(Color);
        }

        public void SetFloat(string propertyName, float value)
        {
            Property p = Get(propertyName);
            p.value = value;
            p.hasValue = true;
            Put(p);
        }

        public float GetFloat(string propertyName)
        {
            Property p = Get(propertyName);
            return p.hasValue ? p.value : 0f;
        }

        public void SetTexture(string propertyName, Texture value)
        {
            Property p = Get(propertyName);
            p.texture = value;
            p.hasTexture = true;
            Put(p);
        }

        public Texture GetTexture(string propertyName)
        {
            return Get(propertyName).texture;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            Property p = Get(propertyName);
            p.offset = offset;
            p.hasOffset = true;
            Put(p);
        }

        public Vector2 GetTextureOffset(string propertyName)
        {
            Property p = Get(propertyName);
            return p.hasOffset ? p.offset : Vector2.zero;
        }

        public void SetTextureScale(string propertyName, Vector2 scale)
        {
            Property p = Get(propertyName);
            p.scale = scale;
            p.hasScale = true;
            Put(p);
        }

        private int IndexOf(string propertyName)
        {
            for (int i = 0; i < m_Properties.Count; i++)
            {
                if (m_Properties[i].name == propertyName)
                {
                    return i;
                }
            }
            return -1;
        }

        private Property Get(string propertyName)
        {
            int i = IndexOf(propertyName);
            if (i >= 0)
            {
                return m_Properties[i];
            }
            Property p = new Property();
            p.name = propertyName;
            return p;
        }

        private void Put(Property p)
        {
            int i = IndexOf(p.name);
            if (i >= 0)
            {
                m_Properties[i] = p;
            }
            else
            {
                m_Properties.Add(p);
            }
        }
    }
}
