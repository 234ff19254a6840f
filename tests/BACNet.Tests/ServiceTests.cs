/*
 * Tests the BACnet client service end to end against a device that runs in the same process. The
 * shared Stack fixture builds the layers in a Unity container, creates the device on the resolved
 * layer, points broadcasts at the loopback subnet and then resolves the service. xUnit hands that
 * one Stack to every test class in the "BACnet" collection. The tests find the device by Who-Is
 * and I-Am, read single properties, property lists and object lists, check the error and cancel
 * paths, and drive the lower-level Server directly. The device's state is shared, so the one
 * revision change in these tests is undone in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using BACNet.Application;
using BACNet.Models;
using BACNet.Network;
using BACNet.Stubs;
using BACNet.VirtualLink;
using Unity;
using Xunit;

namespace BACNet.Tests
{
    /// <summary>
    /// One stack per process on UDP 47808, joined as the host joins it, with the device stand-in.
    /// </summary>
    public class Stack
    {
        /// <summary>
        /// Discards every message, so the layers can be built without writing any output.
        /// </summary>
        internal class NullLogger : ILogger
        {
            public void Write(string message) { }
            public void Write(string messageFormat, params object[] paramObjects) { }
            public void Clear() { }
            public void Save() { }
            public void CopyToClipboard() { }
        }

        public readonly IUnityContainer Container = new UnityContainer();
        public readonly BacnetDevice Device;
        public readonly IBService Service;

        public Stack()
        {
            Container.RegisterInstance<ILogger>(new NullLogger());
            // Singleton registration makes every Resolve of these interfaces return one instance,
            // so the device built below and the service resolved later share the same layer and
            // network.
            Container.RegisterSingleton<IDataLayer, VirtualLayer>();
            Container.RegisterSingleton<INetwork, NetworkLayer>();
            Container.RegisterSingleton<ILayer, Layer>();
            Container.RegisterSingleton<IBService, BACNetService>();
            // The device is attached to the ILayer singleton before the service is resolved.
            Device = new BacnetDevice(70001, Container.Resolve<ILayer>(), Container.Resolve<ILogger>());
            // The loopback subnet's broadcast address, which needs the socket's broadcast option.
            BACNetService.BroadcastAddress = IPAddress.Parse("127.255.255.255");
            // The virtual link layer factory gets the same address as a uint built from its four
            // bytes in the machine's byte order, and it is set before the service is resolved.
            VirtualLinkLayerFactory.CurrentBroadcastAddress = BitConverter.ToUInt32(BACNetService.BroadcastAddress.GetAddressBytes(), 0);
            Service = Container.Resolve<IBService>();
        }

        /// <summary>
        /// Blocks on Result, so any failure of the search reaches the caller wrapped in an
        /// AggregateException.
        /// </summary>
        public DeviceDescription Find() => Service.FindDevice(BACNetService.BroadcastAddress, CancellationToken.None).Result;
    }

    [CollectionDefinition("BACnet")]
    public class BacnetCollection : ICollectionFixture<Stack> { }

    [Collection("BACnet")]
    public class ServiceTests
    {
        readonly Stack _stack;
        readonly CancellationToken _ct = CancellationToken.None;

        public ServiceTests(Stack stack) { _stack = stack; }

        [Fact]
        public void FindDeviceReturnsTheFirstIAmAndKeepsIt()
        {
            // The device's number lies above 65535, which an unrestricted Who-Is reaches too.
            var device = _stack.Find();
            Assert.Equal(70001u, device.Id.DeviceNumber);
            Assert.Equal("127.0.0.1", device.IpAddress);
            Assert.Equal((ushort) 62932, device.VendorId);
            // A successful search also adds the found description to the service's Devices
            // collection.
            Assert.Contains(device, _stack.Service.Devices);

            // A cancelled search leaves no I-Am handler behind.
            var serverUser = _stack.Container.Resolve<ILayer>().ServerUser;
            // Reads the private delegate field that holds the I-Am handlers by reflection, so
            // renaming that field breaks this test. The length of its invocation list must be the
            // same before and after a search that starts with an already cancelled token.
            var handlers = typeof(ServerUser).GetField("UnconfirmedServiceIndication", BindingFlags.NonPublic | BindingFlags.Instance);
            var before = ((Delegate) handlers.GetValue(serverUser)).GetInvocationList().Length;
            Assert.Throws<AggregateException>(() => _stack.Service.FindDevice(BACNetService.BroadcastAddress, new CancellationToken(true)).Wait());
            Assert.Equal(before, ((Delegate) handlers.GetValue(serverUser)).GetInvocationList().Length);
        }

        [Fact]
        public void FindDevicesKeepsOnlyDevicesInTheRange()
        {
            // The range bounds are inclusive: 70000 to 70001 finds only device 70001, and 2000 to
            // 3000 finds nothing.
            Assert.Equal(new uint[] { 70001 }, _stack.Service.FindDevices(70000, 70001, _ct).Result.Select(d => d.Id.DeviceNumber));
            Assert.Empty(_stack.Service.FindDevices(2000, 3000, _ct).Result);
        }

        [Fact]
        public void GetAllPropertiesTakesBothRevisionPaths()
        {
            // A property the support table does not know is left out on both paths.
            _stack.Device.Device.AssignProperty((PropertyIdEnum) 512, new UIntValue(1));
            var first = _stack.Find();
            // The overload that takes the id and the MAC address is read first, while the device
            // still reports its earlier revision.
            var old = _stack.Service.GetAllProperties(first.Id, first.MacAddress, _ct).Result;
            Assert.Equal("Example Device Vendor", old.Single(p => p.Id == PropertyIdEnum.VendorName).Value);

            // Raising the revision on the shared device changes what Find reports, so the finally
            // block sets it back to 10 for the tests that follow.
            _stack.Device.Device.AssignProperty(PropertyIdEnum.ProtocolRevision, new UIntValue(14));
            try
            {
                var device = _stack.Find();
                var list = _stack.Service.GetAllProperties(device, _ct).Result;
                Assert.Equal(14u, device.ProtocolRevision.Value);
                // Both id lists are sorted, so the result does not depend on read order. The same
                // ids must come back through the DeviceDescription overload.
                Assert.Equal(old.Select(p => p.Id).OrderBy(p => p), list.Select(p => p.Id).OrderBy(p => p));
                Assert.Equal("v 0.1.0.0", list.Single(p => p.Id == PropertyIdEnum.ApplicationSoftwareVersion).Value);
            }
            finally
            {
                _stack.Device.Device.AssignProperty(PropertyIdEnum.ProtocolRevision, new UIntValue(10));
            }
        }

        [Fact]
        public void GetObjectsReadsEachObjectOfTheList()
        {
            var device = _stack.Find();
            var objects = _stack.Service.GetObjects(device.Id, device.MacAddress, _ct).Result;
            // The object list must come back in the device's order: the analog input first, then
            // the binary value.
            Assert.Equal(new[] { ObjectTypeEnum.AnalogInput, ObjectTypeEnum.BinaryValue }, objects.Select(o => o.ObjectType).ToArray());
            Assert.Equal(21.5f, objects[0].ReadProperty(PropertyIdEnum.PresentValue, null).GetValue());
            Assert.Equal("BinaryValue : 1", objects[1].ObjectName);
        }

        [Fact]
        public void ReadPropertyAsyncReturnsValuesAndDeviceErrors()
        {
            var device = _stack.Find();
            var ai = new ObjectIdentifier(ObjectTypeEnum.AnalogInput, 1);
            Assert.Equal(21.5f, _stack.Service.ReadPropertyAsync(device, ai, PropertyIdEnum.PresentValue, null, _ct).Result.GetValue());

            var list = (Array<EnumValue<PropertyIdEnum>>) _stack.Service.ReadPropertyAsync(device, ai, PropertyIdEnum.PropertyList, null, _ct).Result;
            Assert.Contains(list, v => v.Value == PropertyIdEnum.Units);

            // The device's error ends the transaction at once, before the 2 s timeout.
            var watch = Stopwatch.StartNew();
            // The device has no analog input with instance 9, so it answers with an error. The
            // message must start with the error class, the error code and the device number.
            var e = Assert.Throws<AggregateException>(() => _stack.Service.ReadPropertyAsync(device, new ObjectIdentifier(ObjectTypeEnum.AnalogInput, 9), PropertyIdEnum.PresentValue, null, _ct).Wait());
            Assert.StartsWith("Device error: class Object, code UnknownObject (device 70001", e.InnerException.Message);
            // 1500 ms lies below the 2 s timeout, so a pass shows that the device error ended the
            // wait and the timeout did not.
            Assert.True(watch.ElapsedMilliseconds < 1500, watch.ElapsedMilliseconds + " ms");

            // A cancel while no reply comes ends the request as aborted.
            var silent = new DeviceDescription { Id = new GlobalDeviceId { DeviceNumber = 5 }, MacAddress = new byte[] { 127, 0, 0, 1, 0xBA, 0xC1 } };
            var read = _stack.Service.ReadPropertyAsync(silent, ai, PropertyIdEnum.PresentValue, null, new CancellationTokenSource(200).Token);
            Assert.Throws<AggregateException>(() => read.Wait(1000));
        }

        [Fact]
        public void ServerLearnsDevicesFromWhoIsAndReads()
        {
            var server = new Server(_stack.Container.Resolve<ILayer>());
            var heard = new TaskCompletionSource<GlobalDeviceId>();
            // TrySetResult keeps only the first id, even when more I-Ams arrive.
            server.IAmRequestAccepted += (s, id) => heard.TrySetResult(id);
            server.WhoIs(null, null);
            Assert.True(heard.Task.Wait(3000));
            var id = heard.Task.Result;
            Assert.Contains(id, server.Devices.Keys);

            var deviceId = new ObjectIdentifier(ObjectTypeEnum.Device, 70001);
            Assert.Equal("Test Device", server.ReadProperty(id, deviceId, PropertyIdEnum.ObjectName, null, _ct).Result.GetValue());

            // A single access specification asks for two device properties. The vendor id must
            // come back as a value, and Location must come back as an access error in the second
            // slot.
            var results = server.ReadPropertyMultiple(id, new[] { new ReadAccessSpecification(deviceId, new[] { new BacNetPropertyReference(PropertyIdEnum.VendorIdentifier, null), new BacNetPropertyReference(PropertyIdEnum.Location, null) }) }, _ct).Result;
            Assert.Equal(62932u, results[0].Results[0].Value.GetValue());
            Assert.NotNull(results[0].Results[1].AccessError);
        }
    }
}
