/*
 * Stores a command name plus string parameters and ties them to the command registry. getCommand
 * resolves the name through CommandFactory_JSON and requires a JSON_Parsable result, CheckIfValid
 * tests the parameters against that command's contract, and getInitializedCommand passes them to
 * the command as a JSON object. FromJSON and GetJSON convert between the macro and a {cmdName,
 * params} object, and getCopy chains the two. All values stay strings, so typing is left to the
 * contract check and the command's own init.
 */
using LansaRio;
using LansaRio.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace TeltaVo.Model {
    /// <summary>
    /// Represents a command defined by its name and a set of parameters
    /// </summary>
    [Serializable]
    public class Macro {
        /// <summary>A command's name, @see ICommand's Name property</summary>
        public String CommandName { get; set; }
        /// <summary>Configuration parameters</summary>
        public Dictionary<String, String> Paremeter = new Dictionary<string, string>();

        /// <summary>
        /// The given dictionary replaces the field's default empty one and is kept by reference, so
        /// later changes by the caller show up in this macro; getCopy avoids that sharing.
        /// </summary>
        public Macro(String cmdName, Dictionary<String, String> parameter) {
            this.CommandName = cmdName;
            this.Paremeter = parameter;
        }

        /// <summary>
        /// Safely checks if this macro is valid and throws an exception if not
        /// </summary>
        /// <exception cref="InvalidCastException">If invoked on a non-JSON parsable command</exception>
        /// <exception cref="InvalidParametersException">If some parameter are missing or malformed</exception>
        public void CheckIfValid() {
            // If the name resolves to a command that is not JSON_Parsable, getCommand throws
            // InvalidCastException before any parameter is looked at.
            JSON_Parsable command = this.getCommand();
            JSONCommand_Contract contract = command.getContract();

            Dictionary<String, Tuple<JSONCommand_Contract.Property, InvalidParametersException.InvalidationType>> invalidParameter = new Dictionary<string, Tuple<JSONCommand_Contract.Property, InvalidParametersException.InvalidationType>>();

            // Create map with every necassary parameter
            // Missing by default
            foreach (JSONCommand_Contract.Property property in contract.Properties) {
                // Only required properties enter the map, each starting as missing; optional
                // properties are never validated here, whatever value they are given.
                if (property.Necassary) {
                    if (invalidParameter.ContainsKey(property.Name)) { // Cannot happen, if contract was created correctly
                        MainController.writeDebug(this, "Invalid double property " + property.Name + " in for command " + command.Name + ". If you read this please inform the developer, thx.");
                    }
                    invalidParameter.Add(property.Name, new Tuple<JSONCommand_Contract.Property, InvalidParametersException.InvalidationType>(property, InvalidParametersException.InvalidationType.missing));
                }
            }

            // Check format
            foreach (KeyValuePair<String, String> parameterPair in this.Paremeter) {
                // Keys absent from the map, whether optional or unknown, are skipped. A required
                // key leaves the map when CheckValue accepts its value and is marked invalidFormat
                // otherwise. Example: if pos and duration are required and pos passes but duration
                // fails, the map ends with duration as invalidFormat; if duration was never given,
                // it stays missing.
                if (invalidParameter.ContainsKey(parameterPair.Key)) {
                    JSONCommand_Contract.Property property = invalidParameter[parameterPair.Key].Item1;
                    if (!CommandFactory_JSON.CheckValue(property, parameterPair.Value)) {
                        // Not OK, update Info
                        invalidParameter[parameterPair.Key] = new Tuple<JSONCommand_Contract.Property, InvalidParametersException.InvalidationType>(property, InvalidParametersException.InvalidationType.invalidFormat);
                    } else {
                        // Value is ok
                        invalidParameter.Remove(parameterPair.Key);
                    }
                }
            }

            // Everything still in the map is reported in one exception, keeping only each reason
            // and dropping the contract property objects.
            if (invalidParameter.Count > 0) {
                Dictionary<String, InvalidParametersException.InvalidationType> mappedParameters = new Dictionary<string, InvalidParametersException.InvalidationType>();
                foreach (KeyValuePair<String, Tuple<JSONCommand_Contract.Property, InvalidParametersException.InvalidationType>> kvPair in invalidParameter) {
                    mappedParameters.Add(kvPair.Key, kvPair.Value.Item2);
                }
                throw new InvalidParametersException(mappedParameters);
            }
        }

        public JSON_Parsable getCommand() {
            ICommand jsonCommand = CommandFactory_JSON.getCommandByName(this.CommandName);
            // A null result also fails the 'is' test and so ends in InvalidCastException.
            if (!(jsonCommand is JSON_Parsable)) {
                throw new InvalidCastException("Given command " + this.CommandName + " is not JSON parsable!");
            }
            return (JSON_Parsable)jsonCommand;
        }

        public JSON_Parsable getInitializedCommand() {
            JSON_Parsable outputCommand = this.getCommand();
            // JObject.FromObject gives an object whose values are all JSON strings, so duration
            // arrives at JSON_Init as "3000", not 3000.
            JObject outputCommandParams = JObject.FromObject(this.Paremeter);
            outputCommand.JSON_Init(outputCommandParams);
            return outputCommand;
        }

        /// <summary>
        /// Example:
        /// {
        ///		"cmdName": "highlight",
        ///  	"params": {
        ///			"pos": "center",
        ///			"duration": "3000",
        ///			"image": "https://on.the/other/side",
        ///			"effect": "bounce"
        ///		}
        ///	}
        /// </summary>
        public static Macro FromJSON(String json) {
            Dictionary<String, Object> macro = JSON_Helper.parseJSON(json);

            String cmdName = null;
            // cmdName must exist and be non-null, otherwise the whole input is quoted in a
            // JsonSerializationException. params may be absent, which yields a macro with no
            // parameters.
            if (!macro.ContainsKey("cmdName") || macro["cmdName"] == null) {
                throw new JsonSerializationException("Missing field cmdName in given JSON: " + json);
            } else {
                cmdName = macro["cmdName"].ToString();
            }

            Dictionary<String, String> paras = new Dictionary<String, String>();
            if (macro.ContainsKey("params")) {
                // params must be a JSON object here, or the cast throws. Each value is stored
                // through ToString, so the JSON number 3000 and the string "3000" both end up as
                // "3000".
                foreach (KeyValuePair<String, JToken> kvPair in (JObject)macro["params"]) {
                    if (kvPair.Value != null) {
                        paras.Add(kvPair.Key, kvPair.Value.ToString());
                    }
                }
            }
            Macro outputMacro = new Macro(cmdName, paras);

            return outputMacro;
        }

        public JObject GetJSON() {
            JObject jObj = new JObject();
            // Writes the same shape FromJSON reads and always includes params, even when it is
            // empty, so the two methods round-trip.
            jObj["cmdName"] = this.CommandName;

            // Params
            JObject jParams = new JObject();
            foreach (KeyValuePair<string, string> kvPair in this.Paremeter) {
                jParams[kvPair.Key] = kvPair.Value;
            }
            jObj["params"] = jParams;

            return jObj;
        }

        public Macro getCopy() {
            // Round-tripping through JSON text gives the copy its own parameter dictionary, so
            // editing one macro's parameters leaves the other unchanged.
            return Macro.FromJSON(this.GetJSON().ToString());
        }

        public override string ToString() {
            // Only the name is shown, so two macros of the same command with different parameters
            // print alike.
            return this.CommandName;
        }
    }
}
