// Stand-in for the handset: the native proxy's system class (API check), answered by the handset
// stand-in (Handset.Device.Loaded). Compiled into the app, not into Handset.
namespace Quavilor.Phone.Native
{
    public class COSecSYSProxy : ISecProxySYSInterface
    {
        public void ChekcAPI(uint apiID, out uint result)
        {
            global::Handset.Device.Loaded.ChekcAPI(apiID, out result);
        }
    }
}
