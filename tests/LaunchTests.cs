/*
 * Checks start-up. A refused device name gets a warning and the app exits without a main page.
 * Other devices open the main page with pivots and controls shaped by the WirelessManager
 * settings, and the AutomaticApnOn value is normalised in the store.
 */
using Xunit;

namespace Tests
{
    public class LaunchTests
    {
        [Fact]
        public void RefusedModelIsWarnedAndExitsWhileOthersReachTheMainPageAndCloseWritesAutomaticApnBack()
        {
            using (Phone phone = new Phone())
            {
                // With this DeviceName the launch must warn and exit before any main page is
                // shown.
                phone.State.SetSetting("device", "DeviceName", "SGH-i917R");
                string output = phone.Run("show");
                Assert.Contains("MessageBox \"\": Unauthorized usage or sharing are strictly prohibited.", output);
                Assert.Contains("app exited", output);
                Assert.DoesNotContain("page /MainPage.xaml", output);
            }
            using (Phone phone = new Phone())
            {
                // Not 1 reads as off, and Closing writes the off state back.
                phone.Set("AutomaticApnOn", 2);
                // The default setup opens on the wi-fi pivot, with call and network profile after
                // it.
                string screen = Phone.LastScreen(phone.Run("show"));
                Assert.Contains("page /MainPage.xaml (back stack 0)", screen);
                Assert.Contains("Pivot PivotWirelessManager \"WIRELESS MANAGER\": [wi-fi] call network profile", screen);
                Assert.Equal(0u, phone.State.GetDword(Phone.HKLM, Phone.WirelessManagerKey, "AutomaticApnOn"));
            }
        }

        [Fact]
        public void MainPageFollowsTheHandsetSettings()
        {
            using (Phone phone = new Phone())
            {
                // With WirelessManagerOn at 0, every pivot and the edit IP button are disabled.
                phone.Set("WirelessManagerOn", 0);
                string screen = Phone.LastScreen(phone.Run("show"));
                Assert.Contains("[wi-fi] (disabled) call (disabled) network profile (disabled)", screen);
                Assert.Contains("Button EditIp \"edit IP\" [disabled]", screen);
            }
            using (Phone phone = new Phone())
            {
                // Turning off the wi-fi and call pivots leaves network profile alone. The three
                // Apn flags disable the automatic check box and the select button and drop the APN
                // edit entry.
                phone.Set("PivotWifi", 0);
                phone.Set("PivotCall", 0);
                phone.Set("ApnAutomaticApnUI", 0);
                phone.Set("ApnActiveApnUI", 0);
                phone.Set("ApnEditApnUI", 0);
                string screen = Phone.LastScreen(phone.Run("show"));
                Assert.Contains("\"WIRELESS MANAGER\": [network profile]", screen);
                Assert.Contains("CheckBox NeworkProfile_ToggleSwitch \"Automatic network profile\" [ ] [disabled]", screen);
                Assert.Contains("Button ActiveProfile \"select profile\" [disabled]", screen);
                Assert.DoesNotContain("List_EditAPN", screen);
            }
            using (Phone phone = new Phone())
            {
                phone.Set("PivotApn", 0);
                string screen = Phone.LastScreen(phone.Run("show"));
                // The newline right after call shows that no network profile pivot follows.
                Assert.Contains("\"WIRELESS MANAGER\": [wi-fi] call\n", screen);
            }
        }
    }
}
