using System;
using System.Data;
using System.Runtime.Serialization;

namespace LicenseService.DataLayer
{
    public class DataSetBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // the framework's own types inside a DataSet (its System.Version, System.Data's types)
            // bind as usual; the client's typed DataSets become plain DataSets
            if (assemblyName.StartsWith("mscorlib,") || assemblyName.StartsWith("System.Data,"))
                return null;
            return typeof(DataSet);
        }
    }
}
