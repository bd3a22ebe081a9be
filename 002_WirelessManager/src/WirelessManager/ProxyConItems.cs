/*
 * Holds one proxy profile: name, proxy address, port, APN and domain, all as strings, plus a flag
 * marking it for deletion. The properties are plain get and set wrappers whose names differ from
 * the fields they wrap (ProxyData over ProxyAddress, PortData over Port, DomainData over Domain).
 * Like MMSConItems, it carries no data-contract attributes.
 */
namespace WirelessManager
{
    public class ProxyConItems
    {
        private string ConnectionName;
        private string ProxyAddress;
        private string Port;
        private string Apn;
        private string Domain;
        private bool bCheckDeleteProxy;

        /// <summary>
        /// Values are stored exactly as given; the port stays text, such as "8080", and is never
        /// checked to be a number here. The delete flag starts false.
        /// </summary>
        public ProxyConItems(string ConnName, string ProxyAddress, string Port, string Apn, string Domain)
        {
            this.ConnectionName = ConnName;
            this.ProxyAddress = ProxyAddress;
            this.Port = Port;
            this.Apn = Apn;
            this.Domain = Domain;
            bCheckDeleteProxy = false;
        }
        public string ProxyData
        {
            get { return this.ProxyAddress; }
            set { this.ProxyAddress = value; }
        }
        public string PortData
        {
            get { return this.Port; }
            set { this.Port = value; }
        }
        public string DomainData
        {
            get { return this.Domain; }
            set { this.Domain = value; }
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
        /// Marks this proxy profile for deletion; the class only stores the flag and does not act
        /// on it.
        /// </summary>
        public bool isCheckedToDeleteProxy
        {
            get { return this.bCheckDeleteProxy; }
            set { this.bCheckDeleteProxy = value; }
        }
    }
}
