/*
 * Serializable set of device connection settings, every one held as a string, so no numeric
 * parsing or range check happens here. Each member has its own Order value, and the serializer
 * writes members sorted by Order instead of alphabetically.
 */
using System.Runtime.Serialization;

namespace snmp_import
{
    [DataContract]
    public class DeviceProperties
    {
        [DataMember(Order = 1)]
        public string hostname { get; set; }
        [DataMember(Order = 2)]
        public string version { get; set; }
        [DataMember(Order = 3)]
        public string maxoids { get; set; }
        [DataMember(Order = 4)]
        public string community { get; set; }
        [DataMember(Order = 5)]
        public string communityforwrite { get; set; }

        [DataMember(Order = 6)]
        public string typedevice { get; set; }
        [DataMember(Order = 7)]
        public string AnswerTimeOut { get; set; }
        /// <summary>
        /// Order jumps from 7 to 9; the serializer only sorts by Order, so the gap leaves the
        /// output sequence unchanged.
        /// </summary>
        [DataMember(Order = 9)]
        public string RepeatCount { get; set; }

        [DataMember(Order = 10)]
        public string securityName { get; set; }


        [DataMember(Order = 11)]
        public string securityEngineID { get; set; }
        [DataMember(Order = 12)]
        public string securityLevel { get; set; }
        [DataMember(Order = 13)]
        public string algaut { get; set; }
        [DataMember(Order = 14)]
        public string pswaut { get; set; }
        [DataMember(Order = 15)]
        public string algshifr { get; set; }
        [DataMember(Order = 16)]
        public string pswshifr { get; set; }

        [DataMember(Order = 17)]
        public string contextName { get; set; }
        [DataMember(Order = 18)]
        public string contextEngineID { get; set; }
    }
}
