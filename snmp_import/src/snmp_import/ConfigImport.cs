/*
 * Serializable import request; DeviceConfigPath lacks DataMember, so data contract serializers
 * skip it.
 */
using System.Runtime.Serialization;

namespace snmp_import
{
    [DataContract]
    public class ConfigImport
    {
        [DataMember]
        public Command Command { get; set; }
        [DataMember]
        public DeviceProperties Properties { get; set; }
        public string DeviceConfigPath { get; set; }
    }
}
