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
        /// This and setterFunc are excluded from binary and JavaScriptSerializer output, so a
        /// deserialized copy has both null.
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
        protected NodeFunctionInfo(NodeFunctionInfo car) { Init(car); }
        /// <summary>
        /// Init(FunctionInfo) sets neither Name nor MethodInfo, so they come from the arguments;
        /// Parameters stays null here.
        /// </summary>
        public NodeFunctionInfo(string functionName, FunctionInfo car, MethodInfo methodInfo)
        {
            Init(car);
            Name = functionName;
            MethodInfo = methodInfo;

        }

        public void Init(NodeFunctionInfo car)
        {
            Name = car.Name;
            // The array is shared by reference, so changing an element changes both descriptions.
            Parameters = car.Parameters;
            Controls = car.Controls;
            DisplayName = car.DisplayName;
            FunctionTaskRun = car.FunctionTaskRun;
            Description = car.Description;
            Hidden = car.Hidden;
            Image = car.Image;
            MethodInfo = car.MethodInfo;
            setterFunc = car.setterFunc;
        }

        public void Init(FunctionInfo car)
        {
            Controls = car.Controls;
            DisplayName = car.DisplayName;
            FunctionTaskRun = car.FunctionTaskRun;
            Description = car.Description;
            Hidden = car.Hidden;
            Image = car.Image;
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
                // Drops the trailing ", ", e.g. "Run(a, b, " becomes "Run(a, b"; null or empty
                // Parameters gives "Run()".
                if (Parameters.Length > 0)
                    ret = ret.Remove(ret.Length - 2, 2);
            }
            ret += ")";
            return ret;
        }
    }
}
