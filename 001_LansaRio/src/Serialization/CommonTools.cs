using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Reflection;

namespace LansaRio.Serialization {
    public static class CommonTools {

        /// <summary>
        /// Find all properties of type which will be serialized by serialization routines related to xml based de-/serialization in the framwork.
        /// </summary>  
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<PropertyInfo> getSerializationProperties(Type type) {
            List<PropertyInfo> result = new List<PropertyInfo>();

            foreach (PropertyInfo prop in type.GetProperties()) {
                if (!prop.CanWrite || !prop.CanRead || prop.GetIndexParameters().Length > 0 || prop.IsDefined(typeof(NonSerializedAttribute), false) || prop.IsDefined(typeof(XmlIgnoreAttribute), false))
                    continue;

                result.Add(prop);
            }

            return result;
        }



        /// <summary>
        /// Copy resource from source to destination for all properties which can be serialized easily.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        public static void copyProperyValuesTo<T>(T source, T destination,List<string> excludedProperties=null) {
            if (excludedProperties == null)
                excludedProperties = new List<string>();

            foreach(var prop in getSerializationProperties(source.GetType())) {
                if(!excludedProperties.Contains(prop.Name))
                    prop.SetValue(destination,prop.GetValue(source));
            }


        }

    }

}
