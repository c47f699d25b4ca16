using Newtonsoft.Json.Linq;
using TeltaVo.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace TeltaVo.Controller.Commands
{
    /// <summary>
    /// Creates JSON parsable commands by name and reads their parameters.
    /// </summary>
    public static class CommandFactory_JSON
    {
        static Dictionary<string, Type> commands;

        /// <summary>
        /// Every JSON parsable command of this assembly, by its Name.
        /// </summary>
        public static Dictionary<string, Type> Commands
        {
            get
            {
                if (commands == null)
                {
                    var found = new Dictionary<string, Type>();
                    foreach (Type t in typeof(CommandFactory_JSON).Assembly.GetTypes())
                    {
                        if (!t.IsClass || t.IsAbstract || !typeof(JSON_Parsable).IsAssignableFrom(t) || t.GetConstructor(Type.EmptyTypes) == null)
                            continue;
                        found[((ICommand)Activator.CreateInstance(t)).Name] = t;
                    }
                    commands = found;
                }
                return commands;
            }
        }

        public static ICommand getCommandByName(string name)
        {
            Type t;
            if (name == null || !Commands.TryGetValue(name, out t))
                throw new NoSuchCommandException();
            return (ICommand)Activator.CreateInstance(t);
        }

        /// <summary>
        /// Expects {"type": "&lt;command name&gt;", "parameter": {...}}, like a query.
        /// </summary>
        public static ICommand getCommandFromJSON(JObject json)
        {
            if (json["type"] == null)
                throw new Exception("No type given in command!");
            var command = (JSON_Parsable)getCommandByName((string)json["type"]);
            command.JSON_Init(json["parameter"] as JObject ?? new JObject());
            return command;
        }

        public static T getPropertyValue<T>(IDictionary<string, JToken> parameters, string name, T defaultValue = default(T), bool required = false)
        {
            JToken token;
            if (parameters == null || !parameters.TryGetValue(name, out token) || token == null || token.Type == JTokenType.Null
                || (token.Type == JTokenType.String && (string)token == ""))
            {
                if (required)
                    throw new MissingTaskParameterException(name);
                return defaultValue;
            }
            try
            {
                return token.ToObject<T>();
            }
            catch (Exception)
            {
                throw new MissingTaskParameterException(name);
            }
        }

        /// <summary>
        /// The token as array of T (a JSON array or its text, e.g. "[0,1]"); null if it is none.
        /// </summary>
        public static JArray getArray<T>(JToken token)
        {
            try
            {
                JArray arr = token.Type == JTokenType.String ? JArray.Parse((string)token) : token as JArray;
                if (arr != null)
                    foreach (JToken t in arr)
                        t.ToObject<T>();
                return arr;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sets the command's properties or fields named like its contract properties.
        /// </summary>
        public static void initSimpleCommand(JObject parameter, JSON_Parsable command)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            Type t = command.GetType();
            foreach (var p in command.getContract().Properties)
            {
                PropertyInfo pi = t.GetProperty(p.Name, flags);
                FieldInfo fi = pi == null ? t.GetField(p.Name, flags) : null;
                Type memberType = pi != null ? pi.PropertyType : fi != null ? fi.FieldType : null;
                if (memberType == null)
                    continue;
                JToken token;
                if (!parameter.TryGetValue(p.Name, out token) || token.Type == JTokenType.Null)
                {
                    if (p.Necassary)
                        throw new MissingTaskParameterException(p.Name);
                    continue;
                }
                object value = token.ToObject(memberType);
                if (pi != null) pi.SetValue(command, value);
                else fi.SetValue(command, value);
            }
        }

        /// <summary>
        /// Whether the text is a valid value for the property's type.
        /// </summary>
        public static bool CheckValue(JSONCommand_Contract.Property property, string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;
            try
            {
                switch (property.TypeName)
                {
                    case "int":
                    case "integer":
                        int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "float":
                        float.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "bool":
                        bool.Parse(value);
                        break;
                    case "array":
                        JArray.Parse(value);
                        break;
                    case "object":
                        JObject.Parse(value);
                        break;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
