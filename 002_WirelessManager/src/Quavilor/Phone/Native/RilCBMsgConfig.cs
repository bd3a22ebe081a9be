/*
 * Holds a cell-broadcast message configuration as four header values plus a list of channel
 * ranges, and converts it to and from a flat byte layout. ParseData reads that layout and expands
 * every range into single-channel entries through AddChannel, which drops duplicates and channels
 * of 1000 or more. GetConfigStruct packs the list into bytes, and MakeRawData writes the header
 * and the packed list into one buffer whose length GetCbSize computes from the current list.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Quavilor.Phone.Native
{
    /// <summary>
    /// RilCBMsgConfig
    /// </summary>
    public class RilCBMsgConfig
    {
        /// <summary>
        /// RilCBMsgConfig
        /// </summary>
        public struct RILCBMSGCONFIG
        {
	        public uint cbSize;                    // initialize to sizeof(RILCBMSGCONFIG)
            public uint dwParams;                  // bitmask of valid parameters
	        public uint dwBroadcastMsgLangs;       // valid only if RILCBPARAMS_PAGES is set
	        public bool fAccept;                   // valid only if RILCBPARAMS_ACCEPT is set
	        /// <summary>
	        /// Filled by GetConfigStruct with the packed ranges, 8 bytes per entry, so its real
	        /// length follows the list count.
	        /// </summary>
	        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
	        public byte[] channelList;               // valid only if RILCBPARAMS_CHANNELS is set
        };

        /// <summary>
        /// One channel span; GetRange sets both bounds to the same number, which is how a single
        /// channel is stored.
        /// </summary>
        public struct RILRANGE
        {
            public uint dwMin;
            public uint dwMax;
        };

	    public uint cbSize;                    // initialize to sizeof(RILCBMSGCONFIG)
        public uint dwParams;                  // bitmask of valid parameters
	    public uint dwBroadcastMsgLangs;       // valid only if RILCBPARAMS_PAGES is set
	    public bool fAccept;                   // valid only if RILCBPARAMS_ACCEPT is set
	    public List<RILRANGE> channelList;     // valid only if RILCBPARAMS_CHANNELS is set

        public RilCBMsgConfig()
        {
            this.channelList = new List<RILRANGE>();
        }

        /// <summary>
        /// The header is 16 bytes (values at offsets 0, 4, 8 and 12), followed by 8 bytes per list
        /// entry; for 3 channels this gives 16 + 24 = 40.
        /// </summary>
        public uint GetCbSize()
        {
            return (uint)(16 + 8 * channelList.Count);
        }

        public static RILRANGE GetRange(int channel)
        {
            RILRANGE range = new RILRANGE();
            range.dwMin = (uint)channel;
            range.dwMax = (uint)channel;
            return range;
        }
        
        /// <summary>
        /// Only a single-channel query can match, and only against a single-channel entry with the
        /// same number; a query whose dwMin differs from dwMax always returns false, and
        /// multi-channel entries are never matched.
        /// </summary>
        public bool Contains(RILRANGE range)
        {
            bool result = false;
            // sinlge chanel only, no range
            if (range.dwMin == range.dwMax)
            {
                foreach (RILRANGE entry in this.channelList)
                {
                    // list of chanel, no range
                    if (entry.dwMin == entry.dwMax)
                    {
                        if(entry.dwMin == range.dwMin)
                        {
                            result = true;
                        }
                    }                    
                }
            }
            return result;
        }
        
        public void AddChannel(RILRANGE range)
        {
            if (!Contains(range))
            {
                // The entry is added only when both bounds are below 1000; otherwise the call does
                // nothing.
                if (range.dwMin < 1000 && range.dwMax < 1000)
                {
                        this.channelList.Add(range);
                }
            }
        }

        public override string ToString()
        {
            string result = "cbSize:" + cbSize;
            result += " dwParam : " + dwParams;
            result += " dwBroadcastMsgLangs : " + dwBroadcastMsgLangs;
            result += " fAccept : " + fAccept;
            // Reports how many entries the list has, not their values.
            result += " channelList :" + channelList.Count;
            return result;
        }

        /// <summary>
        /// rawData must hold at least 16 + 8 * total bytes, or BitConverter throws; fAccept comes
        /// from the single byte at offset 12.
        /// </summary>
        public static RilCBMsgConfig ParseData(uint total, uint size, byte[] rawData)
        {
            RilCBMsgConfig config = new RilCBMsgConfig();
            config.cbSize = BitConverter.ToUInt32(rawData, 0);
            config.dwParams = BitConverter.ToUInt32(rawData, 4);
            config.dwBroadcastMsgLangs = BitConverter.ToUInt32(rawData, 8);
            config.fAccept = BitConverter.ToBoolean(rawData, 12);

            for (int i = 0; i < (int)total; ++i)
            {
                uint min = BitConverter.ToUInt32(rawData, 16 + i * 8);
                uint max = BitConverter.ToUInt32(rawData, 16 + i * 8 + 4);               
                // A range entry such as min 5, max 7 becomes three single entries 5, 6 and 7; an
                // entry with min greater than max adds nothing.
                if (min == max)
                {
                    config.AddChannel(RilCBMsgConfig.GetRange((int)min));
                }
                else
                {
                    for (uint p = min; p <= max; ++p)
                    {
                        config.AddChannel(RilCBMsgConfig.GetRange((int)p));
                    }
                }
            }
            return config;
        }

        public RILCBMSGCONFIG GetConfigStruct()
        {
            RILCBMSGCONFIG result = new RILCBMSGCONFIG();
            // cbSize is recomputed from the list, not copied from this object's cbSize field.
            result.cbSize = this.GetCbSize();
            result.dwBroadcastMsgLangs = this.dwBroadcastMsgLangs;
            result.dwParams = this.dwParams;
            result.fAccept = this.fAccept;
            result.channelList = new byte[this.channelList.Count * 8];
            for (int i = 0; i < this.channelList.Count; ++i)
            {
                // Each entry takes 8 bytes at offset i * 8: dwMin first, then dwMax, in
                // BitConverter's byte order.
                BitConverter.GetBytes(this.channelList[i].dwMin).CopyTo(result.channelList, i * 8);
                BitConverter.GetBytes(this.channelList[i].dwMax).CopyTo(result.channelList, i * 8 + 4);
            }
            return result;
        }

        public static byte[] MakeRawData(RilCBMsgConfig cbConfg)
        {
            byte[] result = null;
            // The buffer length equals the cbSize written at offset 0, so both follow the current
            // channel count.
            uint size = cbConfg.GetCbSize(); 
            result = new byte[size];
           RILCBMSGCONFIG stConfig = cbConfg.GetConfigStruct();

            BitConverter.GetBytes(stConfig.cbSize).CopyTo(result, 0);
            BitConverter.GetBytes(stConfig.dwParams).CopyTo(result, 4);
            BitConverter.GetBytes(stConfig.dwBroadcastMsgLangs).CopyTo(result, 8);
            // A bool becomes one byte, so bytes 13 to 15 stay zero before the list starts at 16.
            BitConverter.GetBytes(stConfig.fAccept).CopyTo(result, 12);
            stConfig.channelList.CopyTo(result, 16);
            return result;
        }
    }
}
