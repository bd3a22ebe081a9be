// Stand-in for the handset: the native proxy's system class (API check), answered by the handset
// stand-in (Handset.Device.Current). Compiled into the app, not into Handset.
using System;

namespace Quavilor.Phone.Native
{
    public class COSecSYSProxy : ISecProxySYSInterface
    {
        public void ChekcAPI(uint apiID, out uint result)
        {
            global::Handset.Device device = global::Handset.Device.Current;
            if (device == null)
            {
                throw new InvalidOperationException("No handset: call Handset.Device.Load(folder) first.");
            }
            device.ChekcAPI(apiID, out result);
        }
    }
}
