using System;
using System.Linq;
using System.Net;
using System.Threading;
using BACNet.Application;
using BACNet.Models;
using BACNet.Network;
using BACNet.Stubs;
using BACNet.VirtualLink;
using Unity;

namespace BACNet.Example
{
    /// <summary>
    /// Does the host's part: builds the stack in a Unity container, starts the device stand-in and
    /// runs the service's jobs against it on loopback.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Writes every log line to standard error, so standard output holds only the results
        /// printed below; Clear, Save and CopyToClipboard do nothing.
        /// </summary>
        class ConsoleLogger : ILogger
        {
            public void Write(string message) { Console.Error.WriteLine(message); }
            public void Write(string messageFormat, params object[] paramObjects) { Console.Error.WriteLine(messageFormat, paramObjects); }
            public void Clear() { }
            public void Save() { }
            public void CopyToClipboard() { }
        }

        static void Main(string[] args)
        {
            var container = new UnityContainer();
            container.RegisterInstance<ILogger>(new ConsoleLogger());
            container.RegisterSingleton<IDataLayer, VirtualLayer>();
            container.RegisterSingleton<INetwork, NetworkLayer>();
            // As a singleton, every Resolve of ILayer returns the same Layer, so the device built
            // below and anything else that gets an ILayer share one instance.
            container.RegisterSingleton<ILayer, Layer>();
            container.RegisterSingleton<IBService, BACNetService>();

            new BacnetDevice(1001, container.Resolve<ILayer>(), container.Resolve<ILogger>());
            // Set before FindDevice, which is passed this loopback broadcast address.
            BACNetService.BroadcastAddress = IPAddress.Parse("127.255.255.255");
            var service = container.Resolve<IBService>();
            var ct = CancellationToken.None;

            var device = service.FindDevice(BACNetService.BroadcastAddress, ct).Result;
            Console.WriteLine("FindDevice: {0} at {1}", device.Id.DeviceNumber, device.IpAddress);
            foreach (var found in service.FindDevices(1000, 2000, ct).Result)
                Console.WriteLine("FindDevices: {0}", found.Id.DeviceNumber);

            // Array values are joined with ", ", because printing the array itself would show only
            // its type name.
            foreach (var property in service.GetAllProperties(device, ct).Result)
                Console.WriteLine("  {0} = {1}", property.Id, property.Value is Array array ? string.Join(", ", array.Cast<object>()) : property.Value);

            foreach (var obj in service.GetObjects(device, ct).Result)
            {
                Console.WriteLine("Object {0}", obj.ObjectIdentifier);
                foreach (var property in obj.Properties)
                    Console.WriteLine("  {0} = {1}", property.Key, property.Value.GetValue());
            }

            var value = service.ReadPropertyAsync(device, new ObjectIdentifier(ObjectTypeEnum.AnalogInput, 1), PropertyIdEnum.PresentValue, null, ct).Result;
            Console.WriteLine("AnalogInput 1 PresentValue = {0}", value.GetValue());
            try
            {
                // Wait rethrows a failed task as an AggregateException, so the reason is read from
                // InnerException in the catch.
                service.ReadPropertyAsync(device, new ObjectIdentifier(ObjectTypeEnum.AnalogInput, 9), PropertyIdEnum.PresentValue, null, ct).Wait();
            }
            catch (AggregateException e)
            {
                Console.WriteLine("AnalogInput 9: {0}", e.InnerException.Message);
            }
        }
    }
}
