/*
 * Holds descriptive metadata about a callable node function and formats it as a signature string.
 * Instances are filled either from another instance, by copying every field, or from a
 * FunctionInfo plus a name and reflected method. The reflected method and the setter delegate are
 * excluded from serialization.
 */
using MelviLix.Attributes;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Web.Script.Serialization;

namespace MelviLix.NameSpace
{
    [Serializable]
    public class NodeFunctionInfo
    {
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public ParameterTypeInfo[] Parameters;
        /// <summary>
        /// After binary or JavaScriptSerializer deserialization these two fields are null and must
        /// be set again.
        /// </summary>
        [NonSerialized]
        [ScriptIgnore]
        public MethodInfo MethodInfo;
        [NonSerialized]
        [ScriptIgnore]
        public Action<object, object> setterFunc;
        public string Controls { get; set; }
        public bool FunctionTaskRun { get; set; }
        public bool Hidden { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public NodeFunctionInfo() { }
        protected NodeFunctionInfo(NodeFunctionInfo source) { Init(source); }
        /// <summary>
        /// Init copies only the display settings from the FunctionInfo, so Parameters stays null
        /// unless assigned later.
        /// </summary>
        public NodeFunctionInfo(string functionName, FunctionInfo source, MethodInfo methodInfo)
        {
            Init(source);
            Name = functionName;
            MethodInfo = methodInfo;

        }

        /// <summary>
        /// Parameters is copied by reference, so both instances share one array and edits to its
        /// elements show in both.
        /// </summary>
        public void Init(NodeFunctionInfo source)
        {
            Name = source.Name;
            Parameters = source.Parameters;
            Controls = source.Controls;
            DisplayName = source.DisplayName;
            FunctionTaskRun = source.FunctionTaskRun;
            Description = source.Description;
            Hidden = source.Hidden;
            Image = source.Image;
            MethodInfo = source.MethodInfo;
            setterFunc = source.setterFunc;
        }

        /// <summary>
        /// Leaves Name, Parameters, MethodInfo and setterFunc untouched.
        /// </summary>
        public void Init(FunctionInfo source)
        {
            Controls = source.Controls;
            DisplayName = source.DisplayName;
            FunctionTaskRun = source.FunctionTaskRun;
            Description = source.Description;
            Hidden = source.Hidden;
            Image = source.Image;
        }

        public override string ToString()
        {
            string ret = Name + "(";
            if (Parameters != null)
            {
                foreach (var Parameter in Parameters)
                {
                    ret += Parameter.Name + ", ";
                }
                // For Name "Add" with parameters a and b, "Add(a, b, " loses its trailing ", " and
                // becomes "Add(a, b)"; null or empty Parameters give "Add()".
                if (Parameters.Length > 0)
                    ret = ret.Remove(ret.Length - 2, 2);
            }
            ret += ")";
            return ret;
        }
    }
}
