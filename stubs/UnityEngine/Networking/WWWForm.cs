// Part of the engine stand-in (stubs/UnityEngine): WWWForm, fields sent as a url-encoded form.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                // The content type here is always a url-encoded form, while Unity switches to
                // multipart/form-data once binary data is added to the form.
                result["Content-Type"] = "application/x-www-form-urlencoded";
                return result;
            }
        }

        /// <summary>The fields as name=value pairs joined by '&amp;', each part url-encoded.</summary>
        public byte[] data
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                foreach (KeyValuePair<string, string> field in m_Fields)
                {
                    if (builder.Length > 0)
                    {
                        builder.Append('&');
                    }
                    builder.Append(Uri.EscapeDataString(field.Key)).Append('=').Append(Uri.EscapeDataString(field.Value));
                }
                return Encoding.UTF8.GetBytes(builder.ToString());
            }
        }
    }
}
