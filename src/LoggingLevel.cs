/*
 * Defines four logging severities numbered 0 to 3, each with a Description attribute whose text
 * repeats its name; Debug has the highest number and comes after Error.
 */
using System.ComponentModel;
using Microsoft.Office.Interop.Outlook;
using AddinExpress.MSO;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Net.Http;
using Redemption;
using System.Management;
using System.Diagnostics;
using System.Configuration.Install;
using Microsoft.Win32;

namespace MelreRa
{
    public enum LoggingLevel
    {
        [Description("Info")]
        Info = 0,
        [Description("Warning")]
        Warning = 1,
        [Description("Error")]
        Error = 2,
        [Description("Debug")]
        Debug = 3
    }
}
