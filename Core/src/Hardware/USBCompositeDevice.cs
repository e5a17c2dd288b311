using System;
using System.Threading;
using System.IO.Ports;
using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;
using GHI.OSHW.Hardware;
using Microsoft.SPOT.Hardware.UsbClient;
using Core.Utils;

namespace Core.Hardware
{
    /// <summary>
    /// Owns the USB controller and the two streams. SetUp must return true before USBKeyboard or
    /// USBWand are used, because both read KeyboardStream or WandStream straight from this object.
    /// </summary>
    public class USBCompositeDevice
    {
        private const int KEYBOARD_WRITE_ENDPOINT = 1;
        private const int WAND_WRITE_ENDPOINT = 2;
        private const int WAND_READ_ENDPOINT = 3;
        private const int NO_ENDPOINT = 255;
        private const int MAXPOWER_MILLIAMPS = 200;
        private const int HID_CLASS_DESCRIPTOR_TYPE = 0x21;
        private const int VENDOR_DEFINED_CLASS_DESCRIPTOR_TYPE = 0x00;
        public bool Started = false;
        public UsbStream KeyboardStream = null;
        public UsbController Controller = null;
        public UsbStream WandStream = null;

        public bool SetUp()
        {
            // This check sits outside the try block, so a board with no controllers throws to the
            // caller instead of returning false.
            UsbController[] controllers = UsbController.GetControllers();
            if (controllers.Length < 1) throw new Exception("Error: No controllers found.");

            // Stop all (OTG) controllers
            foreach (UsbController c1 in controllers)
            {
                // Every controller that does not report NotSupported is stopped, with a one second
                // pause after each. The controller used afterwards is the one that does report
                // NotSupported.
                if (c1.Status != UsbController.PortState.NotSupported)
                {
                    c1.Stop();
                    Thread.Sleep(1000);
                }
            }

            // Now that we've disabled others, find a slave (non-OTG) controller:
            UsbController c = null;
            // The first NotSupported controller wins. If there is none, c stays null and the throw
            // below is caught, so SetUp returns false.
            foreach (UsbController c2 in controllers)
                if (c2.Status == UsbController.PortState.NotSupported) { c = c2; break; }

            // Every failure inside this block, timeouts included, ends as Started = false and a
            // false return. The exception messages are never seen.
            try
            {
                if (c == null) throw new Exception("Error: Could not start controller.");
                // The controller is started once with whatever configuration it already has, then
                // stopped. Configure is applied only while it is stopped, and then it is started
                // again.
                if (!c.Start()) throw new Exception("Error: Could not start controller.");

                c.Stop();
                Thread.Sleep(1000);
                Configure(c);

                if (!c.Start()) throw new Exception("Error: Could not start controller.");
                // Polls at most 21 times, 100 ms apart, so roughly 2.1 s, before giving up.
                int tries = 0;
                while (c.Status != UsbController.PortState.Running)
                {
                    Thread.Sleep(100);
                    tries++;
                    if (tries > 20) throw new Exception("Timeout starting!");
                }
                // The configuration error is checked again after Running is reached and after each
                // stream is created, because the new descriptors can be rejected at either point.
                if (c.ConfigurationError != UsbController.ConfigError.NoError) throw new Exception("Timeout starting!");

                // Create the streams we'll use to communicate with the host
                KeyboardStream = c.CreateUsbStream(KEYBOARD_WRITE_ENDPOINT, NO_ENDPOINT);
                if (c.ConfigurationError != UsbController.ConfigError.NoError) throw new Exception("Timeout starting!");
                // The keyboard stream has no read endpoint (NO_ENDPOINT), so it can only write
                // reports.
                if (!KeyboardStream.CanWrite) throw new Exception("cannot write");

                // These endpoint numbers must match the ones declared on the endpoints in
                // Configure.
                WandStream = c.CreateUsbStream(WAND_WRITE_ENDPOINT, WAND_READ_ENDPOINT);
                // Reads and writes on the command channel give up after 200 ms, so a Read with no
                // pending command does not wait longer than that.
                WandStream.ReadTimeout = MAXPOWER_MILLIAMPS;
                WandStream.WriteTimeout = MAXPOWER_MILLIAMPS;

                // Started becomes true only after both streams exist.
                Started = true;
            }
            catch
            {
                Started = false;
            }
            return Started;
        }

        /// <summary>
        /// Builds the composite keyboard / vendor-defined configuration and applies it to the controller.
        /// </summary>
        /// <param name="usbController">The object passed in here will be the one on which .Start() is called on the next line of SetUp()</param>
        private void Configure(UsbController usbController)
        {
            //Is post this line that you're creating the configuration the host will ultimately end up seeing
            Configuration configuration = new Configuration();

            //Create the device descriptor that contains, among other things, the vendorId and the productId (these uniquely identify your USB device to the host)
            Configuration.DeviceDescriptor deviceDescriptor = new Configuration.DeviceDescriptor(0xDEAD, 0x0110, 0x0200);
            deviceDescriptor.bcdUSB = 0x0110; //if this isn't set or isn't the same as the last line here, the composite driver won't load in Windows. unknown why.
            deviceDescriptor.bDeviceClass = 0x00; //The class is defined per interface, therefore subclass/protocol must be zero
            deviceDescriptor.bDeviceSubClass = 0x00;
            deviceDescriptor.bDeviceProtocol = 0x00;
            // Packet size of the control endpoint used for enumeration.
            deviceDescriptor.bMaxPacketSize0 = 8;
            deviceDescriptor.iManufacturer = 1; //Strings are either in the device, or they have index numbers to be pulled in at host run time. This is the string id of the manufacturer.
            deviceDescriptor.iProduct = 2; //String id of the product
            deviceDescriptor.iSerialNumber = 0; //We don't use a serial number at all, but if you want one, this would designate the id of it from the strings descriptor

            //This points to the report we use for our keyboard interface, see its use in interfaceDescriptor
            byte[] keyboardReportDescriptorBody = new byte[]
            {
                0x01,
                0x11,
                0x00,
                0x01,
                0x22,
                0x43,
                0x00
            };
            // This HID class descriptor is attached to the keyboard interface only.
            Configuration.ClassDescriptor classDescriptor = new Configuration.ClassDescriptor(HID_CLASS_DESCRIPTOR_TYPE, keyboardReportDescriptorBody);
            // The vendor interface gets an empty class descriptor.
            Configuration.ClassDescriptor classDescriptor2 = new Configuration.ClassDescriptor(VENDOR_DEFINED_CLASS_DESCRIPTOR_TYPE, new byte[] { });

            //You need a configuration descriptor and you need at least one interface descriptor under it to specify your class
            Configuration.UsbInterface keyboardInterface;
            Configuration.UsbInterface interface2;

            Configuration.ConfigurationDescriptor configurationDescriptor;
            //This is our endpoint data

            //This is our keyboard interface stuff
            //Endpoint Keyboard is our write endpoint for keystrokes
            Configuration.Endpoint keyboardEndpoint = new Configuration.Endpoint((byte)KEYBOARD_WRITE_ENDPOINT, 0x83);
            // 16 bytes per packet covers the 9-byte report that USBKeyboard writes, so each report
            // goes in one packet.
            keyboardEndpoint.wMaxPacketSize = 16;
            // Polling interval the host uses for the keyboard endpoint.
            keyboardEndpoint.bInterval = 0x0A;

            Configuration.Endpoint wandWriteEndpoint = new Configuration.Endpoint((byte)WAND_WRITE_ENDPOINT, 0x8E);
            // Command channel packets are 64 bytes, so longer replies such as readings cross
            // several packets.
            wandWriteEndpoint.wMaxPacketSize = 64;
            wandWriteEndpoint.bInterval = 0x00;

            Configuration.Endpoint wandReadEndpoint = new Configuration.Endpoint((byte)WAND_READ_ENDPOINT, 0x0E);
            wandReadEndpoint.wMaxPacketSize = 64;
            wandReadEndpoint.bInterval = 0x00;

            // Interface 0 is the keyboard. The report descriptor below is served for wIndex 0, so
            // this number and that wIndex must change together.
            keyboardInterface = new Configuration.UsbInterface(0x00, new Configuration.Endpoint[] { keyboardEndpoint });
            keyboardInterface.classDescriptors = new Configuration.ClassDescriptor[] { classDescriptor };
            keyboardInterface.bInterfaceClass = 0x03; //HID
            keyboardInterface.bInterfaceSubClass = 0x00; //no boot interface
            keyboardInterface.bInterfaceProtocol = 0x00; //no keyboard protocol

            //This is our vendor defined interface stuff
            interface2 = new Configuration.UsbInterface(0x01, new Configuration.Endpoint[] { wandWriteEndpoint, wandReadEndpoint });
            interface2.classDescriptors = new Configuration.ClassDescriptor[] { classDescriptor2 };
            interface2.bInterfaceClass = 0xFF;
            interface2.bInterfaceSubClass = 0xFF;
            interface2.bInterfaceProtocol = 0x00;

            // The 200 mA figure equals MAXPOWER_MILLIAMPS.
            configurationDescriptor = new Configuration.ConfigurationDescriptor(200/*mA*/, new Configuration.UsbInterface[] { keyboardInterface, interface2 });

            configurationDescriptor.bmAttributes = 0xC0; //1100 0000, device is self-powered, no remote wakeup

            // The report declares REPORT ID 1, an 8-bit modifier byte, a reserved byte and six key
            // bytes. That is why every keyboard buffer is 9 bytes with byte 0 set to 1.
            byte[] hidReport = new byte[]
            {
                0x05,       // USAGE PAGE (GENERIC DESKTOP)
                0x01, 
                0x09,       // USAGE (KEYBOARD)
                0x06, 
            
                0xA1,       // COLLECTION (APPLICATION)
                0x01, 

                0x85,       // REPORT ID (1)
                0x01, 

                0x05,       // USAGE PAGE (KEYBOARD)
                0x07,
                0x19,       // USAGE MINIMUM (LEFT CTRL)
                0xE0,
                0x29,       // USAGE MAXIMUM (RIGHT GUI)
                0xE7, 
                0x15,       // LOGICAL MINIMUM - 0
                0x00,
                0x25,       // LOGICAL MAXIMUM - 1
                0x01, 
                0x75,       // REPORT SIZE - 1 BIT
                0x01, 
                0x95,       // REPORT COUNT - 8
                0x08, 
                0x81,       // INPUT (DATA, VAR, ABS)
                0x02,
                0x95,       // REPORT COUNT - 1
                0x01, 
                0x75,       // REPORT SIZE - 8 BITS
                0x08, 
                0x81,       // INPUT (CONST)
                0x01, 
                0x95,       // REPORT COUNT - 3
                0x03, 
                0x75,       // REPORT SIZE - 1 BIT
                0x01, 
                0x05,       // USAGE PAGE - LEDS 
                0x08, 
                0x19,       // USAGE MINIMUM - NUM LOCK 
                0x01, 
                0x29,       // USAGE MAXIMUM - SCROLL LOCK 
                0x03, 
                0x91,       // OUTPUT (DATA, VAR, ABS)
                0x02, 
                0x95,       // REPORT COUNT - 1
                0x01, 
                0x75,       // REPORT SIZE - 5 BITS
                0x05, 
                0x91,       // OUTPUT (CONST)
                0x01, 
                0x95,       // REPORT COUNT - 6
                0x06, 
                0x75,       // REPORT SIZE - 8 BITS 
                0x08, 
                0x15,       // LOGICAL MINIMUM - 00 
                0x00, 
                0x26,       // LOGICAL MAXIMUM - FF LITTLE ENDIAN 
                0xFF, 
                0x00, 
                0x05,       // USAGE PAGE (KEYBOARD)
                0x07, 
                0x19,       // USAGE MINIMUM 
                0x00, 
                0x2A,       // USAGE MAXIMUM 
                0xff, 
                0x00,
                0x81,       // INPUT (DATA, ARRAY, ABS)
                0x00, 
                0xC0        // END COLLECTION
            };
            // Returned for a standard GET_DESCRIPTOR request (bRequest 6) whose wValue high byte
            // is 0x22, the HID report descriptor type.
            Configuration.GenericDescriptor reportDescriptor = new Configuration.GenericDescriptor(0x81, 0x2200, hidReport);
            reportDescriptor.bRequest = 0x06;
            reportDescriptor.wIndex = 0x0000;

            //String descriptors go from 1 to 254

            Configuration.StringDescriptor stringManufacturer = new Configuration.StringDescriptor(1, "RENTELIO Bio-Science, Inc");
            // Indexes 1 and 2 match iManufacturer and iProduct. Indexes 4 and 5 are not referenced
            // by any descriptor built here.
            Configuration.StringDescriptor stringProduct = new Configuration.StringDescriptor(2, "CI-110 Keyboard");
            Configuration.StringDescriptor stringVendorDefined = new Configuration.StringDescriptor(4, "CI-110 Keyboard");
            Configuration.StringDescriptor stringVendorDefined2 = new Configuration.StringDescriptor(5, "CI-110 Keyboard");

            // The device descriptor must come first, then the configuration descriptor, the
            // strings and the report descriptor.
            configuration.descriptors = new Configuration.Descriptor[]
            {
                deviceDescriptor,
                
                configurationDescriptor,

                stringManufacturer,
                stringProduct,
                stringVendorDefined,
                stringVendorDefined2,

                reportDescriptor
            };

            // Configure the controller with our new configuration.
            usbController.Configuration = configuration;

            // Ignore this first configuration error because it's "noise"
            UsbController.ConfigError error = usbController.ConfigurationError;
        }
    }
}
