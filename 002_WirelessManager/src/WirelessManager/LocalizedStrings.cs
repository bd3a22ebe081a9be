/*
 * Gives every LocalizedStrings object the same static ResContainer instance through its
 * ResourceContainer property.
 */
namespace WirelessManager
{
    public class LocalizedStrings
    {
        private static WirelessManager.Res.ResContainer m_resContainer = new WirelessManager.Res.ResContainer();

        public LocalizedStrings()
        {
        }

        public WirelessManager.Res.ResContainer ResourceContainer
        {
            get { return m_resContainer; }
        }
    }
}
