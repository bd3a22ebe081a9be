/*
 * Checks the network profile screens against a provisioning.ini store in the phone's folder: the
 * edit button label, the profile list, the filled edit page, input checks, renaming, adding with
 * overwrite, and deleting. Scripts queue "answer" commands before the step that raises a message
 * box. The saved result is then read back through ProfileNames and ProfileValue by section and
 * profile name.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    public class ApnTests
    {
        /// <summary>
        /// This is the name of the third stored profile; a profile with this name is listed as type
        /// Other and can be viewed but not edited.
        /// </summary>
        private const string Guid = "{6B29FC40-CA47-1067-B31D-00DD010662DA}";

        [Fact]
        public void AccessPointButtonReadsEditWithProfilesAndAddWithout()
        {
            using (Phone phone = Phone.NetworkProfileOnly())
            {
                Assert.Contains("Button EditAPN \"Edit\"", phone.Run("show"));
                // Emptying the store turns the same button from Edit into Add.
                phone.Write("provisioning.ini", "");
                Assert.Contains("Button EditAPN \"Add\"", phone.Run("show"));
            }
        }

        [Fact]
        public void ApnListShowsEveryProfileTypedAndAnEmptyStoreAsksToRetry()
        {
            using (Phone phone = Phone.NetworkProfileOnly())
            {
                string screen = Phone.LastScreen(phone.Run("tap EditAPN", "wait 300", "show"));
                // Rows are indexed from 0, and each row shows the name over the type, in store
                // order.
                Assert.Contains("[0]\n          TextBlock \"internet\"\n          TextBlock \"Internet\"", screen);
                Assert.Contains("[1]\n          TextBlock \"mms\"\n          TextBlock \"MMS\"", screen);
                Assert.Contains("[2]\n          TextBlock \"" + Guid + "\"\n          TextBlock \"Other\"", screen);
                Assert.Contains("appbar: [Add] [Delete]", screen);

                phone.Write("provisioning.ini", "");
                // Both answers are queued before the tap. The first asking is answered OK, and the
                // same question comes again and is answered Cancel, after which the list is left
                // empty and without a busy mark.
                string output = phone.Run("answer ok", "answer cancel", "tap EditAPN", "wait 300", "show");
                string question = "MessageBox \"No Profile found!\": Registered profile's maximum cound is limited to 6";
                Assert.Contains(question + " -> OK", output);
                Assert.Contains(question + " -> Cancel", output);
                screen = Phone.LastScreen(output);
                Assert.DoesNotContain("[0]", screen);
                Assert.Contains("ListBox listBoxGPRSSettings\n", screen);
                Assert.DoesNotContain("[busy]", screen);
            }
        }

        [Fact]
        public void ChosenProfileOpensFilledWithItsProxyAndMmsAndAGuidProfileIsReadOnly()
        {
            using (Phone phone = Phone.NetworkProfileOnly())
            {
                // Index 1 is the mms profile. Even an editable profile opens with IsReadOnlyMode=1
                // in its URI, and its fields, including MMSC and proxy, are filled from the store
                // with the password masked.
                string screen = Phone.LastScreen(phone.Run("tap EditAPN", "wait 300", "select listBoxGPRSSettings 1", "wait 300", "show"));
                Assert.Contains("page /page_profile/GPRSConnEdit.xaml?IsReadOnlyMode=1", screen);
                Assert.Contains("TextBox EditConName \"mms\"", screen);
                Assert.Contains("ListPicker listpickerProfileCategory \"Profile type\": MMS", screen);
                Assert.Contains("TextBlock LabelMMSC \"MMSC (Activated)\"", screen);
                Assert.Contains("TextBox EditMMSC \"http://mms.example.com\"", screen);
                Assert.Contains("TextBox APNEdit \"mms.example.com\"", screen);
                Assert.Contains("ListPicker listpickerAuthType \"Authentication type\": pap", screen);
                Assert.Contains("TextBox EditName \"user\"", screen);
                Assert.Contains("PasswordBox EditPassword \"****\"", screen);
                Assert.Contains("TextBox EditProxyAddress \"10.0.0.1\"", screen);
                Assert.Contains("TextBox EditProxyPort \"8080\"", screen);

                // Index 2 is the GUID-named profile: a message says it cannot be edited, its
                // fields are then read-only, the password is disabled, and only Cancel stays
                // usable.
                string output = phone.Run("tap EditAPN", "wait 300", "select listBoxGPRSSettings 2", "wait 300", "show");
                Assert.Contains("MessageBox \"Can not edit this profile\": This global profile can not be edited.", output);
                screen = Phone.LastScreen(output);
                Assert.Contains("TextBox EditConName \"" + Guid + "\" [read-only]", screen);
                Assert.Contains("TextBox APNEdit \"wap.example.com\" [read-only]", screen);
                Assert.Contains("PasswordBox EditPassword \"\" [disabled]", screen);
                Assert.Contains("appbar: [Done disabled] [Cancel]", screen);
            }
        }

        [Fact]
        public void EachInvalidInputShowsItsMessageAndSavesNothing()
        {
            using (Phone phone = Phone.NetworkProfileOnly())
            {
                // This snapshot is kept to prove at the end that no failed Done wrote to the
                // store.
                string before = System.IO.File.ReadAllText(System.IO.Path.Combine(phone.Folder, "provisioning.ini"));
                string name65 = new string('n', 65), long17 = new string('u', 17);
                // Each Done follows one change: the field that failed before is set right and the
                // next one is made bad, so the i-th Done must raise the i-th expected message. The
                // first Done runs with the name and APN still empty. For example, the port "80a"
                // comes before the tenth Done and must give the port message.
                string output = phone.Run("tap EditAPN", "wait 300", "appbar Add", "select listpickerProfileCategory 1",
                    "appbar Done",
                    "type EditConName " + name65, "type APNEdit apn", "appbar Done",
                    "type EditConName bad!name", "appbar Done",
                    "type EditConName good", "type APNEdit " + new string('a', 65), "appbar Done",
                    "type APNEdit bad_apn", "appbar Done",
                    "type APNEdit apn", "type EditName " + long17, "appbar Done",
                    "type EditName bad!user", "appbar Done",
                    "type EditName user", "type EditPassword " + long17, "appbar Done",
                    "type EditPassword pass", "type EditProxyAddress " + new string('p', 46), "appbar Done",
                    "type EditProxyAddress 1.2.3.4", "type EditProxyPort 80a", "appbar Done",
                    "type EditProxyPort 80", "type EditProxyDomain " + name65, "appbar Done",
                    "type EditProxyDomain d", "type EditMMSC " + name65, "appbar Done");
                // Only lines that start a message box are counted, so other output does not shift
                // the pairing.
                string[] messages = output.Split('\n').Where(l => l.StartsWith("MessageBox")).ToArray();
                string[] expected =
                {
                    "Must not include brace ({}), dot (.), or slash (/).",
                    "Should be 16 characters or less",
                    "You can use non-alphanumeric characters such as space",
                    "Should be 32 characters or less",
                    "Must not include brace ({}), dot (.), slash (/), colon (:)",
                    "Should be 32 characters or less",
                    "You can use non-alphanumeric characters such as space",
                    "Should be 32 characters or less",
                    "Should be 100 characters or less",
                    "Port number should be between {} and {}",
                    "Should be 64 characters or less",
                    "Should be 100 characters or less",
                };
                Assert.Equal(expected.Length, messages.Length);
                for (int i = 0; i < expected.Length; i++)
                    Assert.StartsWith("MessageBox \"\": " + expected[i], messages[i]);
                Assert.Equal(before, System.IO.File.ReadAllText(System.IO.Path.Combine(phone.Folder, "provisioning.ini")));
            }
        }

        [Fact]
        public void SavingARenamedProfileReplacesItDeletesItsOldProxyAndTheListShowsIt()
        {
            using (Phone phone = Phone.NetworkProfileOnly())
            {
                string output = phone.Run("tap EditAPN", "wait 300", "select listBoxGPRSSettings 1", "wait 300",
                    "type EditConName mms2", "type APNEdit mms2.example.com", "appbar Done", "wait 300", "show");
                Assert.Contains("MessageBox \"\": Succeeded in registering a new global APN", output);
                string screen = Phone.LastScreen(output);
                Assert.Contains("page /page_profile/GPRSProfileList.xaml", screen);
                Assert.Contains("TextBlock \"mms2\"\n          TextBlock \"MMS\"", screen);
                Assert.DoesNotContain("TextBlock \"mms\"", screen);

                // The renamed profile moves to the end of the GPRS section, and the others keep
                // their order.
                Assert.Equal(new[] { "internet", Guid, "mms2" }, phone.ProfileNames("GPRS"));
                Assert.Equal("mms2.example.com", phone.ProfileValue("GPRS", "mms2", "APN"));
                Assert.Equal("pap", phone.ProfileValue("GPRS", "mms2", "AuthType"));
                // Derived entries take the profile name with a suffix: mms2 gets a proxy named
                // mms2-PROXY and an MMS entry named mms2MMS whose Connection names mms2. The old
                // proxy must be gone, leaving a single one.
                Assert.Equal(new[] { "mms2-PROXY" }, phone.ProfileNames("PROXY"));
                Assert.Equal("mms2", phone.ProfileValue("MMS", "mms2MMS", "Connection"));
            }
        }

        [Fact]
        public void AddingSavesTheProfileItsProxyAndMmsAndAnExistingNameAsksToOverwrite()
        {
            using (Phone phone = Phone.NetworkProfileOnly())
            {
                // The first attempt reuses the name internet with Cancel queued for the overwrite
                // warning. The page stays on the new-record URI, so the next fields go into the
                // same page as an MMS profile named newmms.
                string output = phone.Run("tap EditAPN", "wait 300", "appbar Add", "show",
                    "type EditConName internet", "type APNEdit other.apn", "answer cancel", "appbar Done", "show",
                    "select listpickerProfileCategory 1", "type EditConName newmms", "type APNEdit new.apn",
                    "type EditMMSC http://new.mmsc", "type EditProxyAddress 1.2.3.4", "type EditProxyPort 80", "appbar Done");
                Assert.Contains("TextBox EditConName \"\"\n", output);
                Assert.Contains("MessageBox \"Warning\": Overwriting this global profile will create a new local copy of your profile. \\n\\nDo you want to continue? -> Cancel", output);
                Assert.Contains("page /page_profile/GPRSConnEdit.xaml?bNewRec=1", output.Substring(output.LastIndexOf("> show")));
                // Cancelling the overwrite leaves internet with its stored APN.
                Assert.Equal("internet.example.com", phone.ProfileValue("GPRS", "internet", "APN"));
                Assert.Equal("new.apn", phone.ProfileValue("GPRS", "newmms", "APN"));
                // A newly added profile is saved with AlwaysOn 0, a proxy named newmms-PROXY, and
                // an MMS entry that links the MMSC to that proxy.
                Assert.Equal("0", phone.ProfileValue("GPRS", "newmms", "AlwaysOn"));
                Assert.Equal("1.2.3.4", phone.ProfileValue("PROXY", "newmms-PROXY", "Address"));
                Assert.Equal("newmms", phone.ProfileValue("PROXY", "newmms-PROXY", "Connection"));
                Assert.Equal("http://new.mmsc", phone.ProfileValue("MMS", "newmmsMMS", "MMSC"));
                Assert.Equal("newmms-PROXY", phone.ProfileValue("MMS", "newmmsMMS", "Proxy"));

                // With no Cancel queued, the overwrite goes through: the APN is replaced and
                // AlwaysOn must read 1.
                phone.Run("tap EditAPN", "wait 300", "appbar Add", "type EditConName internet", "type APNEdit other.apn", "appbar Done");
                Assert.Equal("other.apn", phone.ProfileValue("GPRS", "internet", "APN"));
                Assert.Equal("1", phone.ProfileValue("GPRS", "internet", "AlwaysOn"));
            }
        }

        [Fact]
        public void DeletingNeedsACheckedProfileAndRemovesTheCheckedOnes()
        {
            using (Phone phone = Phone.NetworkProfileOnly())
            {
                // The show after the first Delete must list unchecked check boxes, and a Delete
                // with none checked must report No Profile Selected. Checking rows 0 and 2 and
                // deleting then removes internet and the GUID-named profile.
                string output = phone.Run("tap EditAPN", "wait 300", "appbar Delete", "show", "appbar Delete",
                    "check listBoxGPRSConnections/0", "check listBoxGPRSConnections/2", "appbar Delete", "wait 300", "show");
                Assert.Contains("[2]\n          CheckBox \"" + Guid + "\" [ ]", output);
                Assert.Contains("MessageBox \"\": No Profile Selected!", output);
                Assert.Contains("MessageBox \"Select profile deleted\": The selected APN has been deleted.", output);
                string screen = Phone.LastScreen(output);
                Assert.Contains("page /page_profile/GPRSProfileList.xaml", screen);
                Assert.Contains("[0]\n          TextBlock \"mms\"", screen);
                Assert.DoesNotContain("[1]", screen);
                Assert.Equal(new[] { "mms" }, phone.ProfileNames("GPRS"));
            }
        }
    }
}
