/*
 * Drives the call forwarding and call waiting pages on a phone whose handset state is set through
 * phone.State. That state holds a Status value under the phone key plus "radio" settings for the
 * forwarding numbers, the waiting flag and a refusal switch. The tests check both the screen and
 * what the pages write back.
 */
using Xunit;

namespace Tests
{
    public class CallTests
    {
        private const string PhoneKey = @"System\State\Phone";

        /// <summary>
        /// Every test starts from this phone, with the PivotWifi setting at 0.
        /// </summary>
        private static Phone CallsOnly()
        {
            Phone phone = new Phone();
            phone.Set("PivotWifi", 0);
            return phone;
        }

        [Fact]
        public void ForwardingOpensOnlyWhenRegistered()
        {
            // States and messages pair by index, and each state gets a fresh phone. Each tap must
            // show its error and stay on the main page with nothing pushed.
            uint[] states = { 0x10, 0x04, 0x01000000, 0x00400000 };
            string[] messages =
            {
                "MessageBox \"Error\": Flight mode is ON.",
                "MessageBox \"Error\": SIM Card is not available.",
                "MessageBox \"Error\": No Service is Detected.",
                "MessageBox \"Error\": Searching Service is failed.",
            };
            for (int i = 0; i < states.Length; i++)
                using (Phone phone = CallsOnly())
                {
                    phone.State.SetDword(Phone.HKLM, PhoneKey, "Status", states[i]);
                    string output = phone.Run("tap \"Call forwarding\"", "show");
                    Assert.Contains(messages[i], output);
                    Assert.Contains("page /MainPage.xaml (back stack 0)", Phone.LastScreen(output));
                }
        }

        [Fact]
        public void ForwardingReadsAddsAndRemovesRules()
        {
            using (Phone phone = CallsOnly())
            {
                // As the asserts show, Forward1 is all calls, Forward2 busy, Forward3 no answer
                // and Forward4 unreachable. Only Forward4 is preset here; the no-answer number
                // comes from the phone's starting state.
                phone.State.SetSetting("radio", "Forward4", "+33123");
                string output = phone.Run("tap \"Call forwarding\"", "wait 300", "show",
                    "check ForwardingBusySwitch", "type textBox_fwdBusy 0105555", "tap button_fwdBusy", "tap button_fwdBusy", "wait 1200",
                    "uncheck ForwardingAnswerSwitch", "wait 1200", "show");
                // This is the screen printed before the first check command.
                string screen = Phone.LastScreen(output.Substring(0, output.IndexOf("> check")));
                Assert.Contains("ToggleSwitch ForwardingAllSwitch \"Off\" [ ]", screen);
                Assert.Contains("ToggleSwitch ForwardingAnswerSwitch \"On\" [x]\n          Button button_fwdNumAns \"0107654321\"", screen);
                Assert.Contains("ToggleSwitch ForwardingReachSwitch \"On\" [x]\n          Button button_fwdNumReach \"+33123\"", screen);
                Assert.Contains("ToggleSwitch ForwardingBusySwitch \"Off\" [ ]\n", screen);
                screen = Phone.LastScreen(output);
                Assert.Contains("ToggleSwitch ForwardingBusySwitch \"On\" [x]\n          Button button_fwdNumBusy \"0105555\"", screen);
                Assert.Contains("ToggleSwitch ForwardingAnswerSwitch \"Off\" [ ]\n", screen);
                // The typed busy number is saved to Forward2, and unchecking the no-answer switch
                // clears Forward3 to an empty string.
                Assert.Equal("0105555", phone.State.GetSetting("radio", "Forward2"));
                Assert.Equal("", phone.State.GetSetting("radio", "Forward3"));
            }
        }

        [Fact]
        public void UnconditionalRuleLocksTheOthersAndMarksThePhoneStatus()
        {
            using (Phone phone = CallsOnly())
            {
                // Worked example: Status starts at 0x1, turning on forwarding of all calls must
                // make it 0x401, and turning it off must restore 0x1.
                phone.State.SetDword(Phone.HKLM, PhoneKey, "Status", 0x1);
                string output = phone.Run("tap \"Call forwarding\"", "wait 300",
                    "check ForwardingAllSwitch", "type textBox_fwdAll +4401", "tap button_fwdAll", "wait 1200", "show");
                string screen = Phone.LastScreen(output);
                Assert.Contains("ToggleSwitch ForwardingAllSwitch \"On\" [x]\n          Button button_fwdNumAll \"+4401\"", screen);
                // While all calls are forwarded, the other switches keep their state but are
                // disabled.
                Assert.Contains("ToggleSwitch ForwardingAnswerSwitch \"On\" [x] [disabled]", screen);
                Assert.Equal("+4401", phone.State.GetSetting("radio", "Forward1"));
                Assert.Equal(0x401u, phone.State.GetDword(Phone.HKLM, PhoneKey, "Status"));

                // On a second visit, unchecking the rule clears Forward1, and the no-answer rule
                // shows again with its number.
                screen = Phone.LastScreen(phone.Run("tap \"Call forwarding\"", "wait 300", "show",
                    "uncheck ForwardingAllSwitch", "wait 1300", "show"));
                Assert.Contains("ToggleSwitch ForwardingAllSwitch \"Off\" [ ]", screen);
                Assert.Contains("ToggleSwitch ForwardingAnswerSwitch \"On\" [x]\n          Button button_fwdNumAns \"0107654321\"", screen);
                Assert.Equal("", phone.State.GetSetting("radio", "Forward1"));
                Assert.Equal(0x1u, phone.State.GetDword(Phone.HKLM, PhoneKey, "Status"));
            }
        }

        [Fact]
        public void RefusedForwardingAndWaitingReturnToTheCallPivot()
        {
            using (Phone phone = CallsOnly())
            {
                // With Refuse at 1 both pages fail to load. The error is answered OK, and the app
                // returns to the main page with the call pivot selected through DefaultPivot, with
                // nothing on the back stack.
                phone.State.SetSetting("radio", "Refuse", "1");
                string output = phone.Run("tap \"Call forwarding\"", "wait 300", "show", "tap \"Call waiting\"", "wait 1300", "show");
                Assert.Contains("MessageBox \"Error\": Error occured while getting network informations,\\n\\ -> OK", output);
                // The output is cut at the waiting tap, so this screen shows where the forwarding
                // failure left the app.
                string screen = Phone.LastScreen(output.Substring(0, output.IndexOf("> tap \"Call waiting\"")));
                Assert.Contains("page /MainPage.xaml?DefaultPivot=PivotItemCall (back stack 0)", screen);
                Assert.Contains("Pivot PivotWirelessManager \"WIRELESS MANAGER\": [call] network profile", screen);
                screen = Phone.LastScreen(output);
                Assert.Contains("page /MainPage.xaml?DefaultPivot=PivotItemCall (back stack 0)", screen);
                Assert.Contains("[call] network profile", screen);
            }
        }

        [Fact]
        public void WaitingShowsAndSetsTheHandsetState()
        {
            using (Phone phone = CallsOnly())
            {
                // Waiting opens On, and unchecking must write "0"; checking it on a later visit
                // writes "1".
                string output = phone.Run("tap \"Call waiting\"", "wait 1300", "show", "uncheck WaitingSwitch", "wait 1300", "show");
                Assert.Contains("ToggleSwitch WaitingSwitch \"On\" [x]", output);
                Assert.Contains("ToggleSwitch WaitingSwitch \"Off\" [ ]", Phone.LastScreen(output));
                Assert.Equal("0", phone.State.GetSetting("radio", "Waiting"));

                output = phone.Run("tap \"Call waiting\"", "wait 1300", "check WaitingSwitch", "wait 1300");
                Assert.Equal("1", phone.State.GetSetting("radio", "Waiting"));
            }
        }
    }
}
