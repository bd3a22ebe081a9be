/*
 * Holds one GPRS connection profile (name, APN, user name, password, authentication type,
 * always-on setting and profile type) together with a selection flag. The class is a data
 * contract, so DataContractSerializer reads and writes its DataMember properties, each a thin
 * wrapper over a private field. isNotGuid is derived from the connection name on every read rather
 * than stored.
 */
using System.Runtime.Serialization;

namespace WirelessManager
{
    [DataContract]
    public class GPRSConItems
    {
        private string ConnectionName;
        private string Apn;
        private string Username;
        private string Password;
        private string Authtype;
        private string propAlwaysOn;
        private bool bCheck;
        private string _profileType;

        /// <summary>
        /// isChecked always starts out false here; change it through the isChecked property.
        /// AlwaysOn and ProfileType are set through their properties, which store the values
        /// unchanged.
        /// </summary>
        public GPRSConItems(string ConnName, bool bCheck, string Apn, string Username, string Password, string Authtype, string alwaysOn, string profileType)
        {
            this.ConnectionName = ConnName;
            this.Apn = Apn;
            this.bCheck = false;
            this.Username = Username;
            this.Password = Password;
            this.Authtype = Authtype;
            this.AlwaysOn = alwaysOn;
            this.ProfileType = profileType;
        }
        
        [DataMember]
        public string AlwaysOn
        {
            get { return this.propAlwaysOn; }
            set { this.propAlwaysOn = value; }
        }
        [DataMember]
        public string AuthType
        {
            get { return this.Authtype; }
            set { this.Authtype = value; }
        }
        [DataMember]
        public string PassWord
        {
            get { return this.Password; }
            set { this.Password = value; }
        }
        [DataMember]
        public string UserName
        {
            get { return this.Username; }
            set { this.Username = value; }
        }
        [DataMember]
        public string ApnName
        {
            get { return this.Apn; }
            set { this.Apn = value; }
        }
        [DataMember]
        public string ConnName
        {
            get { return this.ConnectionName; }
            set { this.ConnectionName = value; }
        }
        [DataMember]
        public bool isChecked
        {
            get { return this.bCheck; }
            set { this.bCheck = value; }
        }

        /// <summary>
        /// Recomputed from ConnName on every read: it is true when the name is not a GUID, such as
        /// a typed profile name. The empty setter lets the serializer assign a value that is
        /// ignored, so the result still follows ConnName after deserialization.
        /// </summary>
        [DataMember]
        public bool isNotGuid
        {
            get { return !Utils.IsGuid(this.ConnName);}
            set { }
        }

        [DataMember]
        public string ProfileType
        {
            get { return _profileType; }
            set { _profileType = value; }
        }
    }
}
