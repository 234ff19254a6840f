/*
 * Flattens a BACnet exception-schedule property into one comma-delimited text, returned as a
 * CharacterStringValue. The sub-tags come in triples of period, time/value event list and
 * priority. Each triple with at least one event becomes an entry: a period code with its fields,
 * the priority, then the events, closed by ";". Every event is written as its compact time
 * followed by a label, a length and the value text. Date and time text comes from the shared
 * DateParser and TimeParser, and entries without events leave nothing in the output.
 */
using BACNet.Models;
using System;
using System.Collections;
using System.Linq;
using System.Text;

namespace BACNet
{
	public class ExceptionScheduleValueParser : PropValueParserBase
	{

       /// <summary>
       /// One parser of each kind is reused for every Date and Time tag met while walking the
       /// events.
       /// </summary>
       private DateValueParser DateParser = new DateValueParser();
       private TimeValueParser TimeParser = new TimeValueParser();

		public override PropertyValue Parse(ComplexTag tag)
		{

			// A count that is not a multiple of three is rejected before any text is built, so the
			// loop can always read v+1 and v+2.
			if (tag.SubTags.Length % 3 != 0) throw new ParsingException("ExceptionShedule - len%3 != 0");

			string value = "";

			int sizeTags = tag.SubTags.Length;

			for (int v = 0; v < sizeTags; v += 3)
			{

				string calData = "";

				//SaveOfCalendarData
				//---------------------
				ComplexTag subTag1 = tag.SubTags[v] as ComplexTag;
				// A ComplexTag period is decoded from its first sub-tag. A nested ComplexTag is
				// read as a pair of dates, and a ContextTag as a four-octet date or a three-octet
				// pattern. A plain tag at this position is read as an object identifier instead.
				if (subTag1 != null)
				{
					if (subTag1.SubTags.Length == 0) throw new ParsingException("ExceptionShedule - empty period");
					ComplexTag subTag1Dsc = subTag1.SubTags[0] as ComplexTag;
					if (subTag1Dsc != null)
					{
						ComplexTag subTag1DscSub = (ComplexTag)subTag1.SubTags[0];
						// Only a nested tag holding exactly two dates writes the range code "1,".
						// Any other count leaves calData empty, so the entry begins directly with
						// the priority.
						if (subTag1DscSub.SubTags.Length == 2)
						{
							string type = "1,";

							Tag tag_1 = subTag1DscSub.SubTags[0];
							if (tag_1.Content.Length < 4) throw new ParsingException("ExceptionShedule - expected date of 4 octets");
							int year = tag_1.Content[0];
							int month = tag_1.Content[1];
							int day = tag_1.Content[2];
							int dayOfWeek = tag_1.Content[3];

							// The year octet is an offset added to 1900, and any octet of 255
							// becomes null through ToNullable. Because null plus 1900 stays null,
							// a 255 year remains unset before ToCompactString formats the date.
							DateValue dat = new DateValue(ToNullable(year) + 1900, ToNullable(month), ToNullable(day), ToNullable(dayOfWeek));
							string val = dat.Value.ToCompactString();

							calData = type + val + ",";


							tag_1 = subTag1DscSub.SubTags[1];
							if (tag_1.Content.Length < 4) throw new ParsingException("ExceptionShedule - expected date of 4 octets");
							year = tag_1.Content[0];
							month = tag_1.Content[1];
							day = tag_1.Content[2];
							dayOfWeek = tag_1.Content[3];

							dat = new DateValue(ToNullable(year) + 1900, ToNullable(month), ToNullable(day), ToNullable(dayOfWeek));
							val = dat.Value.ToCompactString();

							calData += val + ",";
						}

					}
					else
					{
						ContextTag subTag1Cont = subTag1.SubTags[0] as ContextTag;
						if (subTag1Cont != null)
						{
							// A single date is written as "0," plus its compact text. The indexed
							// reads need no separate length check because this branch already
							// requires exactly four octets.
							if (subTag1Cont.Content.Length == 4)
							{
								string type = "0,";

								Tag tag_1 = subTag1.SubTags[0];
								int year = tag_1.Content[0];
								int month = tag_1.Content[1];
								int day = tag_1.Content[2];
								int dayOfWeek = tag_1.Content[3];

								DateValue dat = new DateValue(ToNullable(year) + 1900, ToNullable(month), ToNullable(day), ToNullable(dayOfWeek));
								string val = dat.Value.ToCompactString();

								calData = type + val + ",";

							}
							else if (subTag1Cont.Content.Length == 3)
							{
								// A three-octet pattern is written as "2," followed by month, day
								// and weekday, with zeros turned into wildcards. Example: octets
								// {5, 0, 3} give "2,05*3,", and {0, 0, 0} give "2,****,".
								string type = "2,";
								int month = subTag1Cont.Content[0];
								int day = subTag1Cont.Content[1];
								int dows = subTag1Cont.Content[2];

								string sMonth = "**";
								if (month != 0) sMonth = month.ToString("00");

								string sDay = "*";
								if (day != 0) sDay = day.ToString("0");

								string sDows = "*";
								if (dows != 0) sDows = dows.ToString("0");

								calData = type + sMonth + sDay + sDows + ",";
							}
							else
							{
								// Other content lengths still write the pattern code "2," but with
								// an empty field.
								string type = "2,";

								calData = type + ",";
							}

						}
					}

				}
				else
				{
					// In this branch the period must be a context tag. The instance number of its
					// object identifier is written after the code "3,".
					ContextTag subTag1Cont = tag.SubTags[v] as ContextTag;

					ObjectIdentifier calendarId = subTag1Cont.ToObjectIdentifier();
					string calendarNumber = calendarId.InstanceNumber.ToString();
					string type = "3,";

					calData = type + calendarNumber + ",";

				}

				//SaveOfInnerData
				//---------------------
				ComplexTag subTag2 = (ComplexTag)tag.SubTags[v + 1];
				// The priority follows the period text and precedes the events; for example,
				// priority 10 appends "10,".
				Tag priorityTag = tag.SubTags[v + 2];
				if (subTag2.SubTags.Length % 2 != 0) throw new ParsingException("ExceptionShedule - expected pairs of time and value tags");

				// The priority tag is read as an unsigned 16-bit value.
				int prior = priorityTag.ToUInt16();
				string strPriorityS = prior.ToString();
				calData += strPriorityS + ",";

				// The period and priority text joins the output only when at least one event
				// follows; otherwise it is discarded.
				if (subTag2.SubTags.Length != 0)
				{
					value += calData;
				}

				// Events are read as time/value pairs. A comma separates each event from the
				// previous one but not the first from the period text, which already ends in a
				// comma.
				for (int subi = 0; subi < subTag2.SubTags.Length; subi += 2)
				{
					//	Events for one day
					//----------------------
					if (subi != 0) value += ",";

					// The event time always comes first, with a trailing comma, whatever the value
					// type.
					AppTag timeTag = (AppTag)subTag2.SubTags[subi];

					TimeValue eventTime = TimeParser.GetTimePropertyValue(timeTag);
					value += eventTime.Value.ToCompactString() + ",";

					AppTag subTag2Sub = (AppTag)subTag2.SubTags[subi + 1];


					if (subTag2Sub.TagType == AppTag.TypeEnum.Boolean)
					{
						// A Boolean's value sits in ValLenType, not in Content. Zero writes
						// "1,1,0" and any other value writes "1,1,1".
						if (subTag2Sub.ValLenType == 0)
						{
							value += "1,1,0";
						}
						else
						{
							value += "1,1,1";
						}
					}
					else if (subTag2Sub.TagType == AppTag.TypeEnum.UnsignedInteger)
					{
						{
							// From here on each value is written as its numeric TagType, the
							// length of its text and the text itself. For example, an unsigned 42
							// gives its type number followed by ",2,42".
							uint number = subTag2Sub.ToUInt32();
							string valToS = number.ToString();
							string LabelInfo = ((uint)subTag2Sub.TagType).ToString();
							string lenInfo = valToS.Length.ToString();
							value += LabelInfo + "," + lenInfo + "," + valToS;
						}
					}
					else if (subTag2Sub.TagType == AppTag.TypeEnum.SignedInteger)
					{
						{
							int number = subTag2Sub.ToInt32();
							string valToS = number.ToString();
							string LabelInfo = ((uint)subTag2Sub.TagType).ToString();
							string lenInfo = valToS.Length.ToString();
							value += LabelInfo + "," + lenInfo + "," + valToS;
						}
					}
					else if (subTag2Sub.TagType == AppTag.TypeEnum.Real)
					{
						{
							float number = subTag2Sub.ToFloat();
							string valToS = number.ToString();
							string LabelInfo = ((uint)subTag2Sub.TagType).ToString();
							string lenInfo = valToS.Length.ToString();
							value += LabelInfo + "," + lenInfo + "," + valToS;
						}
					}
					else if (subTag2Sub.TagType == AppTag.TypeEnum.Double)
					{
						{
							double number = subTag2Sub.ToDouble();
							string valToS = number.ToString();
							string LabelInfo = ((uint)subTag2Sub.TagType).ToString();
							string lenInfo = valToS.Length.ToString();
							value += LabelInfo + "," + lenInfo + "," + valToS;
						}
					}
					else if (subTag2Sub.TagType == AppTag.TypeEnum.OctetString)
					{
						{
							// Octets become uppercase hex without separators, so the length is
							// twice the octet count: {0x0A, 0xFF} gives "0AFF" with length 4.
							string valToS = BitConverter.ToString(subTag2Sub.Content.ToArray()).Replace("-", "");
							string LabelInfo = ((uint)subTag2Sub.TagType).ToString();
							string lenInfo = valToS.Length.ToString();
							value += LabelInfo + "," + lenInfo + "," + valToS;
						}
					}
					else if (subTag2Sub.TagType == AppTag.TypeEnum.CharacterString)
					{
						{
							// The first octet selects the character set, as in GetText. The length
							// written is the decoded character count, not the octet count.
							if (subTag2Sub.Content.Length == 0) throw new ParsingException("Expected encoding octet in character string");
							CharacterStringValue.EncodingTypeEnum encoding = (CharacterStringValue.EncodingTypeEnum)subTag2Sub.Content[0];
							byte[] strBytes = subTag2Sub.Content.Skip(1).ToArray();
							Encoding enc = GetEncoding(encoding);
							string bString = enc.GetString(strBytes);
							string valToS = bString;
							string LabelInfo = ((uint)subTag2Sub.TagType).ToString();
							string lenInfo = valToS.Length.ToString();
							value += LabelInfo + "," + lenInfo + "," + valToS;
						}
					}

					else if (subTag2Sub.TagType == AppTag.TypeEnum.BitString)
					{
						// Bits are written as "0" or "1", most significant bit of the first data
						// octet first, with padding bits excluded. Content {0x03, 0xA0} yields
						// "10100" with length 5.
						byte[] bytes = subTag2Sub.Content;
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
						string LabelInfo = ((uint)subTag2Sub.TagType).ToString();
						string lenInfo = valToS.Length.ToString();
						value += LabelInfo + "," + lenInfo + "," + valToS;

					}
					else if (subTag2Sub.TagType == AppTag.TypeEnum.Enumerated)
					{
						{
							uint number = subTag2Sub.ToUInt32();
							string valToS = number.ToString();
							string LabelInfo = ((uint)subTag2Sub.TagType).ToString();
							string lenInfo = valToS.Length.ToString();
							value += LabelInfo + "," + lenInfo + "," + valToS;
						}
					}

					else if (subTag2Sub.TagType == AppTag.TypeEnum.Date)
					{
						{
							// Date and time values reuse the shared parsers and are written in
							// their compact text form.
							DateValue date = DateParser.GetDatePropertyValue(subTag2Sub);
							string valToS = date.Value.ToCompactString();

							string LabelInfo = ((uint)subTag2Sub.TagType).ToString();
							string lenInfo = valToS.Length.ToString();
							value += LabelInfo + "," + lenInfo + "," + valToS;
						}
					}
					else if (subTag2Sub.TagType == AppTag.TypeEnum.Time)
					{
						{
							TimeValue time = TimeParser.GetTimePropertyValue(subTag2Sub);
							string valToS = time.Value.ToCompactString();

							string LabelInfo = ((uint)subTag2Sub.TagType).ToString();
							string lenInfo = valToS.Length.ToString();
							value += LabelInfo + "," + lenInfo + "," + valToS;
						}

					}
					else if (subTag2Sub.TagType == AppTag.TypeEnum.ObjectIdentifier)
					{
						{
							ObjectIdentifier objectId = subTag2Sub.ToObjectIdentifier();
							string objectType = ((int)objectId.ObjectType).ToString();
							string instanceNumber = objectId.InstanceNumber.ToString();

							// Object identifiers have no length field: the fixed label "12" is
							// followed by the numeric object type and the instance number.
							value += "12" + "," + objectType + "," + instanceNumber;
						}
					}
					else
					{
						// Any other value type, Null included, is written as three "Null" fields,
						// so the event still has four fields.
						value += "Null,Null,Null";
					}


				}
				// An entry without events wrote nothing, so there is no separator to add.
				if (subTag2.SubTags.Length == 0)
				{
					continue;
				}
				else
				{
					// The finished entry is closed with ";", unless its text already ends in one,
					// which is then dropped.
					if (value[value.Length - 1] == ';')
					{
						value = value.Substring(0, value.Length - 1);
					}
					else
					{
						value += ";";
					}
				}
			}
			return new CharacterStringValue(value);
		}


		/// <summary>
		/// Maps the octet 255 to null and passes every other value through unchanged.
		/// </summary>
		public int? ToNullable(int val)
		{
			return val == 255 ? (int?)null : val;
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
			// An exception schedule is never read as an array; this always throws.
			throw new ParsingException("ExceptionSchedule not Array");
		}
	}
}
