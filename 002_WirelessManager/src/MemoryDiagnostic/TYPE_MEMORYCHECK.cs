/*
 * Declares four memory-check kinds, each pairing interval or page load with DC or XML.
 */
using System.Windows;
using Microsoft.Phone.Info;
using Phone.Controls;

namespace MemoryDiagnostic
{
    public enum TYPE_MEMORYCHECK
    {
        TYPE_INTERVAL_DC,
        TYPE_INTERVAL_XML,
        TYPE_PAGELOAD_DC,
        TYPE_PAGELOAD_XML
    }
}
