using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;
using Newtonsoft.Json.Converters;
using System.IO;
using System.Text.RegularExpressions;

namespace LansaRio.Serialization
{
    /// <summary>
    /// Helpers for the serialization of objects as JSON
    /// </summary>
    public static partial class JSON_Helper
    {
        /// <summary>
        /// The indentation used for finishing a JSON
        /// </summary>
        public const string INDENT_STRING = "    ";

        
        /// <summary>
        /// Returns a serialized dictionary.
        /// </summary>
        /// <param name="dict">Dictionary to convert to JSON.</param>
        /// <returns>Serialized JSON string through JSON.NET.</returns>
        public static string DictionaryToJson(Dictionary<string, object> dict)
        {
            return JsonConvert.SerializeObject(dict, new JsonSerializerSettings()
            {
                StringEscapeHandling = StringEscapeHandling.EscapeHtml
            });
        }

        /// <summary>
        /// Converts a given object to a serialized JSON string, using introspection via reflection.
        /// </summary>
        /// <param name="obj">The object which shall get serialized.</param>
        /// <param name="additionalFields"></param>
        /// <param name="excludedProperties"></param>
        /// <returns></returns>
        public static string ObjectToJson(object obj, List<Tuple<string, string>> additionalFields = null, List<string> excludedProperties = null)
        {
            // The object's own property values win over additionalFields entries with the same
            // key. See DictionaryFromObject.
            return DictionaryToJson(DictionaryFromObject(obj, additionalFields, excludedProperties));
        }

        /// <summary>
        /// Converts a given object to a <see cref="Dictionary{TKey, TValue}"/>, using introspection over the properties via reflection.
        /// </summary>
        /// <param name="obj">The object which shall get serialized.</param>
        /// <param name="additionalFields"></param>
        /// <param name="excludedProperties"></param>
        /// <returns>A dictionary with the property names and values given in the object.</returns>
        public static Dictionary<string, object> DictionaryFromObject(object obj, List<Tuple<string, string>> additionalFields = null, List<string> excludedProperties = null)
        {
            // Extra fields go in first, so a property of the same name overwrites them. A null obj
            // throws NullReferenceException at GetType below.
            Dictionary<string, object> result = new Dictionary<string, object>();
            if (additionalFields != null)
            {
                foreach (Tuple<string, string> keyVal in additionalFields)
                {
                    result[keyVal.Item1] = keyVal.Item2;
                }
            }
            // GetProperties() returns all public properties, static ones included, so those are
            // candidates too.
            PropertyInfo[] properties = obj.GetType().GetProperties();
            foreach (var prop in properties)
            {
                // Read-only and write-only properties are left out, as are properties marked
                // NonSerialized or JsonIgnore. Attributes are looked up with inherit set to false.
                if (prop.CanWrite
                    && prop.CanRead
                    && prop.GetIndexParameters().Length == 0
                    && !prop.IsDefined(typeof(NonSerializedAttribute), false)
                    && !prop.IsDefined(typeof(JsonIgnoreAttribute), false))
                {
                    //use only if not in blocked properties
                    if (excludedProperties == null || !excludedProperties.Contains(prop.Name))
                    {
                        // Values are stored unconverted, so nested objects are serialized later by
                        // JSON.NET as a whole.
                        result[prop.Name] = prop.GetValue(obj);
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Takes a serialized JSON object string and returns a copy of the object, where the property values are adjusted according to the JSON string.
        /// </summary>
        /// <typeparam name="T">The type of the object to deserialize as.</typeparam>
        /// <param name="json">The JSON string.</param>
        /// <param name="obj">The object which serves as template.</param>
        /// <param name="transferValues"><c>True</c>, if the properties shall be transfered to the given instance, <c>false</c> to return a new instance with the properties given in the JSON</param>
        /// <returns>A copy of obj, with properties given in the json string (new instance if not specified otherwise).</returns>
        /// <exception cref="JsonSerializationException">If the given object is null.</exception>
        public static T JsonToObject<T>(string json, T obj, bool transferValues = false)
        {
            // The runtime type of obj picks the target type, not T. A derived instance passed as a
            // base-typed T therefore deserializes into the derived type.
            if (obj == null)
            {
                throw new JsonSerializationException("Given object must not be null, otherwise the type can't be retrieved!");
            }

            object deserialized_obj = JsonConvert.DeserializeObject(json, obj.GetType());

            if (!transferValues)
            {
                // This branch returns a new instance and leaves obj untouched.
                return (T)deserialized_obj;
            }

            PropertyInfo[] properties = obj.GetType().GetProperties();
            foreach (var prop in properties)
            {
                // Unlike DictionaryFromObject, JsonIgnore is not checked here, so such properties
                // take whatever the fresh instance holds. Properties missing from the JSON also
                // overwrite obj with the new instance's defaults.
                if (prop.CanWrite 
                    && prop.CanRead 
                    && prop.GetIndexParameters().Length == 0
                    && !prop.IsDefined(typeof(NonSerializedAttribute), false))
                {
                    prop.SetValue(obj, prop.GetValue(deserialized_obj));
                }
            }
            return obj;
        }


        /// <summary>
        /// Escape the given string for JSON
        /// </summary>
        /// <param name="str">The string to escape.</param>
        /// <returns>The JSON escaped string</returns>
        public static string escapeString(string str)
        {
            using (var stringWriter = new StringWriter())
            using (var jsonWriter = new JsonTextWriter(stringWriter) { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii })
            {
                jsonWriter.WriteValue(str);
                return (
                    (string)stringWriter.ToString().Substring(1, stringWriter.ToString().Length - 2)
                );
            }
        }

        /// <summary>
        /// Creates a copy of the given object by serializing and deserializing it
        /// </summary>
        /// <param name="original">The original.</param>
        /// <param name="emptyInstance">The instance of the object.</param>
        /// <returns>The deep copy of this object.</returns>
        public static T getJSONCopy<T>(T original, object emptyInstance = null)
        {
            // The copy goes through ObjectToJson, so only the properties that DictionaryFromObject
            // keeps survive. When emptyInstance is null, T needs a public parameterless
            // constructor for Activator.
            string serializedOriginal = JSON_Helper.ObjectToJson(original);
            if(emptyInstance == null) { emptyInstance = Activator.CreateInstance(typeof(T)); } //if no destination object is given, create one

            JSON_Helper.JsonToObject(parseJSON(serializedOriginal), ref emptyInstance);

            return (T)emptyInstance;
        }


        /// <summary>
        /// Applies the given JSON string onto the given object
        /// </summary>
        /// <param name="json">The json.</param>
        /// <param name="objectToChange">The object to change.</param>
        public static void Apply_JSON_Properties(string json, ref object objectToChange)
        {
            JSON_Helper.JsonToObject(JSON_Helper.parseJSON(json), ref objectToChange);
        }

        /// <summary>
        /// Applies the JSON properties.
        /// </summary>
        /// <param name="jsonObj">The json object.</param>
        /// <param name="objectToChange">The object to change.</param>
        public static void Apply_JSON_Properties(JObject jsonObj, ref object objectToChange)
        {
            JSON_Helper.Apply_JSON_Properties(jsonObj.ToString(), ref objectToChange);
        }

        /// <summary>
        /// Formats the given JSON string in a readable, indented format
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns>The indented JSON string</returns>
        public static string FormatJson(string str)
        {
            // The input is rewritten token by token. Indented output uses JSON.NET's default
            // two-space step, independent of INDENT_STRING.
            using (var stringReader = new StringReader(str))
            using (var stringWriter = new StringWriter())
            {
                var jsonReader = new JsonTextReader(stringReader);
                var jsonWriter = new JsonTextWriter(stringWriter)
                { Formatting = Newtonsoft.Json.Formatting.Indented, StringEscapeHandling = StringEscapeHandling.EscapeHtml };
                jsonWriter.WriteToken(jsonReader);
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Gets the intendation that shall be put in front of every block, given the intention level
        /// </summary>
        /// <param name="indention">The indintation level, starting at 0.</param>
        /// <returns>A string that will be put in front of every block when intended</returns>
        public static string getFinalIndent(int indention)
        {
            // Level 2 yields 8 spaces. Zero or a negative level yields an empty string.
            string str = "";
            for (int i = 0; i < indention; i++)
            {
                str += INDENT_STRING;
            }
            return str;
        }


        /// <summary>
        /// Applies the intendation and formatting to the json string.
        /// </summary>
        /// <param name="json">The JSON to indent.</param>
        /// <param name="intend">The level of intendation, beginning by 0 (no intendation)</param>
        /// <param name="format"><c>True</c>, if the string shall be first formatted, <c>False</c> for just taking the json string.</param>
        /// <returns>A intended (and possibly formatted) string</returns>
        public static string applyIntend(string json, int intend, bool format = true)
        {
            if(!format)
            {
                return json;
            } else
            {
                // Every line gets the prefix: the first by concatenation, the rest by inserting it
                // after each "\n". Example: at level 1, {"a":1} becomes three lines "{", "  \"a\":
                // 1" and "}", each led by four spaces. The writer ends lines with
                // Environment.NewLine; only "\n" is matched, so any "\r" stays in front of it.
                string indention = getFinalIndent(intend);
                return indention + FormatJson(json).Replace("\n", "\n" + indention);
            }
        }
    

        /// <summary>
        /// parses a JSON string to a JSON synax tree
        /// </summary>
        /// <param name="json">The JSON as a serialized string .</param>
        /// <returns>The JSON as dynamic load structure</returns>
        public static Dictionary<string, object> parseJSON(string json)
        {
            // Nested objects and arrays stay JObject and JArray values. Integers come back as long
            // and decimals as double. The input "null" returns null.
            return JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
        }


        /// <summary>
        /// Returns a list of JSON objects, generated by separating the objects contained in the given string. Each JSON of the list is of type <see cref="JObject"/>.
        /// </summary>
        /// <param name="json">The JSON string to parse.</param>
        /// <returns>Each JSON of the list is of type <see cref="JObject"/>.</returns>
        public static List<JObject> parseJSONList(string json)
        {
            List<JObject> result = new List<JObject>();
            using (JsonReader reader = new JsonTextReader(new StringReader(json)))
            {
                // Without SupportMultipleContent the reader stops after the first top-level value.
                // With it, concatenated objects such as {"a":1}{"b":2} yield two entries.
                reader.SupportMultipleContent = true;
                while (reader.Read())
                {
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        // Deserialize consumes the whole object, so objects nested inside it are
                        // not listed separately. Objects inside a top-level array are each added.
                        // Other top-level values are skipped.
                        JObject o = JsonSerializer.Create().Deserialize<JObject>(reader);
                        result.Add(o);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces typical errors in presented JSONs.
        /// </summary>
        /// <param name="json">The json to adjust.</param>
        /// <returns>A string that is valid JSON.</returns>
        public static string ConvertToCorrectJSON(string json)
        {
            //adjust bool
            json = json.Replace(": \"False\"", ": false");
            // The text must match exactly, with a colon and one space before the quote, so :"True"
            // without the space stays a string.
            json = json.Replace(": \"True\"", ": true");

            //adjust faulty string numbers
            Regex regexID = new Regex("\"(-?(?:0|[1-9][0-9]*)(?:\\.[0-9]+)?)\"");
            // The pattern is not tied to a value position, so any quoted valid JSON number (optional
            // minus, no leading zero, optional fraction) loses its quotes, in arrays as well. Example: "id": "42" becomes "id":
            // 42.
            json = regexID.Replace(json, "$1");

            return json;
        }

        /// <summary>
        /// Determines if the given POCOs (i.e. objects), compared through the JSON properties, are equal in their property values. 
        /// This equality check is done by serializing both objects to JSON, and comparing the resulting string on their char-by-char equality.
        /// </summary>
        /// <param name="poco0"></param>
        /// <param name="poco1"></param>
        /// <returns></returns>
        public static bool equalInJSON(object poco0, object poco1, List<string> excludedProperties = null)
        {
        // The type is not part of the compared string, so objects of different classes with the
        // same serialized properties compare equal.
        return JSON_Helper.ObjectToJson(poco0, null, excludedProperties) == JSON_Helper.ObjectToJson(poco1, null, excludedProperties);
        }

        /// <summary>
        /// Adds a key value pair to the JSON-StringBuilder
        /// </summary>
        /// <param name="sb">The JSON StringBuilder</param>
        /// <param name="key">The key of the value</param>
        /// <param name="value">The value, given as string</param>
        /// <param name="objIsString">Indicates if this value is a string</param>
        /// <param name="last">Flag indicating if this added value is the last value</param>
        public static void addKeyValuePair(ref StringBuilder sb, string key, string value, bool objIsString = true, bool last = false)
        {
            // Key and value are written as given, without escaping, so callers pass text that is
            // already escaped, e.g. through escapeString. Example: key a, value b, last false
            // gives "a" :"b",
            sb.Append("\"" + key + "\" :");
            if(objIsString)
            {
                sb.Append("\"");
            }
            sb.Append(value);
            if (objIsString)
            {
                sb.Append("\"");
            }
            if (!last)
            {
                sb.Append(",");
            }
        }

        /// <summary>
        /// Adds a list of <see cref="string"/>-values to this JSON
        /// </summary>
        /// <param name="sb">The string builder in which this JSON is written to</param>
        /// <param name="values">The values to add to this JSON</param>
        /// <param name="valuesAreStrings">A flag indicating if the given values are String-Vaues (and therefore must get wrapped with ")</param>
        public static void addList(ref StringBuilder sb, List<string> values, bool valuesAreStrings = false)
        {
            // An empty list gives []. Example: values 1 and 2 with valuesAreStrings false give
            // [1,2]. No key is written in front.
            sb.Append("[");
            for (int i = 0; i < values.Count; i++)
            {
                bool last = i == values.Count - 1;
                string val = values[i];
                //add complete list
                if (valuesAreStrings)
                {
                    sb.Append("\"");
                }
                sb.Append(val);
                if (valuesAreStrings)
                {
                    sb.Append("\"");
                }

                //add comma if needed
                if (!last)
                {
                    sb.Append(",");
                }
            }
            sb.Append("]");
        }

        /// <summary>
        /// Adds a dictionary (or list of 2-tuples) to a JSON
        /// </summary>
        /// <param name="sb">StringBuilder for the serialized JSON</param>
        /// <param name="values">The list of tuples with the Values</param>
        /// <param name="valuesAreStrings">A flag for indicating if the values are strings (i.e. must be wrapped with "")</param>
        public static void addTuple(ref StringBuilder sb, List<Tuple<string, string>> values, bool valuesAreStrings = false)
        {
            // An empty list gives {}. Each tuple becomes one pair through addKeyValuePair, with a
            // comma after all but the last.
            sb.Append("{");
            for (int i = 0; i < values.Count; i++)
            {
                bool last = i == values.Count - 1;
                addKeyValuePair(ref sb, values[i].Item1, values[i].Item2, valuesAreStrings, last);
            }
            sb.Append("}");
        }
    }
}
