using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows.Controls;
using PhoneStub;
using WirelessManager;
using Xunit;

namespace Tests
{
    [Collection("UI loop")]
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
                Assert.Contains("page /page_profile/GPRSConnEdit.xaml?IsReadOnlyMode=1", screen);
                Assert.Contains("TextBox EditConName \"mms\"", screen);
                Assert.Contains("TextBox EditMMSC \"http://mms.example.com\"", screen);
                Assert.Contains("ListPicker listpickerAuthType \"Authentication type\": chap", screen);
                Assert.Contains("TextBox EditName \"newuser\"", screen);
                Assert.Contains("TextBox EditProxyPort \"8081\"", screen);
            }
        }

        [Fact]
        public void DeactivationStoresTheApnListForTheDeletePage()
        {
            using (Phone phone = new Phone())
            {
                Handset.Device.Load(phone.Folder);
                Shell.Run(() => new App());
                Shell.Navigate(new System.Uri("/page_profile/GPRSProfileList.xaml", System.UriKind.Relative));
                Shell.Pump(400);
                Shell.Deactivate();
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                Assert.Equal(3, ((ObservableCollection<GPRSConItems>)settings["TS_GPRS_PROFILE_LIST"]).Count);

                // Ended while away: the list in memory is empty again when the app comes back.
                GPRSProfileList.GPRSSettingsList = new ObservableCollection<GPRSConItems>();
                Shell.Navigate(new System.Uri("/page_profile/GPRSDelete.xaml", System.UriKind.Relative));
                Shell.Pump(50);
                ListBox list = (ListBox)Shell.Page.FindName("listBoxGPRSConnections");
                Assert.Equal(new[] { "internet", "mms", "{6B29FC40-CA47-1067-B31D-00DD010662DA}" },
                    list.Items.Cast<GPRSConItems>().Select(i => i.ConnName));
                Assert.False(settings.Contains("TS_GPRS_PROFILE_LIST"));
            }
        }
    }
}
