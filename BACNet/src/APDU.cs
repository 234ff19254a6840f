/*
 * Turns a PDU's leading byte into an object and back. Pdu writes a single header byte that carries
 * its type in the high four bits. PduParser reads one byte from the stream and takes its high four
 * bits as the type. It then hands that byte and the stream to the IPduParser registered for the
 * type, which reads the rest of the PDU. GetDefault builds a parser that registers seven PDU
 * types.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BACNet
{
    public class Pdu
    {
        public virtual PduTypeEnum PduType { get; }

        protected virtual byte[] GetHeader()
        {
            // The type goes into the high nibble and the low nibble stays zero; for example, type
            // 3 gives the header 0x30.
            return new[] { (byte)(((byte)PduType) << 4) };
        }

        public virtual List<byte> GetBytes()
        {
            return new List<byte>(GetHeader());
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Comparing runtime types means a subclass never equals a base Pdu, even when both
            // have the same PduType.
            return obj.GetType() == GetType() && Equals((Pdu)obj);
        }

        /// <summary>
        /// Only the type is compared, so two plain Pdu objects of the same type are equal.
        /// </summary>
        protected bool Equals(Pdu other)
        {
            return PduType == other.PduType;
        }

        public override int GetHashCode()
        {
            return (int)PduType;
        }

        public static bool operator ==(Pdu left, Pdu right)
        {
            // The static object.Equals returns true when both sides are null and false when only
            // one is; otherwise it calls the virtual Equals.
            return Equals(left, right);
        }

        public static bool operator !=(Pdu left, Pdu right)
        {
            return !Equals(left, right);
        }

    }

    public class PduParser
    {
        public Dictionary<PduTypeEnum, IPduParser> SubParsers { get; }



        public PduParser(Dictionary<PduTypeEnum, IPduParser> subParsers)
        {
            SubParsers = subParsers;
        }



        public Pdu Parse(Stream stream, bool deepParse = false)
        {
            // At end of stream ReadByte returns -1, which this cast turns into 0xFF, so the type
            // read is 15.
            var header = (byte)stream.ReadByte();
            var pduTypeEnum = (PduTypeEnum)(header >> 4);

            if (SubParsers.ContainsKey(pduTypeEnum))
            {
                return SubParsers[pduTypeEnum].Parse(header, stream, deepParse);
            }

            // A type with no registered sub-parser ends the parse here with an exception.
            throw new ArgumentOutOfRangeException();
        }


        
        public static Pdu SParse(Stream stream, bool deepParse = false)
        {
            // Each call builds a new parser and a new dictionary of sub-parsers.
            return GetDefault().Parse(stream, deepParse);
        }


        public static PduParser GetDefault()
        {
            return new PduParser(GetDefaultPduParsers());
        }

        public static Dictionary<PduTypeEnum, IPduParser> GetDefaultPduParsers()
        {
            return new Dictionary<PduTypeEnum, IPduParser>
            {
                { PduTypeEnum.ConfirmedRequest,new ConfirmedRequestParser()},
                { PduTypeEnum.UnconfirmedRequest,new Parsing.UnconfirmedRequestParser()},
                { PduTypeEnum.SimpleAck,new SimpleAckParser()},
                { PduTypeEnum.ComplexAck,new ComplexAckParser()},
                { PduTypeEnum.Error,new ErrorParser()},
                { PduTypeEnum.Reject,new RejectParser()},
                { PduTypeEnum.Abort,new AbortPduParser()},
            };
        }
    }
}
