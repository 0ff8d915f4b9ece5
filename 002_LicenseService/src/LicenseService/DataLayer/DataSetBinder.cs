using System;
using System.Data;
using System.Runtime.Serialization;

namespace LicenseService.DataLayer
{
    public class DataSetBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            return typeof(DataSet);
        }
    }
}
