using System;
using System.Runtime.Serialization;

namespace LorveVel;

public class TypeNameConverter : SerializationBinder
{
  public override Type BindToType(string assemblyName, string typeName)
  {
    var type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));

    return type;
  }
}
