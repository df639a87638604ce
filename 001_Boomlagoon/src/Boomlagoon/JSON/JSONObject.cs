/*
 * Parses JSON text into a tree of JSONObject and JSONValue and writes that tree back as compact
 * text. Parse scans the text in one pass without recursion. Containers that are still open sit on
 * a stack, together with the keys they are waiting to fill. ReadValue and ReadString read scalars,
 * and a one-character state decides which token may come next. A finished value goes into its
 * parent, or becomes the root when no container is open. A thrown exception, a root that is not an
 * object, or text left after the root gives a logged null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Boomlagoon.JSON
{
    public class JSONObject
    {
        /// <summary>
        /// A key repeated in parsed text keeps its last value, because Parse assigns through the
        /// indexer.
        /// </summary>
        private readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

        /// <summary>
        /// Throws KeyNotFoundException for an absent key, and gives null when the value is not an
        /// object, because only object values set Obj.
        /// </summary>
        public JSONObject GetObject(string key)
        {
            return values[key].Obj;
        }

        /// <summary>
        /// The cast truncates toward zero, so a stored 2.9 gives 2 and -2.9 gives -2; an absent key
        /// throws KeyNotFoundException.
        /// </summary>
        public int GetInt(string key)
        {
            return (int)values[key].Number;
        }

        /// <summary>
        /// Gives null for a value that is not a string, because only string values set Str.
        /// </summary>
        public string GetStr(string key)
        {
            return values[key].Str;
        }

        public override string ToString()
        {
            // Keys are escaped by JSONValue.Quote and values written by their own ToString, with
            // no spaces, so { "a" : [ 1 ] } comes back as {"a":[1]}.
            return "{" + string.Join(",", values.Select(pair => JSONValue.Quote(pair.Key) + ":" + pair.Value)) + "}";
        }

        /// <summary>
        /// Returns null, after logging the error, when the text is not one JSON object.
        /// </summary>
        public static JSONObject Parse(string text)
        {
            var open = new List<JSONValue>();   // objects and arrays not yet closed, innermost last
            var keys = new List<string>();      // the key that each open object waits to fill, innermost last
            JSONValue root = null;
            char expect = 'v';                  // v: value, k: key, ':' or ','; upper case also allows the close right after an open
            int i = 0;
            try
            {
                while (true)
                {
                    // Whitespace is skipped before every token and also after the root, so
                    // trailing spaces pass while any other trailing character is left for the
                    // check after the loop.
                    while (i < text.Length && char.IsWhiteSpace(text[i]))
                    {
                        i++;
                    }
                    // The loop ends once the root is complete; for "{} {}" it stops with i at 3,
                    // and the final check rejects the text because i is still short of the length.
                    if (i == text.Length || root != null)
                    {
                        break;
                    }

                    char c = text[i];
                    JSONValue value;
                    if (c == ',' && expect == ',')
                    {
                        // A comma is accepted only after a finished member, and that only happens
                        // inside a container, so the innermost open container decides whether a
                        // key or a value comes next.
                        expect = open[open.Count - 1].Type == JSONValueType.Object ? 'k' : 'v';
                        i++;
                        continue;
                    }
                    if (c == ':' && expect == ':')
                    {
                        expect = 'v';
                        i++;
                        continue;
                    }
                    // A key is read only where one is expected, and it waits on the key stack
                    // until its member's value is finished.
                    if (c == '"' && (expect == 'k' || expect == 'K'))
                    {
                        keys.Add(ReadString(text, ref i));
                        expect = ':';
                        continue;
                    }
                    // A close is accepted after a finished member, or right after its own open
                    // bracket (upper-case state), which gives an empty container; after a comma
                    // the state is lower case, so in {"a":1,} the brace falls to the Unexpected
                    // error.
                    if ((c == '}' || c == ']') && (expect == ',' || expect == (c == '}' ? 'K' : 'V')))
                    {
                        value = open.Pop();
                        // The innermost container must match the bracket; in {"a":[1} the brace
                        // would close the array, so this throws.
                        if ((c == '}') != (value.Type == JSONValueType.Object))
                        {
                            throw new FormatException("Mismatched " + c);
                        }
                        i++;
                    }
                    else if (expect != 'v' && expect != 'V')
                    {
                        throw new FormatException("Unexpected " + c);
                    }
                    else if (c == '{' || c == '[')
                    {
                        // A new container is pushed empty and filled in place; it joins its own
                        // parent only when its close bracket is reached.
                        open.Add(c == '{'
                            ? new JSONValue(JSONValueType.Object) { Obj = new JSONObject() }
                            : new JSONValue(JSONValueType.Array) { Array = new List<JSONValue>() });
                        expect = c == '{' ? 'K' : 'V';
                        i++;
                        continue;
                    }
                    else
                    {
                        // Anything else must be a string, a literal or a number; a stray bracket
                        // in value position, as in [1,], reaches ReadValue and fails in
                        // double.Parse.
                        value = ReadValue(text, ref i);
                    }

                    // A value finished with nothing open is the whole document, and the next pass
                    // of the loop ends the scan.
                    if (open.Count == 0)
                    {
                        root = value;
                        continue;
                    }
                    var parent = open[open.Count - 1];
                    if (parent.Type == JSONValueType.Object)
                    {
                        parent.Obj.values[keys.Pop()] = value;
                    }
                    else
                    {
                        parent.Array.Add(value);
                    }
                    // After any finished member, only a comma or the container's close may follow.
                    expect = ',';
                }
            }
            catch (Exception e)
            {
                // An unterminated string runs past the end of the text and throws
                // IndexOutOfRangeException, so it ends here with the same null result as a format
                // error.
                JSONLogger.Error(e.Message);
                return null;
            }

            // Reached on empty text, on text cut off before the root closes (i at the length but
            // root still null), on a root array or scalar such as [1], and on trailing content.
            if (root == null || root.Type != JSONValueType.Object || i < text.Length)
            {
                JSONLogger.Error("Not one JSON object at " + i);
                return null;
            }
            return root.Obj;
        }

        /// <summary>
        /// Starts with i on the value's first character and leaves i just past the value.
        /// </summary>
        private static JSONValue ReadValue(string text, ref int i)
        {
            if (text[i] == '"')
            {
                return new JSONValue(JSONValueType.String) { Str = ReadString(text, ref i) };
            }
            // Literals are matched case-sensitively, so True falls through to the number scan and
            // fails there.
            foreach (string word in new[] { "true", "false", "null" })
            {
                if (string.CompareOrdinal(text, i, word, 0, word.Length) == 0)
                {
                    i += word.Length;
                    return word == "null"
                        ? new JSONValue(JSONValueType.Null)
                        : new JSONValue(JSONValueType.Boolean) { Boolean = word == "true" };
                }
            }
            int start = i;
            // Any run of sign, point, exponent and digit characters is taken, and double.Parse
            // with the invariant culture checks its shape; "-2.5e3" gives -2500 in any locale, and
            // an empty run throws FormatException.
            while (i < text.Length && "+-.eE0123456789".IndexOf(text[i]) >= 0)
            {
                i++;
            }
            double number = double.Parse(text.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture);
            return new JSONValue(JSONValueType.Number) { Number = number };
        }

        /// <summary>
        /// Called with i on the opening quote; returns the unescaped content and leaves i just past
        /// the closing quote.
        /// </summary>
        private static string ReadString(string text, ref int i)
        {
            var builder = new StringBuilder();
            for (i++; text[i] != '"'; i++)
            {
                char c = text[i];
                if (c == '\\')
                {
                    c = text[++i];
                    // Short escapes map by position between the two tables, so n at index 2
                    // becomes a line feed.
                    int escape = "bfnrt".IndexOf(c);
                    if (escape >= 0)
                    {
                        c = "\b\f\n\r\t"[escape];
                    }
                    else if (c == 'u')
                    {
                        // The four hex digits after u give the code unit, so 00e9 gives é; adding
                        // 4 here plus the loop's step moves i past the last digit.
                        c = (char)int.Parse(text.Substring(i + 1, 4), NumberStyles.HexNumber);
                        i += 4;
                    }
                    else if (c != '"' && c != '\\' && c != '/')
                    {
                        throw new FormatException("Bad escape \\" + c);
                    }
                }
                builder.Append(c);
            }
            i++;
            return builder.ToString();
        }
    }
}
