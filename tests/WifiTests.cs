/*
 * Drives the simulated phone through the wireless manager's wi-fi pivot and its IP settings page.
 * Assertions read screen dumps and the wifi values held in phone.State. Status 1 shows Off and 2
 * shows On. The page writes Ip and Dhcp back only for a changed, well-formed address while Status
 * is not 1. Each test keeps one Phone throughout, so later steps start from what earlier ones
 * left.
 */
using Xunit;

namespace Tests
{
    public class WifiTests
    {
        [Fact]
        public void WifiPivotShowsTheHandsetStatusAndRefreshes()
        {
            using (Phone phone = new Phone())
            {
                // The default state is connected with a fixed MAC and address.
                string screen = Phone.LastScreen(phone.Run("show"));
                Assert.Contains("Pivot PivotWirelessManager \"WIRELESS MANAGER\": [wi-fi] call network profile", screen);
                Assert.Contains("TextBlock TextBlockWifiStatus \"Connected\"", screen);
                Assert.Contains("TextBlock TextBlockWifiMac \"00:11:22:33:44:55\"", screen);
                Assert.Contains("TextBlock TextBlockWifiIp \"192.168.0.10\"", screen);

                // A new static address shows on the pivot within the 2 s refresh after going back.
                string output = phone.Run("tap EditIp", "uncheck CheckBoxDhcpmode", "type TextBoxWifiIp 10.1.2.3",
                    "type TextBoxWifiSubnet 255.0.0.0", "type TextBoxWifiGateway 10.0.0.1", "type TextBoxWifiDNS 10.0.0.2",
                    "appbar Done", "wait 3000", "show");
                Assert.Contains("TextBlock TextBlockWifiIp \"10.1.2.3\"", Phone.LastScreen(output));

                phone.State.SetSetting("wifi", "Status", "2");
                screen = Phone.LastScreen(phone.Run("show"));
                Assert.Contains("TextBlock TextBlockWifiStatus \"On\"", screen);
                Assert.Contains("TextBlock TextBlockWifiIp \"0.0.0.0\"", screen);
                phone.State.SetSetting("wifi", "Status", "1");
                Assert.Contains("TextBlock TextBlockWifiStatus \"Off\"", phone.Run("show"));

                // Setting PivotWifi to 0 removes the wi-fi item, leaving call first.
                phone.Set("PivotWifi", 0);
                Assert.Contains("\"WIRELESS MANAGER\": [call] network profile\n", phone.Run("show"));
            }
        }

        [Fact]
        public void IpSettingsFollowDhcpAndApplyOnlyValidChanges()
        {
            using (Phone phone = new Phone())
            {
                string output = phone.Run("tap EditIp", "show", "answer cancel", "uncheck CheckBoxDhcpmode", "show",
                    "uncheck CheckBoxDhcpmode", "show", "type TextBoxWifiIp 10.1.2", "appbar Done", "show");
                // Each chunk after splitting holds one show dump plus the steps run after it, up
                // to the next show; screens[0] is the text before the first show.
                string[] screens = output.Split("> show");
                Assert.Contains("CheckBox CheckBoxDhcpmode \"DHCP\" [x]\n            TextBlock TextWifiIp \"IP address\"\n            TextBox TextBoxWifiIp \"192.168.0.10\" [disabled]", screens[1]);
                // This warning comes from the first uncheck, run after the first show; answering
                // Cancel keeps DHCP on, as screens[2] shows.
                Assert.Contains("MessageBox \"Warning\": Please connect your AP", screens[1]);
                Assert.Contains("-> Cancel", screens[1]);
                Assert.Contains("CheckBox CheckBoxDhcpmode \"DHCP\" [x]", screens[2]);
                Assert.Contains("TextBox TextBoxWifiGateway \"192.168.0.1\" [disabled]", screens[2]);
                // The second uncheck, with no cancel given, clears DHCP and empties the gateway.
                // The three-part address typed next fails the format check, so Done stays on the
                // page and Dhcp stays 1.
                Assert.Contains("CheckBox CheckBoxDhcpmode \"DHCP\" [ ]", screens[3]);
                Assert.Contains("TextBox TextBoxWifiGateway \"\"\n", screens[3]);
                Assert.Contains("MessageBox \"\": The value must consist of four numbers separated by periods", screens[3]);
                Assert.Contains("page /page_wifi/IpSetting.xaml", screens[4]);
                Assert.Equal("1", phone.State.GetSetting("wifi", "Dhcp"));

                // Unchanged: back without applying.
                phone.State.SetSetting("wifi", "Dhcp", "0");
                // Done with nothing changed returns to the main page without writing Ip.
                output = phone.Run("tap EditIp", "show", "appbar Done", "show");
                Assert.Contains("TextBox TextBoxWifiIp \"192.168.0.10\"", output);
                Assert.Contains("page /MainPage.xaml", Phone.LastScreen(output));
                Assert.Equal("192.168.0.10", phone.State.GetSetting("wifi", "Ip"));

                // A valid new address is stored after the wait, and Dhcp stays 0.
                phone.Run("tap EditIp", "type TextBoxWifiIp 192.168.0.99", "appbar Done", "wait 800");
                Assert.Equal("192.168.0.99", phone.State.GetSetting("wifi", "Ip"));
                Assert.Equal("0", phone.State.GetSetting("wifi", "Dhcp"));

                phone.State.SetSetting("wifi", "Status", "1");
                // With status 1, Done points to the Wi-Fi configuration page, stays on the page
                // and leaves the stored address at 192.168.0.99.
                output = phone.Run("tap EditIp", "type TextBoxWifiIp 192.168.0.50", "appbar Done", "show");
                Assert.Contains("MessageBox \"\": You will be taken to the Wi-Fi configuration page", output);
                Assert.Contains("page /page_wifi/IpSetting.xaml", Phone.LastScreen(output));
                Assert.Equal("192.168.0.99", phone.State.GetSetting("wifi", "Ip"));
            }
        }
    }
}
