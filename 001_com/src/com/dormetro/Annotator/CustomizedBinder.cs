using System;
using System.Runtime.Serialization;

namespace com.dormetro.annotator
{
    sealed class CustomizedBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            typeName = typeName.Replace("Annotator", "com.dormetro.annotator");
            assemblyName = assemblyName.Replace("Annotator", "com.dormetro.annotator");
            return Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
        }
    }
}
