using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace MelviLix.Helpers
{
    /// <summary>
    /// Maps System.Drawing Color, Size and Point, and Lists of them, to MelviLix.Drawing. Names
    /// that cannot be resolved are collected in ErrorReport instead of throwing.
    /// </summary>
    public class DrawingTypeConverter : SerializationBinder
    {
        public string ErrorReport { get; set; }
        public DrawingTypeConverter()
        {
            ErrorReport = "";
        }
        public override Type BindToType(string assemblyName, string typeName)
        {
            //This is to allow deserializing classes created before the host and plugins was reworked
            if (assemblyName.Contains(", PublicKeyToken=null"))
            {
                //Cut to last , before
                assemblyName = assemblyName.Substring(0, assemblyName.IndexOf(","));
            }

            //Set type
            Type typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));

            //Change drawing namespaces
            if (typeName.Contains("System.Drawing.Color"))
            {
                typeToDeserialize = ChangeNameSpace("System.Drawing.Color", typeName, "MelviLix.Drawing.Color", "MelviLix");
            }
            if (typeName.Contains("System.Drawing.Size"))
            {
                typeToDeserialize = ChangeNameSpace("System.Drawing.Size", typeName, "MelviLix.Drawing.Size", "MelviLix");
            }
            if (typeName.Contains("System.Drawing.Point"))
            {
                typeToDeserialize = ChangeNameSpace("System.Drawing.Point", typeName, "MelviLix.Drawing.Point", "MelviLix");
            }

            //Failed to deserialize
            if (typeToDeserialize == null)
            {
                // The header is added once. Each failed name is then appended on its own line.
                if (ErrorReport == "")
                {
                    ErrorReport = "Error deserializing types: " + "\n";
                }
                ErrorReport = ErrorReport + typeName + "\n";
                Console.WriteLine("Error deserializing type: " + typeName);
            }
            return typeToDeserialize;
        }

        /// <summary>
        /// Handles only a List of the filtered type or the exact type. Anything else gives null,
        /// which counts as a failure.
        /// </summary>
        private Type ChangeNameSpace(string filter, string oldTypeName, string newTypeName, string newAssemblyName)
        {
            if (oldTypeName.Contains("System.Collections.Generic.List`1[[" + filter + ","))
            {
                return Type.GetType(String.Format("{0}", "System.Collections.Generic.List`1[[" + newTypeName + ", " + newAssemblyName + "]]"));
            }
            else if (oldTypeName == filter)
            {
                return Type.GetType(String.Format("{0}, {1}", newTypeName, newAssemblyName));
            }
            return null;
        }
    }
}
