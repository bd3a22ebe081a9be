/*
 * Checks shared helpers directly, with no simulated phone. It covers the cell broadcast config
 * codec through a parse, serialize and parse round trip, the settings wrapper over isolated
 * storage, the braced GUID check and the index-to-visibility converter. The settings test reads
 * and writes the real application settings under keys prefixed with the class name.
 */
using System;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using Quavilor.Phone.Native;
using WirelessManager;
using Xunit;

namespace Tests
{
    public class SharedCodeTests
    {
        /// <summary>
        /// Builds a raw config buffer: a 16-byte header, then one uint per range bound in machine
        /// byte order, so ranges are passed as min, max pairs. For example, Config(50, 52) puts 50
        /// at offset 16 and 52 at offset 20.
        /// </summary>
        private static byte[] Config(params uint[] ranges)
        {
            // The header's first word is fixed at 40 however many ranges follow; words at 4 and 8
            // are read back below as dwParams 7 and dwBroadcastMsgLangs 2.
            byte[] data = new byte[16 + 4 * ranges.Length];
            BitConverter.GetBytes(40u).CopyTo(data, 0);
            BitConverter.GetBytes(7u).CopyTo(data, 4);
            BitConverter.GetBytes(2u).CopyTo(data, 8);
            // Byte 12 comes back as fAccept true; bytes 13 to 15 stay zero.
            data[12] = 1;
            for (int i = 0; i < ranges.Length; i++)
                BitConverter.GetBytes(ranges[i]).CopyTo(data, 16 + 4 * i);
            return data;
        }

        [Fact]
        public void CellBroadcastConfigExpandsRangesDropsHighChannelsAndRoundTrips()
        {
            // 50-52 expands, 7 repeats once, 999-1001 keeps 999 only, 9-8 (min above max) adds nothing.
            RilCBMsgConfig config = RilCBMsgConfig.ParseData(5, 0, Config(50, 52, 7, 7, 7, 7, 999, 1001, 9, 8));
            Assert.Equal(new uint[] { 50, 51, 52, 7, 999 }, config.channelList.Select(r => r.dwMin).ToArray());
            Assert.Equal((7u, 2u, true), (config.dwParams, config.dwBroadcastMsgLangs, config.fAccept));

            // Serializing writes each expanded channel as its own min, max pair, so the five
            // channels take 5 * 8 bytes after the header.
            byte[] raw = RilCBMsgConfig.MakeRawData(config);
            Assert.Equal(16 + 5 * 8, raw.Length);
            // Unlike the hand-built input, the serialized header's first word holds the buffer's
            // total byte count.
            Assert.Equal((uint)raw.Length, BitConverter.ToUInt32(raw, 0));
            RilCBMsgConfig again = RilCBMsgConfig.ParseData(5, 0, raw);
            // Single-channel pairs re-parse to the same list, so the round trip is stable.
            Assert.Equal(config.channelList, again.channelList);
            Assert.Equal((config.dwParams, config.dwBroadcastMsgLangs, config.fAccept), (again.dwParams, again.dwBroadcastMsgLangs, again.fAccept));
        }

        [Fact]
        public void SettingsHelperAnswersTheDefaultForAMissingOrMistypedValueAndDropsTheLatter()
        {
            MemoryDiagnostic.SettingsHelper.Set("SharedCodeTests.count", 5);
            // The order of the next three reads matters: reading with a string default finds an
            // int, answers the default and removes the entry, which is why the key is then gone.
            Assert.Equal(5, MemoryDiagnostic.SettingsHelper.Get("SharedCodeTests.count", 0));
            Assert.Equal("none", MemoryDiagnostic.SettingsHelper.Get("SharedCodeTests.count", "none"));
            Assert.False(MemoryDiagnostic.SettingsHelper.IsExistKey("SharedCodeTests.count"));
            // A missing key answers the default without storing it.
            Assert.Equal(3, MemoryDiagnostic.SettingsHelper.Get("SharedCodeTests.missing", 3));
            Assert.False(IsolatedStorageSettings.ApplicationSettings.Contains("SharedCodeTests.missing"));
        }

        [Fact]
        public void IsGuidTakesOnlyTheBracedForm()
        {
            // Hex digits pass in either case.
            Assert.True(Utils.IsGuid("{6B29FC40-CA47-1067-B31D-00DD010662DA}"));
            Assert.True(Utils.IsGuid("{6b29fc40-ca47-1067-b31d-00dd010662da}"));
            // Rejected below: no braces, one digit short, a hyphen dropped with a digit added so
            // the length is unchanged, a non-hex digit, braces inside the string, and null.
            Assert.False(Utils.IsGuid("6B29FC40-CA47-1067-B31D-00DD010662DA"));
            Assert.False(Utils.IsGuid("{6B29FC40-CA47-1067-B31D-00DD010662D}"));
            Assert.False(Utils.IsGuid("{6B29FC40CA47-1067-B31D-00DD010662DA0}"));
            Assert.False(Utils.IsGuid("{6B29FC40-CA47-1067-B31D-00DD010662DG}"));
            Assert.False(Utils.IsGuid("{6B29FC40-CA47-1067-B31D}00DD010662D{}"));
            Assert.False(Utils.IsGuid(null));
        }

        [Fact]
        public void IndexToVisibilityHidesIndexZeroAndTwo()
        {
            IndexToVisibilityConverter converter = new IndexToVisibilityConverter();
            CultureInfo culture = CultureInfo.InvariantCulture;
            Assert.Equal(Visibility.Collapsed, converter.Convert(0, typeof(Visibility), null, culture));
            Assert.Equal(Visibility.Visible, converter.Convert(1, typeof(Visibility), null, culture));
            Assert.Equal(Visibility.Collapsed, converter.Convert(2, typeof(Visibility), null, culture));
            // Negative values show like 1, while null collapses like 0 and 2.
            Assert.Equal(Visibility.Visible, converter.Convert(-1, typeof(Visibility), null, culture));
            Assert.Equal(Visibility.Collapsed, converter.Convert(null, typeof(Visibility), null, culture));
        }
    }
}
