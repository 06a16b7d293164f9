/*
 * Checks the rules the pairing code rests on. DevicePathEx must read vendor, product, interface,
 * collection and instance id from device paths and classify them as receiver, paired slot, cable
 * device or DFU receiver, also under a Turkish culture. EmbeddedResources, reached by reflection,
 * must look up strings, give an empty string for unknown keys and escape non-ASCII text for RTF.
 */
using System.Reflection;
using _dorbeTo;
using Xunit;

namespace Tests.Pairing
{
    /// <summary>The rules the pairing jobs rest on: device paths and the string table.</summary>
    public class RuleTests
    {
        const string Guid = "#{4d1e55b2-f16f-11cf-88cb-001111000030}";

        [Fact]
        public void DevicePathsTellReceiversPairedInterfacesCablesAndDfu()
        {
            var ur = new DevicePathEx(@"\\?\hid#vid_256f&pid_c652&mi_04&col03#7&1a2b&0&0002" + Guid, 1);
            Assert.True(ur.IsUR && ur.IsReceiver && !ur.IsDR);
            // Hex fields are parsed case-insensitively: vid_256f gives 0x256F, mi_04 gives 4 and
            // col03 gives 3. The instance id is upper-cased to "7&1A2B&0", without its trailing
            // &0002.
            Assert.Equal((0x256F, 0xC652, 4, 3, "7&1A2B&0"), (ur.Vid, ur.Pid, ur.Mi, ur.Col, ur.Id));
            var slot = new DevicePathEx(@"\\?\hid#vid_256f&pid_c652&mi_01&col02#7&1a2b1&0&0001" + Guid, 2);
            Assert.True(slot.IsConnectedToUR && !slot.IsReceiver && !slot.IsDeviceTrackable());
            var cable = new DevicePathEx(@"\\?\hid#vid_256f&pid_c631&mi_00#8&3001&0&0000" + Guid, 3);
            // A path with no col segment reports Col as -1.
            Assert.True(cable.IsCableConnected && cable.IsDeviceTrackable() && cable.Col == -1);
            var dfu = new DevicePathEx(@"\\?\usb#vid_256f&pid_c653#1a2b#{a5dcbf10-6530-11d2-901f-00c04fb951ed}", 4);
            Assert.True(dfu.IsReceiverInDfuMode && !dfu.IsReceiver);
            // A path with another vendor id is not recognized.
            Assert.False(DevicePathEx.IsdravaNo(@"\\?\hid#vid_046d&pid_c52b" + Guid));
            // The tags are found under a culture whose capital of "i" is dotted too.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under tr-TR, "i" upper-cases to a dotted capital, so culture-sensitive upper-casing
            // of "vid_" or "mi_" would miss the tags. The same path must still parse.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("tr-TR");
            try
            {
                var turkish = new DevicePathEx(@"\\?\hid#vid_256f&pid_c652&mi_04&col03#7&1a2b&0&0002" + Guid, 5);
                Assert.Equal((0x256F, 0xC652, 4), (turkish.Vid, turkish.Pid, turkish.Mi));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void StringTableGivesValuesEmptyForUnknownKeysAndEscapesRtf()
        {
            var table = typeof(OverviewPanel).Assembly.GetType("_dorbeTo.EmbeddedResources");
            string Get(string key) => (string)table.GetMethod("GetString").Invoke(null, new object[] { key });
            Assert.Equal("Back", Get("Back"));
            Assert.Equal("Paired devices: {0}", Get("PairedDevicesCount"));
            // An unknown key gives the empty string, not null or an exception.
            Assert.Equal("", Get("NoSuchKey"));
            Assert.StartsWith(@"{\rtf1", Get("PressContinue"));
            var rtf = table.GetMethod("GetStringRtf", BindingFlags.Static | BindingFlags.NonPublic);
            Assert.Equal(@"{\rtf1 Ger\u228?t}", rtf.Invoke(null, new object[] { "{\\rtf1 Ger\u00e4t}" }));
        }
    }
}
