// Stand-in for the third-party Phone.Controls.ProgressIndicator: while shown, its text is a line
// on the host's screen.
using System;
using System.Windows.Controls;

namespace Phone.Controls
{
    public enum ProgressTypes { WaitCursor, ProgressBar, ScrollingColor }

    public class ProgressIndicator
    {
        private readonly Func<string> line;

        public ProgressIndicator()
        {
            ProgressBar = new ProgressBar();
            line = () => "progress: " + Text;
        }

        public string Text { get; set; }
        public ProgressTypes ProgressType { get; set; }
        public ProgressBar ProgressBar { get; private set; }

        public void Show()
        {
            PhoneStub.Shell.ShowIndicator(line, true);
        }

        public void Hide()
        {
            PhoneStub.Shell.ShowIndicator(line, false);
        }
    }
}
