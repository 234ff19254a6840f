/*
 * DeviceObject.Get raises this for an unknown child; it keeps the identifier for callers and puts
 * it in the message.
 */
using System;

namespace BACNet.Models
{
    public class ObjectNotFoundException : ApplicationException
    {
        public ObjectIdentifier ObjectIdentifier { get; }

        public ObjectNotFoundException(ObjectIdentifier objectIdentifier) : base($"Object {objectIdentifier} not found")
        {
            ObjectIdentifier = objectIdentifier;
        }
    }
}
