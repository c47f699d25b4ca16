using Newtonsoft.Json.Linq;

namespace TeltaVo.Controller.Commands
{
    /// <summary>
    /// Command that is built from JSON parameters described by its contract.
    /// </summary>
    public interface JSON_Parsable : ICommand
    {
        /// <summary>
        /// May throw when required parameters are missing or invalid.
        /// </summary>
        void JSON_Init(JObject parameter);
        JSONCommand_Contract getContract();
    }
}
