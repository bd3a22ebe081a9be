/*
 * Drives the simulated phone through script steps to check that the APN edit, add and delete pages
 * survive deactivation. Each test opens a Phone limited to the network profile feature and runs
 * commands whose text output holds screen dumps and message boxes. Assertions read the last dump,
 * the output or values saved to the profile store. A run ending in deactivate followed by a later
 * run that starts with show stands for the app ending while away. Storage or device settings
 * changed between runs decide what the pages restore.
 */
using Xunit;

namespace Tests
{
    public class TombstoneTests
    {
        [Fact]
        public void EditPageKeepsItsFieldsAcrossDeactivation()
        {
            using (Phone phone = Phone.NetworkProfileOnly())
            {
                string output = phone.Run("tap EditAPN", "wait 300", "select listBoxGPRSSettings 1", "wait 300",
                    "type EditName newuser", "type EditProxyPort 8081", "select listpickerAuthType 2", "deactivate", "activate", "show");
                string screen = Phone.LastScreen(output);
                // The read-only edit page comes back holding both the stored values of the second
                // profile and the unsaved edits.
                Assert.Contains("page /page_profile/GPRSConnEdit.xaml?IsReadOnlyMode=1", screen);
                Assert.Contains("TextBox EditConName \"mms\"", screen);
                Assert.Contains("TextBox EditMMSC \"http://mms.example.com\"", screen);
                Assert.Contains("ListPicker listpickerAuthType \"Authentication type\": chap", screen);
                Assert.Contains("TextBox EditName \"newuser\"", screen);
                Assert.Contains("TextBox EditProxyPort \"8081\"", screen);

                // An Internet profile back from deactivation still takes an MMSC once its type is MMS.
                screen = Phone.LastScreen(phone.Run("tap EditAPN", "wait 300", "appbar Add", "deactivate", "activate",
                    "select listpickerProfileCategory 1", "show"));
                // The MMSC label and its empty box sit on adjacent dump lines, so the field
                // appears as soon as the category changes, with no stored value.
                Assert.Contains("TextBlock LabelMMSC \"MMSC\"\n          TextBox EditMMSC \"\"", screen);
            }
        }

        [Fact]
        public void AddPageEndedWhileAwayComesBackFromStorageAndSaves()
        {
            using (Phone phone = Phone.NetworkProfileOnly())
            {
                // The first run ends on deactivate and the second starts with show, so the add
                // page is rebuilt from what was stored before Done saves it.
                phone.Run("tap EditAPN", "wait 300", "appbar Add", "wait 300", "type EditConName work", "type APNEdit work.apn",
                    "type EditProxyAddress 10.1.1.1", "type EditProxyPort 8081", "deactivate");
                string output = phone.Run("show", "appbar Done");
                string screen = Phone.LastScreen(output);
                Assert.Contains("page /page_profile/GPRSConnEdit.xaml?bNewRec=1 (back stack 2)", screen);
                Assert.Contains("TextBox EditConName \"work\"", screen);
                Assert.Contains("TextBox APNEdit \"work.apn\"", screen);
                Assert.Contains("TextBox EditProxyPort \"8081\"", screen);
                // Saving puts the APN under the GPRS section keyed by the connection name, and the
                // proxy port under PROXY keyed by that name plus -PROXY.
                Assert.Equal("work.apn", phone.ProfileValue("GPRS", "work", "APN"));
                Assert.Equal("8081", phone.ProfileValue("PROXY", "work-PROXY", "Port"));
            }
        }

        [Fact]
        public void DeletePageListsTheStoredApnsWhenTheAppWasEndedWhileAway()
        {
            using (Phone phone = Phone.NetworkProfileOnly())
            {
                phone.Run("tap EditAPN", "wait 300", "deactivate");
                // Emptying provisioning.ini while away raises the No Profile found box on return,
                // yet the delete page still lists internet and mms from the app's own stored
                // state.
                phone.Write("provisioning.ini", "");
                // The cancel answer is given ahead of the steps that raise the box, and the output
                // records the box as closed with Cancel.
                string output = phone.Run("answer cancel", "appbar Delete", "wait 300", "show");
                Assert.Contains("MessageBox \"No Profile found!\": Registered profile's maximum cound is limited to 6 -> Cancel", output);
                string screen = Phone.LastScreen(output);
                Assert.Contains("page /page_profile/GPRSDelete.xaml?fromGprsProfileListPage=1", screen);
                Assert.Contains("[0]\n          CheckBox \"internet\" [ ]\n        [1]\n          CheckBox \"mms\" [ ]", screen);
            }
        }

        [Fact]
        public void AnotherDeviceNameStartsAfreshThroughTheDeviceCheck()
        {
            using (Phone phone = Phone.NetworkProfileOnly())
            {
                phone.Run("tap EditAPN", "wait 300", "deactivate");
                // A different device name set between runs makes the check on return show the
                // prohibition notice and exit.
                phone.State.SetSetting("device", "DeviceName", "OMNIA7");
                string output = phone.Run("show");
                Assert.Contains("MessageBox \"\": Unauthorized usage or sharing are strictly prohibited.", output);
                Assert.Contains("app exited", output);
            }
        }
    }
}
