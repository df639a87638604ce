/*
 * Holds one JSON value as a type tag plus one field for each kind. It writes itself back as
 * compact JSON, and Quote escapes string values and object keys alike.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Boomlagoon.JSON
{
    /// <summary>
    /// One JSON value; Type tells which of the other fields holds it.
    /// </summary>
    public class JSONValue
    {
        public JSONValueType Type;
        public string Str;
        public double Number;
        public JSONObject Obj;
        public List<JSONValue> Array;
        public bool Boolean;

        public JSONValue(JSONValueType type)
        {
            Type = type;
        }

        public override string ToString()
        {
            switch (Type)
            {
                case JSONValueType.String: return Quote(Str);
                // The round-trip format keeps the double exact, so -2500 prints as -2500 and
                // parses back to the same number.
                case JSONValueType.Number: return Number.ToString("R", CultureInfo.InvariantCulture);
                case JSONValueType.Object: return Obj.ToString();
                // string.Join calls each element's ToString, so nested arrays and objects write
                // themselves recursively.
                case JSONValueType.Array: return "[" + string.Join(",", Array) + "]";
                case JSONValueType.Boolean: return Boolean ? "true" : "false";
                // Null, and any other Type, prints as null.
                default: return "null";
            }
        }

        internal static string Quote(string str)
        {
            var builder = new StringBuilder("\"");
            foreach (char c in str)
            {
                int escape = "\"\\\b\f\n\r\t".IndexOf(c);
                if (escape >= 0)
                {
                    builder.Append('\\').Append("\"\\bfnrt"[escape]);
                }
                else if (c < ' ')
                {
                    builder.AppendFormat("\\u{0:x4}", (int)c);
                }
                else
                {
                    builder.Append(c);
                }
            }
            return builder.Append('"').ToString();
        }
    }
}
