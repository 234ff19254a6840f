/*
 * Data contract carrying a CSV file name and a property string.
 */
using System.Runtime.Serialization;


namespace snmp_import
{
     [DataContract]
    public class Parameters
    {
        [DataMember]
        public string CSVFile { get; set; }
        [DataMember]
        public string Property { get; set; }
    }
}
