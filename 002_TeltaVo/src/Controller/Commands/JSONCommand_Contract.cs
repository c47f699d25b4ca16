using System;
using System.Collections.Generic;

namespace TeltaVo.Controller.Commands
{
    /// <summary>
    /// Describes a JSON command: its name, description and parameters.
    /// </summary>
    public class JSONCommand_Contract
    {
        public class Property : IComparable<Property>
        {
            public string Name { get; private set; }
            public string TypeName { get; private set; }
            public string Description { get; private set; }
            public bool Necassary { get; private set; }
            public Type CustomEditingCellType { get; private set; }

            public Property(string name, string typeName, string description, bool required = false, Type customCell = null)
            {
                Name = name;
                TypeName = typeName;
                Description = description;
                Necassary = required;
                CustomEditingCellType = customCell;
            }

            /// <summary>
            /// Necessary properties come first.
            /// </summary>
            public int CompareTo(Property other)
            {
                return other.Necassary.CompareTo(Necassary);
            }
        }

        public string Name { get; private set; }
        public string Description { get; private set; }
        public List<Property> Properties { get; private set; }

        public JSONCommand_Contract(string name, string description, params Property[] properties)
        {
            Name = name;
            Description = description;
            Properties = new List<Property>(properties);
        }
    }
}
