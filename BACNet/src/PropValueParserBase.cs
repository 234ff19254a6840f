/*
 * Contract for turning a complex tag into one property value or into an array of values of one
 * kind.
 */
using BACNet.Models;

namespace BACNet
{
	public abstract class PropValueParserBase
	{
		public abstract PropertyValue Parse(ComplexTag tag);
		public abstract ArrayBase ParseArray(ComplexTag tag);
	}
}
