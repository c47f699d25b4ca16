using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace LansaRio.Serialization {
    public static partial class JSON_Helper {

        /// <summary>
        /// Sets every writable property of obj that has a value in the parsed JSON (see <see cref="parseJSON"/>), converted to the property type.
        /// Properties without a value keep theirs.
        /// </summary>
        public static void JsonToObject(Dictionary<string, object> values, ref object obj) {
            foreach (var prop in obj.GetType().GetProperties()) {
                object value;
                if (!prop.CanWrite || !prop.CanRead || prop.GetIndexParameters().Length > 0 || prop.IsDefined(typeof(NonSerializedAttribute), false) || !values.TryGetValue(prop.Name, out value))
                    continue;
                prop.SetValue(obj, value == null ? null : JToken.FromObject(value).ToObject(prop.PropertyType));
            }
        }
    }
}
