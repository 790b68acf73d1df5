/*
 * Runs custom steps during install and uninstall. On install it records the parameters in the
 * saved state and writes the chosen license key under a local-machine registry key. It reads that
 * key back and throws if the value is empty or the key is missing. It then notifies a web API,
 * saves either server-provided or default settings, and deletes log files in the install folder.
 * On uninstall it notifies the API, deletes the registry key from both hives, deletes log files
 * and removes each profile's roaming data folder before calling the base uninstall last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Text;
using System.Windows.Forms;
using MelreRa.Properties;
using Microsoft.Win32;

namespace MelreRa
{
    /// <summary>
    /// RunInstaller(true) lets installer tooling find this class and run its Install and Uninstall
    /// overrides.
    /// </summary>
    [RunInstaller(true)]
    public class InstallerCustomActions : Installer
    {
        private System.ComponentModel.IContainer components;

        public InstallerCustomActions()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Custom Install Everything!!
        /// </summary>
        /// <param name="stateSaver"></param>
        public override void Install(IDictionary stateSaver)
        {
            // the built in portion of the installation process - we do this first

            base.Install(stateSaver);

            // custom portion after default installation...

            var customParameters = new CustomParameters(Context);
            
            // assemblypath holds the full path of the installed assembly; later code uses only its
            // directory, for log cleanup.
            var installDir = Context.Parameters["assemblypath"];


            // The logger is pointed at a folder under the current user's roaming application data,
            // and it must be configured before Initialize and before any logging call.
            Logger.Instance.LogPath = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "QuadaVia\\Phish Alert");
            Logger.Instance.AppLogSource = "CustomActions";
            Logger.Instance.LogLevel = LoggingLevel.Error;
            Logger.Instance.Initialize();

            Logger.Instance.Info("Custom actions execution starting... ");
            
            // Writing these values into stateSaver is what lets Uninstall rebuild CustomParameters
            // from savedState; the helper stores three of the four values, not LoggingEnabled.
            SaveCustomParametersInStateSaverDictionary(stateSaver, customParameters);


            // regkey: create the settings subkey under HKEY_LOCAL_MACHINE
            // this is for add-in compatibility - eg 32 bit vs 64 bit installers need to share the same settings
            var regKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Settings.Default.RegKey);

            // The GUI value takes precedence: with LicenseKey "A" and LicenseKeyGui "B" the stored
            // key is "B", with only LicenseKey "A" it is "A", and with both empty an empty string
            // is written.
            var licenseKey = "";
            if (!string.IsNullOrEmpty(customParameters.LicenseKey))
            {
                licenseKey = customParameters.LicenseKey;
            }

            if (!string.IsNullOrEmpty(customParameters.LicenseKeyGui))
            {
                licenseKey = customParameters.LicenseKeyGui;
            }

            // set the value
            regKey.SetValue("LicenseKey", licenseKey);

            // The value has already been written by this point, so an empty key is stored before
            // the exception is thrown; throwing from Install makes the install fail.
            if (string.IsNullOrEmpty(licenseKey))
            {
                Logger.Instance.Error(
                    "ERROR ERROR ERROR: customParameters.LicenseKey and/or customParameters.LicenseKeyGui is null. Make sure you run the installer as an administrator.");
                throw new Exception(
                    "License key is empty. Make sure you run the installer as an administrator and enter a license key.");
            }

            // Only a placeholder is logged, so the key itself never reaches the log.
            Logger.Instance.Info("License key: {0}", "(set)");

            regKey.Close();


            // read the license key from the registry here to confirm everything is working before continuing
            // so if the license key is not read, the install should abort with an error and uninstall it
            var subkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Settings.Default.RegKey);
            // OpenSubKey returns null when the key cannot be opened, and that case is treated as
            // fatal; when it opens, the value written above is read back into licenseKey.
            if (subkey != null)
            {
                licenseKey = subkey.GetValue("LicenseKey").ToString();
                subkey.Close();
            }
            else
            {
                Logger.Instance.Error(
                    "ERROR ERROR ERROR: License key not found in the registry!  Make sure you run the installer as an administrator. ");
                throw new Exception(
                    "License key not found in the registry. Make sure you run the installer as an administrator.");
            }

            // we are going to save settings to the registry when we follow up on the results from addinInstalled
            // so we have to restore the phishalert settings which has the registry key in it
            PhishalertSettingCache.Instance.Initialize();

            // tell the server that install was just done
            var api = new ApiAccess();
            // A failed AddinInstalled call is only logged, and the install goes on.
            var web_result = api.ApiCall(ApiAccess.ApiType.AddinInstalled);
            if (web_result.IsError)
            {
                Logger.Instance.Info("WARNING WARNING WARNING: Initialize Add-in web call - {0} - {1}",
                    web_result.Message, web_result.Description);

            }
            // errored records whether the next call threw; savedDefaultSettings records whether
            // server settings were stored, so the finally block knows to fall back to defaults.
            var errored = false;
            var savedDefaultSettings = false;

            // This replaces the AddinInstalled result, so if AddinInitialized throws, the finally
            // block reads this fresh object and not the first call's result.
            web_result = new WebResult(true);

            try
            {
                web_result = api.ApiCall(ApiAccess.ApiType.AddinInitialized);
            }
            catch
            {
                errored = true;
            }
            finally
            {
                // Server settings are used only when the call neither threw nor reported an error;
                // the debug flag and test URL keep their cached values, and the icon timestamp is
                // cleared.
                if ((!errored) && (!web_result.IsError))
                {
                    var settingsModel = new PhishalertSetting();
                    settingsModel = settingsModel.FromPhishalertData((PhishalertData)web_result.Data);
                    settingsModel.isDebug = PhishalertSettingCache.Instance.PhishalertSettings.isDebug;
                    settingsModel.Testurl = PhishalertSettingCache.Instance.PhishalertSettings.Testurl;
                    settingsModel.IconUpdatedAt = string.Empty;
                    PhishalertSettingCache.Instance.SaveSettings(settingsModel);
                    savedDefaultSettings = true;
                }

                // This fallback builds settings from null data, with debug off and an empty test
                // URL and icon timestamp.
                if (!savedDefaultSettings)
                {
                    // reverts to factory settings
                    var settingsModel = new PhishalertSetting();
                    settingsModel = settingsModel.FromPhishalertData(null);
                    settingsModel.isDebug = false;
                    settingsModel.Testurl = string.Empty;
                    settingsModel.IconUpdatedAt = string.Empty;
                    PhishalertSettingCache.Instance.SaveSettings(settingsModel);
                    Logger.Instance.Error("Saving default settings to registry");
                    Logger.Instance.Info("WARNING WARNING WARNING: Initialize Add-in web call - {0} : {1}",
                        web_result.Message, web_result.Description);
                }
            }
            // Log cleanup is best effort: a file that cannot be deleted is logged and skipped, and
            // any error reaching the folder is swallowed.
            try
            {
                Logger.Instance.Info("InstallDir={0}", installDir);

                // GetDirectoryName drops the assembly file name to give the install folder; a null
                // path makes the DirectoryInfo constructor throw, and the outer catch absorbs it.
                var folder = new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(installDir));
                foreach (var file in folder.GetFiles("*.log"))
                {
                    try
                    {
                        System.IO.File.Delete(file.FullName);
                        Logger.Instance.Info("Deleted {0}", file.FullName);
                    }
                    catch
                    {
                        Logger.Instance.Info("Could not delete {0}", file.FullName);
                    }
                }
            }
            catch
            {
            }

            Logger.Instance.Info("Finished custom actions on install");
        }


        // Override method called when [Uninstall] fires.
        public override void Uninstall(IDictionary savedState)
        {
            // Values come from the savedState that Install filled, and any key missing from it
            // leaves its property null.
            var customParameters = new CustomParameters( savedState ); 
            var installDir = Context.Parameters["assemblypath"];

            // The log files to delete sit in the install directory, not in the logger's
            // application-data folder.
            var logPath = System.IO.Path.GetDirectoryName(installDir);
            
            Logger.Instance.LogPath = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "QuadaVia\\Phish Alert");
            Logger.Instance.AppLogSource = "CustomActions";
            // Uninstall logs at Info level, whereas Install sets Error.
            Logger.Instance.LogLevel = LoggingLevel.Info;
            Logger.Instance.Initialize();

            Logger.Instance.Info("Custom actions execution starting uninstall... ");


            // As in Install, the settings cache is initialized before the API is called; a failed
            // uninstall notice is only logged.
            PhishalertSettingCache.Instance.Initialize();
            var api = new ApiAccess();
            var web_result = api.ApiCall(ApiAccess.ApiType.AddinUninstalled);
            if (web_result.IsError)
            {
                Logger.Instance.Info("WARNING WARNING WARNING: Uninstall Add-in web call - {0} : {1}", web_result.Message, web_result.Description);
            }

            try
            {
                // The current-user key is deleted first, so an exception there skips the
                // local-machine deletion, and the failure is only logged.
                Registry.CurrentUser.DeleteSubKeyTree(Settings.Default.RegKey);
                Registry.LocalMachine.DeleteSubKeyTree(Settings.Default.RegKey);
            }
            catch
            {
                Logger.Instance.Error("Can't delete registry key {0}", Settings.Default.RegKey);
            }

            try
            {
                Logger.Instance.Info("InstallDir={0}", installDir);

                // This applies the same best-effort log deletion as Install, using the install
                // directory.
                var folder = new System.IO.DirectoryInfo(logPath);
                foreach (var file in folder.GetFiles("*.log"))
                {
                    try
                    {
                        System.IO.File.Delete(file.FullName);
                        Logger.Instance.Info("Deleted {0}", file.FullName);
                    }
                    catch
                    {
                        Logger.Instance.Info("Could not delete {0}", file.FullName);
                    }
                }
            }
            catch
            {
            }

            // Profile roots are found by taking the parent of the running user's profile folder
            // and visiting every sibling directory; for example, C:\Users\name gives C:\Users.
            var userProfile = Environment.GetEnvironmentVariable("UserProfile");
            Logger.Instance.Info("UserProfile={0}", userProfile);

            var dirInfo = new System.IO.DirectoryInfo(userProfile);
            var users = dirInfo.Parent;
            Logger.Instance.Info("users={0}", users.FullName);

            foreach (var user in users.GetDirectories())
            {
                Logger.Instance.Info(user.FullName);
                // In each profile the app's roaming folder is deleted recursively. Its parent
                // folder is then deleted non-recursively, which succeeds only if it is empty. Any
                // failure is ignored.
                var dataPath = System.IO.Path.Combine(user.FullName, "AppData\\Roaming\\QuadaVia\\Phish Alert");
                if (System.IO.Directory.Exists(dataPath))
                {
                    try
                    {
                        Logger.Instance.Info("Deleting dataPath={0}", dataPath);
                        System.IO.Directory.Delete(dataPath, true);

                        dataPath = System.IO.Path.Combine(user.FullName, "AppData\\Roaming\\QuadaVia");
                        System.IO.Directory.Delete(dataPath, false);
                    }
                    catch
                    {
                    }
                }
            }
            
            // The base uninstall runs after all the custom cleanup.
            base.Uninstall( savedState );
        }


        // Helper method to write out a message the user's screen.
        private void PrintMessage(string message, CustomParameters customParameters)
        {
            // Shows three of the parameters as tab-indented key = value lines below the given
            // message.
            MessageBox.Show(
                string.Format("{0}\r\nThe parameters that were recorded during install are:\r\n\r\n\t{1} = {2}\r\n\t{3} = {4}\r\n\t{5} = {6}", 
                message, 
                CustomParameters.Keys.LicenseKey, 
                customParameters.LicenseKey, 
                CustomParameters.Keys.MyOtherCustomParameter,
                customParameters.MyOtherCustomParameter,
                CustomParameters.Keys.LicenseKeyGui,
                customParameters.LicenseKeyGui),                
                "Installer Custom Action Fired!",
                MessageBoxButtons.OK, 
                MessageBoxIcon.Information);
        }


        // Helper method to write out the contents of the Context object.
        private void DumpContext()
        {
            // Builds one tab-indented line per context parameter and shows them all in a single
            // message box.
            var message = new StringBuilder();
            message.Append("Contents of Context.Parameters:\r\n");

            foreach (string key in Context.Parameters.Keys)
            {
                message.AppendFormat("\tKey: {0} = {1}\r\n", key, Context.Parameters[key]);
            }
            MessageBox.Show(message.ToString(), 
                "Contents of the Installer context.", 
                MessageBoxButtons.OK, 
                MessageBoxIcon.Information);
        }


        // Stores the custom parameters in the state saver dictionary so they
        // persist for the later installer steps.
        private void SaveCustomParametersInStateSaverDictionary(IDictionary stateSaver, CustomParameters customParameters)
        {
            // For each of the three parameters an existing entry is overwritten and a missing one
            // is added, so a repeated call does not fail with a duplicate key.
            if (stateSaver.Contains(CustomParameters.Keys.LicenseKey))
            {
                stateSaver[CustomParameters.Keys.LicenseKey] = customParameters.LicenseKey;
            }
            else
            {
                stateSaver.Add(CustomParameters.Keys.LicenseKey, customParameters.LicenseKey);
            }

            if (stateSaver.Contains(CustomParameters.Keys.LicenseKeyGui))
            {
                stateSaver[CustomParameters.Keys.LicenseKeyGui] = customParameters.LicenseKeyGui;
            }
            else
            {
                stateSaver.Add(CustomParameters.Keys.LicenseKeyGui, customParameters.LicenseKeyGui);
            }

            if (stateSaver.Contains(CustomParameters.Keys.MyOtherCustomParameter))
            {
                stateSaver[CustomParameters.Keys.MyOtherCustomParameter] = customParameters.MyOtherCustomParameter;
            }
            else
            {
                stateSaver.Add(CustomParameters.Keys.MyOtherCustomParameter, customParameters.MyOtherCustomParameter);
            }
        }

        /// <summary>
        /// The designer container is disposed only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
