/*
 * Holds one MMS profile: name, APN, proxy, MMSC address and message size, all stored as strings,
 * plus a flag marking the profile for deletion. Each property is a plain get and set over a
 * private field, and the property names differ from the field names (ProxyData wraps Proxy,
 * MMSCData wraps MMSC). Unlike GPRSConItems, the class carries no data-contract attributes.
 */
namespace WirelessManager
{
    public class MMSConItems
    {
        private string ConnectionName;
        private string Apn;
        private string Proxy;
        private string MMSC;
        private string Msgsize;
        private bool bCheckDelete;

        /// <summary>
        /// The values are stored exactly as given, with no checks, so null or empty strings are
        /// kept. The delete flag always starts false.
        /// </summary>
        public MMSConItems(string ConnName, string Apn, string Proxy, string MMSC, string Msgsize)
        {
            this.ConnectionName = ConnName;
            this.Apn = Apn;
            this.Proxy = Proxy;
            this.MMSC = MMSC;
            this.Msgsize = Msgsize;
            this.bCheckDelete = false;
        }
        public string ProxyData
        {
            get { return this.Proxy; }
            set { this.Proxy = value; }
        }
        public string MMSCData
        {
            get { return this.MMSC; }
            set { this.MMSC = value; }
        }
        /// <summary>
        /// The size is kept as text, so callers must parse it before using it as a number.
        /// </summary>
        public string MsgsizeData
        {
            get { return this.Msgsize; }
            set { this.Msgsize = value; }
        }
        public string ApnName
        {
            get { return this.Apn; }
            set { this.Apn = value; }
        }
        public string ConnName
        {
            get { return this.ConnectionName; }
            set { this.ConnectionName = value; }
        }
        /// <summary>
        /// Set to true to mark this profile for deletion; nothing in this class acts on the flag.
        /// </summary>
        public bool isCheckedToDelete
        {
            get { return this.bCheckDelete; }
            set { this.bCheckDelete = value; }
        }
    }
}
