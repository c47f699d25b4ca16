using System;

namespace TeltaVo.Plugins.UserInterfaces {
    /// <summary>
    /// Exception where key combination is already used by some other action or program
    /// </summary>
    public class KeyCombinationInUseException : Exception {
        /// <summary>
        /// Key combination that is already used
        /// </summary>
        public string KeyCombination { get; set; }
        /// <summary>
        /// KeyCombination is not set by this constructor; callers assign it.
        /// </summary>
        public KeyCombinationInUseException(string message) : base(message) {
        }
    }
}
