using System;

namespace BacnetImport
{
    /// <summary>
    /// An object type or property in the filter, shown when Check is set.
    /// </summary>
    [Serializable]
    public class TableProperty
    {
        public string Name { get; set; }
        public bool Check { get; set; } = true;

        public TableProperty(string name)
        {
            Name = name;
        }
    }
}
