// Stand-in for the SimpleJSON library: a parsed JSON value, read by key, as text, number or bool.
// A missing key or a JSON null gives a node that equals null and whose Value is "".
using System.Globalization;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JsonNode node;

        internal JSONNode(JsonNode node)
        {
            this.node = node;
        }

        public JSONNode this[string aKey]
        {
            get
            {
                if (node is JsonObject obj && obj.TryGetPropertyValue(aKey, out JsonNode child))
                {
                    return new JSONNode(child);
                }
                return new JSONNode(null);
            }
        }

        // Strings without their quotes; numbers and booleans as written; objects and arrays as JSON.
        public string Value
        {
            get
            {
                if (node == null)
                {
                    return "";
                }
                if (node is JsonValue v && v.TryGetValue(out string s))
                {
                    return s;
                }
                return node.ToJsonString();
            }
        }

        public override string ToString()
        {
            return Value;
        }

        public override bool Equals(object obj)
        {
            if (obj is string s)
            {
                return Value == s;
            }
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null)
            {
                return a is null || a.node == null;
            }
            if (a is null)
            {
                return false;
            }
            return a.Equals(b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public static implicit operator string(JSONNode d)
        {
            return d?.Value;
        }

        public static implicit operator double(JSONNode d)
        {
            double.TryParse(d?.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double r);
            return r;
        }

        public static implicit operator float(JSONNode d)
        {
            return (float)(double)d;
        }

        public static implicit operator int(JSONNode d)
        {
            if (int.TryParse(d?.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int r))
            {
                return r;
            }
            return (int)(double)d;
        }

        public static implicit operator long(JSONNode d)
        {
            if (long.TryParse(d?.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long r))
            {
                return r;
            }
            return (long)(double)d;
        }

        // true, "true" or a non-zero number.
        public static implicit operator bool(JSONNode d)
        {
            string s = d?.Value;
            if (bool.TryParse(s, out bool r))
            {
                return r;
            }
            // Text that is neither a bool nor a number, such as "yes", gives false here, while
            // SimpleJSON's bool conversion gives true for any non-empty value.
            return (double)d != 0;
        }
    }
}
