using System;
using BACNet.Models;
using BACNet.Support;
using Xunit;

namespace BACNet.Tests
{
    public class RulesTests
    {
        static ComplexTag Wrap(PropertyValue value) => new ComplexTag { TagNumber = 3, SubTags = value.ToApplicationTags() };

        [Fact]
        public void SupportInformationDescribesProperties()
        {
            var support = SupportInformation.Instance;
            Assert.Equal(new PropertyInfo(PropertyTypeEnum.Real), support.GetPropertyInfo(ObjectTypeEnum.AnalogInput, PropertyIdEnum.PresentValue));
            Assert.True(support.GetPropertyInfo(ObjectTypeEnum.Device, PropertyIdEnum.PropertyList).IsArray);
            Assert.Null(support.GetPropertyInfo(ObjectTypeEnum.Device, PropertyIdEnum.PresentValue));

            Assert.True(support.IsSupported(ObjectTypeEnum.Device, PropertyIdEnum.ProtocolServicesSupported));
            Assert.False(support.IsSupported(ObjectTypeEnum.Device, PropertyIdEnum.PresentValue));

            var services = new BitStringValue<ServicesEnum>(new[] { ServicesEnum.ReadProperty, ServicesEnum.IAm });
            Assert.Equal(services, support.GetPropertyParser(PropertyTypeEnum.ServicesTypes).Parse(Wrap(services)));
            var types = new BitStringValue<ObjectTypeEnum>(new[] { ObjectTypeEnum.Device, ObjectTypeEnum.LightingOutput });
            Assert.Equal(types, support.GetPropertyParser(PropertyTypeEnum.ObjectTypesSupported).Parse(Wrap(types)));

            Assert.Equal(true, support.GetDefaultValue(PropertyTypeEnum.Boolean));
            Assert.Equal(BacNetReliabilityEnum.NoFaultDetected, support.GetDefaultValue(PropertyTypeEnum.BacnetReliability));
            Assert.Equal("Not supported", support.GetDefaultValue(PropertyTypeEnum.BacnetPriorityArray));

            Assert.True(support.GetOpcDataType(PropertyTypeEnum.BacNetBinaryPv, out MOpcDtEnum opc));
            Assert.Equal(MOpcDtEnum.Bool, opc);
            Assert.False(support.GetOpcDataType(PropertyTypeEnum.ObjectIdentifier, out opc));
        }

        [Theory]
        [InlineData(128, new byte[] { 0x00, 0x80 })]
        [InlineData(255, new byte[] { 0x00, 0xFF })]
        [InlineData(-200, new byte[] { 0xFF, 0x38 })]
        [InlineData(-1, new byte[] { 0xFF })]
        public void SignedIntegersKeepTheirSign(int value, byte[] content)
        {
            var tags = new IntValue(value).ToApplicationTags();
            Assert.Equal(content, tags[0].Content);
            Assert.Equal(value, new IntPropValueParser().Parse(new ComplexTag { TagNumber = 3, SubTags = tags }).GetValue());
        }

        [Fact]
        public void DatesCarryTheBacnetWeekday()
        {
            var sunday = new DateValue(new DateTime(2026, 12, 13));
            Assert.Equal(7, sunday.ToApplicationTags()[0].Content[3]);
            Assert.Equal(sunday, new DateValueParser().Parse(Wrap(sunday)));
            Assert.Equal(1, new DateValue(new DateTime(2026, 12, 14)).Value.WeekDay);
            Assert.Equal("13.12.2026 Sunday", sunday.Value.ToString());
        }
    }
}
