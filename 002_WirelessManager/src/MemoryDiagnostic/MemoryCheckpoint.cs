using System.Windows.Threading;
using Microsoft.Phone.Info;

namespace MemoryDiagnostic
{
    /// <summary>
    /// Pairs a label with a memory usage figure; both values are fixed once constructed.
    /// </summary>
    public class MemoryCheckpoint
    {
        internal MemoryCheckpoint(string text, long memoryUsage)
        {
            this.Text = text;
            this.MemoryUsage = memoryUsage;
        }

        public string Text { get; private set; }
        public long MemoryUsage { get; private set; }
    }
}
