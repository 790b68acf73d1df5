/*
 * Detects whether Outlook is registered for COM and reports its version. IsOutlookInstalled first
 * tries the version-independent ProgID. If that fails, it finds the highest numeric version under
 * the current user's Office key and tries the versioned ProgID. GetOutlookVersion calls it, then
 * reads the current ProgID from the classes root, falling back to "9".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Win32;

namespace MelreRa
{
    internal class OutlookHelper
    {
        public static bool IsOutlookInstalled()
        {
            // A lookup that throws (Mono has no COM) counts as not found, like an unknown ProgID.
            Type oltype = null;
            try { oltype = Type.GetTypeFromProgID("Outlook.Application"); } catch { }

            if (oltype == null)
            {
                RegistryKey clsRootKey = null;
                try
                {
                    clsRootKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office");
                    if (clsRootKey != null)
                    {
                        double last_version = 0;
                        double version = 0;
                        var strings = clsRootKey.GetSubKeyNames();
                        for (var i = 0; i < strings.Length; i++)
                        {
                            version = 0;
                            try
                            {
                                // Names are parsed in en-US format, so "16.0" reads as 16 on any
                                // locale; names that are not numbers stay 0 and never win. For
                                // example, "15.0" and "16.0" give last_version 16.
                                version = Convert.ToDouble(strings[i],
                                    CultureInfo.CreateSpecificCulture("en-US").NumberFormat);
                            }
                            catch
                            {
                            }

                            if (last_version < version) last_version = version;
                        }
                        clsRootKey.Close();
                        // last_version.ToString() uses the current culture, so any comma is
                        // replaced with a dot; 16 becomes "Outlook.Application.16".
                        if (last_version != 0)
                            oltype = Type.GetTypeFromProgID("Outlook.Application." +
                                                            last_version.ToString().Replace(",", "."));
                    }
                }
                catch
                {
                    if (clsRootKey != null) clsRootKey.Close();
                }
            }
            return oltype != null;
        }


        public static string GetOutlookVersion()
        {
            if (!IsOutlookInstalled()) return "Outlook not installed";
            RegistryKey clsRootKey = null;
            try
            {
                clsRootKey = Registry.ClassesRoot.OpenSubKey(@"Outlook.Application\CurVer");
                if (clsRootKey != null)
                {
                    // The CurVer default value holds a versioned ProgID, such as
                    // "Outlook.Application.16", and the text after the last dot ("16") is
                    // returned; an absent value defaults to version 9.
                    var progId = clsRootKey.GetValue("", "Outlook.Application.9").ToString();
                    clsRootKey.Close();
                    var lastDot = progId.LastIndexOf(".");
                    if (lastDot >= 0)
                    {
                        return progId.Remove(0, (lastDot + 1));
                    }
                }
            }
            catch
            {
                if (clsRootKey != null) clsRootKey.Close();
            }
            // Reached when the CurVer key is missing or reading it fails.
            return "9";
        }
    }
}
