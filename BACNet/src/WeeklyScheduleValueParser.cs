/*
 * Flattens a BACnet weekly schedule into one text, returned as a CharacterStringValue. The tag
 * must hold exactly seven day lists, each a sequence of time/value pairs, written in tag order.
 * Each day ends in its own ";", so an all-empty week gives ";;;;;;;". Within a day, every event is
 * the compact time, then a label, a length and the value text, all comma-separated. Date and time
 * text comes from the shared DateParser and TimeParser.
 */
using BACNet.Models;
using System;
using System.Collections;
using System.Linq;
using System.Text;

namespace BACNet
{
	public class WeeklyScheduleValueParser : PropValueParserBase
	{

       /// <summary>
       /// Reused for every Date and Time tag met while walking the events.
       /// </summary>
       private DateValueParser DateParser = new DateValueParser();
       private TimeValueParser TimeParser = new TimeValueParser();

		public override PropertyValue Parse(ComplexTag tag)
		{

			if (tag.SubTags.Length != 7) throw new ParsingException("Expected 7 tags of value");

			string value = "";

			// The foreach casts each day to ComplexTag, so every one of the seven sub-tags must be
			// a list.
			foreach (ComplexTag subComplexTag in tag.SubTags)
			{
				int maxval = subComplexTag.SubTags.Length;
				if (maxval % 2 != 0) throw new ParsingException("Expected pairs of time and value tags");
				// dayStart marks where this day's text begins, so a comma goes only between events
				// of the same day, never before the first.
				int dayStart = value.Length;
				for (int v = 0; v < maxval; v += 2)
				{

					//	Events for one day
					//----------------------
					AppTag subTag1 = (AppTag)subComplexTag.SubTags[v];
					AppTag subTag2 = (AppTag)subComplexTag.SubTags[v + 1];
					// An event whose value is Null is dropped, separator included.
					if (subTag2.TagType == AppTag.TypeEnum.Null) continue;
					if (value.Length != dayStart) value += ",";
					// The time is written with a trailing comma before the value fields. Example:
					// a day with a Boolean true event then a false one gives
					// "<time1>,1,1,1,<time2>,1,1,0;".
					TimeValue eventTime = TimeParser.GetTimePropertyValue(subTag1);
					value += eventTime.Value.ToCompactString() + ",";

					if (subTag2.TagType == AppTag.TypeEnum.Boolean)
					{
						// A Boolean's value is held in ValLenType, not in Content. Zero writes
						// "1,1,0" and any other value writes "1,1,1".
						if (subTag2.ValLenType == 0)
						{
							value += "1,1,0";
						}
						else
						{
							value += "1,1,1";
						}
					}
					else if (subTag2.TagType == AppTag.TypeEnum.UnsignedInteger)
					{
						{
							// Other types are written as numeric TagType, text length and text.
							// For example, an unsigned 300 gives its type number followed by
							// ",3,300".
							uint number = subTag2.ToUInt32();
							string valToS = number.ToString();
							string LabelInfo = ((uint)subTag2.TagType).ToString();
							string lenInfo = valToS.Length.ToString();
							value += LabelInfo + "," + lenInfo + "," + valToS;
						}
					}
					else if (subTag2.TagType == AppTag.TypeEnum.SignedInteger)
					{
						{
							int number = subTag2.ToInt32();
							string valToS = number.ToString();
							string LabelInfo = ((uint)subTag2.TagType).ToString();
							string lenInfo = valToS.Length.ToString();
							value += LabelInfo + "," + lenInfo + "," + valToS;
						}
					}
					else if (subTag2.TagType == AppTag.TypeEnum.Real)
					{
						{
							float number = subTag2.ToFloat();
							string valToS = number.ToString();
							string LabelInfo = ((uint)subTag2.TagType).ToString();
							string lenInfo = valToS.Length.ToString();
							value += LabelInfo + "," + lenInfo + "," + valToS;
						}
					}
					else if (subTag2.TagType == AppTag.TypeEnum.Double)
					{
						{
							double number = subTag2.ToDouble();
							string valToS = number.ToString();
							string LabelInfo = ((uint)subTag2.TagType).ToString();
							string lenInfo = valToS.Length.ToString();
							value += LabelInfo + "," + lenInfo + "," + valToS;
						}
					}
					else if (subTag2.TagType == AppTag.TypeEnum.OctetString)
					{
						{
							// Uppercase hex without separators, so the length is twice the octet
							// count.
							string valToS = BitConverter.ToString(subTag2.Content.ToArray()).Replace("-", "");
							string LabelInfo = ((uint)subTag2.TagType).ToString();
							string lenInfo = valToS.Length.ToString();
							value += LabelInfo + "," + lenInfo + "," + valToS;
						}
					}
					else if (subTag2.TagType == AppTag.TypeEnum.CharacterString)
					{
						{
							// The first octet picks the character set. The length written is the
							// decoded character count, not the octet count.
							if (subTag2.Content.Length == 0) throw new ParsingException("Expected encoding octet in character string");
							CharacterStringValue.EncodingTypeEnum encoding = (CharacterStringValue.EncodingTypeEnum)subTag2.Content[0];

							byte[] strBytes = subTag2.Content.Skip(1).ToArray();
							Encoding enc = GetEncoding(encoding);
							string bString = enc.GetString(strBytes);
							string valToS = bString;
							string LabelInfo = ((uint)subTag2.TagType).ToString();
							string lenInfo = valToS.Length.ToString();
							value += LabelInfo + "," + lenInfo + "," + valToS;
						}
					}

					else if (subTag2.TagType == AppTag.TypeEnum.BitString)
					{
						// Bits are written most significant first with padding excluded: content
						// {0x03, 0xA0} gives "10100", length 5.
						byte[] bytes = subTag2.Content;
						if (bytes.Length == 0) throw new ParsingException("Expected unused bits octet in bit string");
						byte bitsPadding = bytes[0]; // first octet contains number of unused bits.

						BitArray bits = new BitArray(bytes.Skip(1).Reverse().ToArray());
						bool[] booleanBits = new bool[bits.Length];

						bits.CopyTo(booleanBits, 0);
						booleanBits = booleanBits.Reverse().ToArray();

						var count = (bytes.Length - 1) * 8 - bitsPadding;
						string result = "";
						for (var i = 0; i < count; i++)
						{
							if (booleanBits[i])
							{
								result += "1";
							}
							else
							{
								result += "0";
							}
						}

						string valToS = result;
						string LabelInfo = ((uint)subTag2.TagType).ToString();
						string lenInfo = valToS.Length.ToString();
						value += LabelInfo + "," + lenInfo + "," + valToS;

					}
					else if (subTag2.TagType == AppTag.TypeEnum.Enumerated)
					{
						{
							uint number = subTag2.ToUInt32();
							string valToS = number.ToString();
							string LabelInfo = ((uint)subTag2.TagType).ToString();
							string lenInfo = valToS.Length.ToString();
							value += LabelInfo + "," + lenInfo + "," + valToS;
						}
					}

					else if (subTag2.TagType == AppTag.TypeEnum.Date)
					{
						{
							// Date and time values reuse the shared parsers and are written in
							// compact text form.
							DateValue date = DateParser.GetDatePropertyValue(subTag2);
							string valToS = date.Value.ToCompactString();
							string LabelInfo = ((uint)subTag2.TagType).ToString();
							string lenInfo = valToS.Length.ToString();
							value += LabelInfo + "," + lenInfo + "," + valToS;
						}
					}
					else if (subTag2.TagType == AppTag.TypeEnum.Time)
					{
						{
							TimeValue time = TimeParser.GetTimePropertyValue(subTag2);
							string valToS = time.Value.ToCompactString();
							string LabelInfo = ((uint)subTag2.TagType).ToString();
							string lenInfo = valToS.Length.ToString();
							value += LabelInfo + "," + lenInfo + "," + valToS;
						}
					}
					else if (subTag2.TagType == AppTag.TypeEnum.ObjectIdentifier)
					{
						{
							ObjectIdentifier objectId = subTag2.ToObjectIdentifier();
							string objectType = ((int)objectId.ObjectType).ToString();
							string instanceNumber = objectId.InstanceNumber.ToString();
							// Object identifiers use the fixed label "12" and no length, followed
							// by the object type number and the instance number.
							value += "12" + "," + objectType + "," + instanceNumber;
						}
					}


				}
				// Every day gets its ";", even one with no events or only Null events, so each day
				// stays separable in the text.
				value += ";";
			}
			return new CharacterStringValue(value);
		}

		public static string GetText(Tag tag)
		{
			if (tag.Content.Length == 0) throw new ParsingException("Expected encoding octet in character string");
			CharacterStringValue.EncodingTypeEnum encoding = (CharacterStringValue.EncodingTypeEnum)tag.Content[0];

			byte[] strBytes = tag.Content.Skip(1).ToArray();
			Encoding enc = GetEncoding(encoding);
			return enc.GetString(strBytes);
		}

		/// <summary>
		/// A character-set octet other than the six listed throws ArgumentOutOfRangeException.
		/// </summary>
		private static Encoding GetEncoding(CharacterStringValue.EncodingTypeEnum encodingType)
		{
			switch (encodingType)
			{
				case CharacterStringValue.EncodingTypeEnum.Utf8:
					return Encoding.UTF8;
				case CharacterStringValue.EncodingTypeEnum.Ibm:
					return Encoding.GetEncoding(850);
				case CharacterStringValue.EncodingTypeEnum.JisX0208:
					return Encoding.GetEncoding(20932);
				case CharacterStringValue.EncodingTypeEnum.Ucs4:
					return new UTF32Encoding(true, false);
				case CharacterStringValue.EncodingTypeEnum.Ucs2:
					return Encoding.BigEndianUnicode;
				case CharacterStringValue.EncodingTypeEnum.Iso88951:
					return Encoding.GetEncoding(28591);
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public override ArrayBase ParseArray(ComplexTag tag)
		{
			// A weekly schedule is never read as an array; this always throws.
			throw new ParsingException("WeeklYSchedule not Array");
		}
	}
}
