/*
 * Data contract pairing a command name with its parameters for serialization.
 */
using System.Runtime.Serialization;

namespace snmp_import
{
    [DataContract]
    public class Command
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public Parameters Parameters { get; set; }
    }
}
