// Stand-in for the OPC server's data-type enum. The server that loads the BACnet library is a host
// program that is not here; SupportInformation only maps value types to these members.

/// <summary>
/// OPC data type of a tag.
/// </summary>
public enum MOpcDtEnum
{
    Bool,
    Int32,
    UInt16,
    UInt32,
    Float,
    Double,
    String,
    DateTime,
    ByteString
}
