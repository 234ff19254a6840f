/*
 * Parses unconfirmed-request PDUs: the service-choice byte is read first, then the rest of the
 * stream becomes the service request. A shallow parse keeps the remaining bytes unparsed, while a
 * deep parse looks up a service-specific parser for I-Am or Who-Is and falls back to the same
 * raw-bytes parser for any other choice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BACNet.Utils;

namespace BACNet.Parsing
{
  public class UnconfirmedRequestParser : IPduParser
  {
    private readonly UnconfirmedRequestParserBase _defaultParser = new UnconfirmedRequestParserBase();

    private readonly Dictionary<UnconfirmedServiceChoiceEnum, UnconfirmedRequestParserBase> _parsers =
      new Dictionary<UnconfirmedServiceChoiceEnum, UnconfirmedRequestParserBase>
      {
        {UnconfirmedServiceChoiceEnum.IAm, new IAmServiceParser()},
        {UnconfirmedServiceChoiceEnum.WhoIs, new WhoIsServiceParser()}
      };

    /// <summary>
    /// head is passed along but never read; the stream must be positioned at the service-choice
    /// byte.
    /// </summary>
    public Pdu Parse(byte head, Stream stream, bool deepParse = false)
    {
      var unConfirmedRequest = GetUnConfirmedRequest(head, stream);
      unConfirmedRequest.ServiceRequest = deepParse
        ? GetServiceRequest(unConfirmedRequest.ServiceChoice, stream)
        : _defaultParser.Parse(stream);

      return unConfirmedRequest;
    }

    private UnconfirmedRequestPdu GetUnConfirmedRequest(byte head, Stream stream)
    {
      // At end of stream ReadByte returns -1, which casts to an undefined enum value and so takes
      // the fallback parser in a deep parse.
      return new UnconfirmedRequestPdu
      {
        ServiceChoice = (UnconfirmedServiceChoiceEnum) stream.ReadByte()
      };
    }

    private UnConfirmedServiceRequest GetServiceRequest(UnconfirmedServiceChoiceEnum serviceChoice, Stream stream)
    {
      UnconfirmedRequestParserBase parser;
      if (!_parsers.TryGetValue(serviceChoice, out parser))
        parser = _defaultParser;
      return parser.Parse(stream);
    }
  }

  public class UnconfirmedRequestParserBase
  {
    public virtual UnConfirmedServiceRequest Parse(Stream stream)
    {
      return new UnSpecifiedUnconfirmedServiceRequest(EnumHlp.ReadToEnd(stream));
    }
  }

  public class IAmServiceParser : UnconfirmedRequestParserBase
  {
    /// <summary>
    /// I-Am needs exactly four application tags in order: device identifier, maximum APDU length,
    /// segmentation support and vendor id; any other count throws ApplicationException.
    /// </summary>
    public override UnConfirmedServiceRequest Parse(Stream stream)
    {
      var tags = TagParser.ReadAppSequence(stream, 4);
      if (tags.Length != 4)
      {
        throw new ApplicationException("The number of tags does not meet expectations");
      }

      var request = new IAmRequest()
      {
        IamDeviceIdentifier = tags[0].ToObjectIdentifier(),
        MaxApduLengthAccepted = tags[1].ToUInt32(),
        SegmentationSupported = tags[2].ToEnum<SegmentationEnum>(),
        VendorId = tags[3].ToUInt16()
      };

      return request;
    }
  }

  public class WhoIsServiceParser : UnconfirmedRequestParserBase
  {
    /// <summary>
    /// Who-Is limits are optional context tags 0 and 1; a missing tag leaves that limit unset, so a
    /// bare Who-Is sets neither.
    /// </summary>
    public override UnConfirmedServiceRequest Parse(Stream stream)
    {
      var seq = TagParser.ReadSequence(stream, 2);
      var whoIs = new WhoIsRequest();
      ContextTag lowLimitTag;
      if (seq.TryGetValue(0, out lowLimitTag))
        whoIs.LowLimit = lowLimitTag.ToUInt32();

      ContextTag highLimitTag;
      if (seq.TryGetValue(1, out highLimitTag))
        whoIs.HighLimit = highLimitTag.ToUInt32();
      return whoIs;
    }
  }
}
