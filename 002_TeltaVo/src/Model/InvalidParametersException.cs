/*
 * Exception that maps each failing parameter name to whether it was missing or malformed;
 * Macro.CheckIfValid builds it so callers can report every bad parameter at once.
 */
using LansaRio;
using TeltaVo.Controller;
using TeltaVo.Controller.Commands;
using System;
using System.Collections.Generic;

namespace TeltaVo.Model {
    public class InvalidParametersException : Exception {
        public Dictionary<String, InvalidationType> InvalidParameter { get; private set; }

        public InvalidParametersException(Dictionary<string, InvalidationType> invalidParameter) {
            this.InvalidParameter = invalidParameter;
        }

        public enum InvalidationType {
            missing, invalidFormat
        }
    }
}
