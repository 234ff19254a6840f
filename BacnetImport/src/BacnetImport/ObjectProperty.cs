/*
 * Pairs a BACnet property with an access kind and a display comment taken from resources.
 */
using System;
using System.IO.BACnet;

namespace BacnetImport
{
    //Свойство обекта
    struct ObjectProperty
    {
        public BacnetPropertyIds Property;
        public TypeAccess Access;
        public string Comment;

        public ObjectProperty(string Property, TypeAccess Access)
        {
            //Взять значение property 
            this.Property = (BacnetPropertyIds)Enum.Parse(typeof(BacnetPropertyIds),
                                                          Property, true);
            this.Access = Access;
            // The comment is looked up under the enum name. If there is no such resource entry,
            // ResourceManager returns null.
            Comment = Properties.BacnetPropertyNames.ResourceManager.GetString(this.Property.ToString());
        }
    }
}
