/*
 * Abstract base for array-valued properties: subclasses supply indexed Read, Write and their tags,
 * which ToApplicationTags casts to AppTag.
 */
using System.Linq;

namespace BACNet.Models
{
  public abstract class ArrayBase : PropertyValue
  {
    public override bool IsArray { get; } = true;
    public abstract PropertyValue Read(uint idx);
    public abstract void Write(uint idx, PropertyValue value);
    public abstract Tag[] GetAllTags();

    public override AppTag[] ToApplicationTags() => GetAllTags().Cast<AppTag>().ToArray();
  }
}
