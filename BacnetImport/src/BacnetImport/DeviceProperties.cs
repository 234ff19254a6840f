/*
 * Holds one name/value row of the device property grid, with both parts kept as display text.
 */
namespace BacnetImport
{
    public class DeviceProperties
    {

        public string Name { get; set; }
        public string Value { get; set; }

        public DeviceProperties(string NameIn, string ValueIn)
        {
            Name = NameIn;
            Value = ValueIn;
        }
    }
}
