/*
 * Starts the whole app through the phone host in its own process for each run, on a fresh handset
 * folder that shows only the network profile pivot. Tests feed scripted commands, read the printed
 * screens, and check registry values afterwards to cover the automatic profile switch, choosing a
 * profile behind a warning prompt, and how the profile list is built.
 */
using Xunit;

namespace Tests
{
    public class NetworkProfileTests
    {
        /// <summary>
        /// Holds ConfigXMLCurSet, the name of the active profile; it is the parent of the key that
        /// Phone.Set and Phone.Dword use.
        /// </summary>
        private const string Active = @"System\State\Quavilor\Phone";

        [Fact]
        public void AutomaticSwitchShowsTheHandsetAndWritesItBack()
        {
            using (Phone phone = Phone.NetworkProfileOnly())
            {
                // With the switch on, it shows checked and the profile button is disabled;
                // unchecking enables the button and writes 0 back.
                phone.Set("AutomaticApnOn", 1);
                phone.Set("PROFILE_IMSI_MMG", "45005");
                string output = phone.Run("show", "uncheck NeworkProfile_ToggleSwitch", "show", "quit");
                Assert.Contains("CheckBox NeworkProfile_ToggleSwitch \"Automatic network profile\" [x]\n", output);
                Assert.Contains("Button ActiveProfile \"select profile\" [disabled]", output);
                string screen = Phone.LastScreen(output);
                Assert.Contains("Button ActiveProfile \"select profile\"\n", screen);
                Assert.Equal(0u, phone.Dword("AutomaticApnOn"));

                // The value is set again just before checking, so that clearing it to "" can be
                // observed.
                phone.Set("PROFILE_IMSI_MMG", "45005");
                screen = Phone.LastScreen(phone.Run("check NeworkProfile_ToggleSwitch", "show"));
                Assert.Contains("Button ActiveProfile \"select profile\" [disabled]", screen);
                Assert.Equal(1u, phone.Dword("AutomaticApnOn"));
                Assert.Equal("", phone.Text("PROFILE_IMSI_MMG"));
            }
        }

        [Fact]
        public void ChoosingAProfileAsksThenActivatesItAndGoesBack()
        {
            using (Phone phone = Phone.NetworkProfileOnly())
            {
                // The cancelled warning leaves Operator A, row 1, selected and active, keeps the
                // list page open, and leaves UpdateSpecific at 0.
                string output = phone.Run("tap ActiveProfile", "wait 300", "show", "answer cancel", "select ProfileList 2", "show");
                Assert.Contains("[1] [selected]\n          TextBlock \"Operator A\"", output);
                Assert.Contains("MessageBox \"Warning\": Registered profile's maximum cound is limited to six -> Cancel", output);
                string screen = Phone.LastScreen(output);
                Assert.Contains("page /page_profile/NetworkProfileList.xaml", screen);
                Assert.Contains("ListBox ProfileList\n", screen);
                Assert.Contains("[1] [selected]\n          TextBlock \"Operator A\"", screen);
                Assert.Equal("Operator A", phone.State.GetString(Phone.HKLM, Active, "ConfigXMLCurSet"));
                Assert.Equal(0u, phone.Dword("UpdateSpecific"));

                // With no answer command, the prompt is printed as answered OK; Operator B becomes
                // active, UpdateSpecific is set to 1, and the app returns to MainPage with an
                // empty back stack.
                output = phone.Run("tap ActiveProfile", "wait 300", "select ProfileList 2", "wait 300", "show");
                Assert.Contains("-> OK", output);
                Assert.Contains("page /MainPage.xaml (back stack 0)", Phone.LastScreen(output));
                Assert.Equal("Operator B", phone.State.GetString(Phone.HKLM, Active, "ConfigXMLCurSet"));
                Assert.Equal(1u, phone.Dword("UpdateSpecific"));
            }
        }

        [Fact]
        public void ProfileListRules()
        {
            using (Phone phone = Phone.NetworkProfileOnly())
            {
                // Sales first, then base; the same file and name is skipped; the same file for
                // another country is listed under the file name with the country added.
                string screen = Phone.LastScreen(phone.Run("tap ActiveProfile", "wait 300", "show"));
                Assert.Contains("[0]\n          TextBlock \"Sales Net\"\n        [1] [selected]\n          TextBlock \"Operator A\"\n        [2]\n          TextBlock \"Operator B\"\n        [3]\n          TextBlock \"Operator A Roaming\"\n", screen);
                // The list stops at four entries.
                Assert.DoesNotContain("[4]", screen);
                Assert.Equal("1.ver", phone.Text("xmlListVersion"));
                // The entry listed with the country added is activated under that listed name.
                phone.Run("tap ActiveProfile", "wait 300", "select ProfileList 3", "wait 300");
                Assert.Equal("Operator A Roaming", phone.State.GetString(Phone.HKLM, Active, "ConfigXMLCurSet"));

                // A restricted list has the sales profiles alone; "&amp;" reads as "&"; a newer
                // stored list version stays.
                phone.Set("RestrictListOn", 1);
                phone.Set("xmlListVersion", "7.ver");
                phone.State.SetString(Phone.HKLM, @"System\State\Quavilor\Phone\Operator\Base\SALES1", "OperatorName", "Sales & More");
                phone.State.SetString(Phone.HKLM, Active, "ConfigXMLCurSet", "Sales &amp; More");
                screen = Phone.LastScreen(phone.Run("tap ActiveProfile", "wait 300", "show"));
                Assert.Contains("[0] [selected]\n          TextBlock \"Sales & More\"\n", screen);
                Assert.DoesNotContain("[1]", screen);
                // The stored "7.ver" is not replaced by the list's own version.
                Assert.Equal("7.ver", phone.Text("xmlListVersion"));
            }
        }
    }
}
