using Newtonsoft.Json.Linq;

namespace TeltaVo.Controller.JSON_Queries
{
    /// <summary>
    /// A query a JSON client can send; found by reflection and created with its parameterless
    /// constructor.
    /// </summary>
    public abstract class Absctract_JSON_Query
    {
        public abstract string Name { get; }

        /// <summary>
        /// Returns the result, or null for an empty one.
        /// </summary>
        public abstract JToken exceutQuery(JObject parameter);
    }
}
