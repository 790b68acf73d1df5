/*
 * Gathers four installer string settings into one object. It is filled either from the installer
 * context's parameters at install time or from the saved-state dictionary at uninstall time. The
 * nested Keys constants name the entries in both sources, so the same strings tie the two
 * constructors to the code that saves the state.
 */
using System.Collections;
using System.Configuration.Install;

namespace MelreRa
{
    public class CustomParameters
    {
        private string _license_key;
        private string _license_key_gui;
        private string _myOtherCustomParameter;
        private string _logging_enabled;


        public string LicenseKey
        {
            get { return _license_key; }
        }

        public string LicenseKeyGui
        {
            get { return _license_key_gui; }
        }

        public string MyOtherCustomParameter
        {
            get { return _myOtherCustomParameter; }
        }

        public string LoggingEnabled
        {
            get { return _logging_enabled; }
        }

        public CustomParameters(InstallContext installContext)
        {
            // Parameters is a StringDictionary, so a parameter that was not passed leaves its
            // field null rather than throwing.
            _license_key = installContext.Parameters[Keys.LicenseKey];
            _license_key_gui = installContext.Parameters[Keys.LicenseKeyGui];
            _myOtherCustomParameter = installContext.Parameters[Keys.MyOtherCustomParameter];
            _logging_enabled = installContext.Parameters[Keys.LoggingEnabled];
        }

        public CustomParameters(IDictionary savedState)
        {
            // Each key is checked before it is read, so an entry that was never saved leaves its
            // field null. The cast expects each stored value to be a string or null.
            if (savedState.Contains(Keys.LicenseKey))
            {
                _license_key = (string) savedState[Keys.LicenseKey];
            }
            if (savedState.Contains(Keys.LicenseKeyGui))
            {
                _license_key_gui = (string) savedState[Keys.LicenseKeyGui];
            }

            if (savedState.Contains(Keys.MyOtherCustomParameter))
            {
                _myOtherCustomParameter = (string) savedState[Keys.MyOtherCustomParameter];
            }
            if (savedState.Contains(Keys.LoggingEnabled))
            {
                _logging_enabled = (string) savedState[Keys.LoggingEnabled];
            }
        }

        /// <summary>
        /// These values are used both as installer context parameter names and as saved-state
        /// dictionary keys, so changing one changes both lookups.
        /// </summary>
        public class Keys
        {
            public const string LicenseKey = "LicenseKey";
            public const string LicenseKeyGui = "LicenseKeyGui";
            public const string MyOtherCustomParameter = "MyOtherCustomParameter";
            public const string LoggingEnabled = "LoggingEnabled";
        }
    }
}
