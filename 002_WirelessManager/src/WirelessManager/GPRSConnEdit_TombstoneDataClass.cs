/*
 * Holds the field values of the GPRS connection edit page as a data contract. App stores it in
 * IsolatedStorageSettings on deactivation and reads it back on activation.
 */
using System.Runtime.Serialization;

namespace WirelessManager
{
    [DataContract]
    public class GPRSConnEdit_TombstoneDataClass
    {

        /// <summary>
        /// Checked by App on deactivation; the object is saved only when this is true.
        /// </summary>
        [DataMember]
        public bool isInGPRSConnEditPage;

        /// <summary>
        /// Each new instance starts as true.
        /// </summary>
        [DataMember]
        public bool ts_bNewRec = true; // 초기화 :현재 추가 중

        [DataMember]
        public string GprsProfileConnName;

        [DataMember]
        public string GprsProfileApnName;

        /// <summary>
        /// The stored index restores the auth type selection.
        /// </summary>
        [DataMember]
        public int GprsProfileAuthTypeSelectedIndex;

        [DataMember]
        public string GprsProfileUserName;

        [DataMember]
        public string GprsProfilePassword;

        /// <summary>
        /// The stored index restores the profile category selection.
        /// </summary>
        [DataMember]
        public int GprsProfileProfCategorySelectedIndex;

        [DataMember]
        public bool GprsIsAlwaysOn;

        [DataMember]
        public string ProxyProfileProxyAddress;

        [DataMember]
        public string ProxyProfilePort;

        [DataMember]
        public string ProxyProfileDomain;

        [DataMember]
        public string MMSProfileMMSC;


    }
}
