// Replacement for SimpleJSON (stubs/Plugins): parses JSON text into nodes that are read by key; a missing key
// reads as null. System.Text.Json does the parsing and the writing.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONNode
    {
        private static readonly JsonSerializerOptions writeOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        private readonly JsonNode node;

        private JSONNode(JsonNode node)
        {
            this.node = node;
        }

        /// <summary>
        /// The member of an object node; null when there is no such member or this node is no object.
        /// </summary>
        public JSONNode this[string key]
        {
            get
            {
                JsonObject obj = node as JsonObject;
                JsonNode member;
                if (obj == null || !obj.TryGetPropertyValue(key, out member) || member == null)
                {
                    return null;
                }
                return new JSONNode(member);
            }
        }

        public static JSONNode Parse(string json)
        {
            JsonNode parsed = JsonNode.Parse(json);
            return parsed == null ? null : new JSONNode(parsed);
        }

        /// <summary>
        /// The node written back as JSON, so a string keeps its quotes.
        /// </summary>
        public override string ToString()
        {
            return node.ToJsonString(writeOptions);
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            return JSONNode.Parse(json);
        }
    }
}
