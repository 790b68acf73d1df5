/*
 * Sends add-in lifecycle and phishing-report events to a web API and wraps each outcome in a
 * WebResult. ApiCall gathers machine details (the OS caption from WMI, OS version, architecture,
 * locale, Outlook version and machine GUID) and a license key read from the registry. It picks an
 * endpoint path from settings by event type and posts everything as form-encoded fields. A
 * successful JSON reply is passed to DecodeData, which binds it to a typed model for the event
 * types that return data, while an error reply is read as an ApiErrorList. A missing license key
 * or an unknown event type throws, and request failures come back as an error result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Management;
using Microsoft.Win32;
using System.Globalization;
using System.Web;

namespace MelreRa
{
    class ApiAccess
    {
        /// <summary>
        /// Each value selects one settings-held endpoint path in ApiCall; only PhishForwardTo and
        /// AddinInitialized get a typed reply from DecodeData.
        /// </summary>
        public enum ApiType { AddinInstalled, AddinUninstalled, AddinInitialized, PhishReported, PhishForwardTo};
        private const string WEB_METHOD_POST = "POST";
        private const string WEB_METHOD_GET = "GET";
        private const string WEB_METHOD_PUT = "PUT";

        /// <summary>
        /// Reads the LicenseKey value under the settings-named HKLM subkey, trying the 64-bit
        /// registry view first and the 32-bit view only when that gives nothing, so the key is
        /// found whichever view holds it. Returns null when neither view has the subkey or value,
        /// and ApiCall turns that into an exception.
        /// </summary>
        private string GetLicenseKey()
        {
            string subKey = Properties.Settings.Default.RegKey;
            string key = "LicenseKey";

            object licenseKeyObj = null;

            RegistryKey key64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            key64 = key64.OpenSubKey(subKey);
            if (key64 != null)
            {
                licenseKeyObj = key64.GetValue(key);
                key64.Close();
            }

            if (licenseKeyObj == null)
            {
                RegistryKey key32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                key32 = key32.OpenSubKey(subKey);
                if (key32 != null)
                {
                    licenseKeyObj = key32.GetValue(key);
                    key32.Close();
                }
            }
            // Registry values can be of non-string types, so the value is turned into text before
            // it is returned.
            if (licenseKeyObj != null) licenseKeyObj = licenseKeyObj.ToString();
            return licenseKeyObj != null ? licenseKeyObj.ToString() : null;

        }

        public ApiAccess()
        {
            // The protocol setting is process-wide, so creating an ApiAccess forces TLS 1.2 for
            // later ServicePointManager-based HTTPS connections in this process, not just for
            // these calls.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
        }

        public WebResult ApiCall(ApiType apiType, Dictionary<string, object> parameters = null)
        {
            string licenseKey = null;
            Logger.Instance.Info("ApiCall: Api call called: {0}", apiType.ToString()); 

            string addin_version = typeof(AddinModule).Assembly.GetName().Version.ToString();
            string os_name = GetOsFriendlyName();
            string os_ver = Environment.OSVersion.ToString();
            string os_architecture = Environment.Is64BitOperatingSystem ? "x64" : "x32";
            string outlook_ver = OutlookHelper.GetOutlookVersion();
            string os_locale = CultureInfo.CurrentCulture.Name;
            string machine_guid = GetMachineGuid();


            // The result starts marked as an error and is cleared only after a parsed success, so
            // every other path, including caught exceptions, returns IsError true.
            var resultData = new WebResult(true);

            licenseKey = GetLicenseKey();           

            // This throw, like the one for an unknown ApiType, happens outside the request's try
            // block, so it reaches the caller instead of becoming an error WebResult.
            if (licenseKey == null) { throw new ApplicationException("License key not found in registry!"); }

            using (var client = new HttpClient())
            {
                Uri api_url = new Uri(Properties.Settings.Default.ApiBaseUrl);
                // A non-empty Testurl setting overrides the configured base URL; if it is not a
                // valid absolute URI the Uri constructor throws, and the configured base is used
                // instead.
                if (!string.IsNullOrEmpty(PhishalertSettingCache.Instance.PhishalertSettings.Testurl))
                {
                    try
                    {
                        api_url = new Uri(PhishalertSettingCache.Instance.PhishalertSettings.Testurl);
                    }
                    catch
                    {
                        api_url = new Uri(Properties.Settings.Default.ApiBaseUrl);
                    }
                }
                Logger.Instance.Info("uri: {0}", api_url.AbsolutePath);
                string web_method = WEB_METHOD_POST;
                string api_path = "";
                switch (apiType)
                {
                    case ApiType.AddinInstalled:
                        api_path = Properties.Settings.Default.ApiAddinInstalledPath;
                        web_method = WEB_METHOD_POST;
                        break;
                    case ApiType.AddinUninstalled:
                        api_path = Properties.Settings.Default.ApiAddinUninstalledPath;
                        web_method = WEB_METHOD_POST;
                        break;
                    case ApiType.AddinInitialized:
                        api_path = Properties.Settings.Default.ApiAddinInitialized;
                        web_method = WEB_METHOD_POST;
                        break;
                    case ApiType.PhishReported:
                        api_path = Properties.Settings.Default.ApiPhishReportedPath;
                        web_method = WEB_METHOD_POST;
                        break;
                    case ApiType.PhishForwardTo:
                        api_path = Properties.Settings.Default.ApiPhishForwardedToPath;
                        web_method = WEB_METHOD_POST;
                        break;
                    default:
                        throw new ApplicationException("Api Type not valid!");
                }
                Logger.Instance.Info("ApiCall: api_path: {0} web_method: {1}", api_path, web_method);
                // Relative resolution follows URI rules: with a base path that ends in a slash,
                // such as /api/, the api_path is appended after that segment, but with /api and no
                // slash the api segment is replaced by api_path.
                var uri = new Uri(api_url, api_path);
                // The POST below sends to an empty relative path, so the request goes to this full
                // endpoint address.
                client.BaseAddress = uri;

                Logger.Instance.Info(uri.AbsoluteUri);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                // These standard fields are sent with every call, and auth_token carries the
                // license key.
                Dictionary<string, string> d = new Dictionary<string, string>();
                d.Add("addin_version", addin_version);
                d.Add("auth_token", licenseKey);
                d.Add("os_name", os_name);
                d.Add("os_version", os_ver);
                d.Add("os_architecture", os_architecture);
                d.Add("os_locale", os_locale);
                d.Add("outlook_version", outlook_ver);
                d.Add("machine_guid", machine_guid); 




                // Caller parameters are added as strings; a null value makes ToString throw, so it
                // is sent as the literal text null.
                if (parameters != null)
                {
                    foreach (string key in parameters.Keys)
                    {
                        try
                        {
                            d.Add(key, parameters[key].ToString());
                        }
                        catch
                        {
                            d.Add(key, "null");
                        }
                    }
                }

                
                var content = new FormUrlEncodedContent(d);
                // This copy of the form body is for logging only, with the auth_token value masked
                // as ***, and it is written to the log only in debug mode.
                string paramString = string.Join("&", d.Select(kvp => string.Format("{0}={1}", HttpUtility.UrlEncode(kvp.Key), kvp.Key == "auth_token" ? "***" : HttpUtility.UrlEncode(kvp.Value))).ToArray());
                if (PhishalertSettingCache.Instance.PhishalertSettings.isDebug)
                {
                    Logger.Instance.Info("ApiCall: parameters: {0}", paramString);
                }
                HttpResponseMessage response = null;
                try
                {
                    switch (web_method)
                    {
                        case WEB_METHOD_GET:
                            {
                                string paramStringGET = "?" + string.Join("&", d.Select(kvp => string.Format("{0}={1}", HttpUtility.UrlEncode(kvp.Key), HttpUtility.UrlEncode(kvp.Value))).ToArray());
                                uri = new Uri(uri, paramStringGET);
                                response = client.GetAsync(uri).Result;
                                break;
                            }
                        case WEB_METHOD_POST:
                            {
                                // Blocking on Result makes ApiCall synchronous, so the calling
                                // thread waits for the response.
                                response =  client.PostAsync("", content).Result;
                                break;
                            }
                        default:
                            break;
                    }
                    //***Read result content
                    string resultContent = response.Content.ReadAsStringAsync().Result;

                    if (response.IsSuccessStatusCode)
                    {
                        // The body is parsed generically and re-serialized so DecodeData can bind
                        // it to a typed model; IsError is cleared only once that has worked.
                        var jsonObj = JsonConvert.DeserializeObject(resultContent);
                        resultData.Message = "Success";
                        resultData.Data = DecodeData(jsonObj.ToString(), apiType);
                        resultData.IsError = false;
                        if (PhishalertSettingCache.Instance.PhishalertSettings.isDebug)
                        {
                            Logger.Instance.Info("ApiCall: success! {0}, {1}", resultData.ToString(), jsonObj.ToString());
                        }
                        else
                        {
                            Logger.Instance.Info("ApiCall: success! Please enable debugmode to see more.");
                        }

                    }

                    else
                    {
                        // Error replies are expected to hold an errors array. The message of its
                        // first entry becomes the result message, while the HTTP status and reason
                        // phrase fill Status and Description.
                        var jsonObj = JsonConvert.DeserializeObject<ApiErrorList>(resultContent);
                        resultData.Message = jsonObj.Errors[0].Message;
                        resultData.Status = response.StatusCode.ToString();
                        resultData.Description = response.ReasonPhrase;
                        Logger.Instance.Error("ApiCall: error! {0}, {1}", resultData.ToString(), jsonObj.ToString());

                    }
                }
                catch (Exception e)
                {
                    // Any exception from sending, reading or parsing lands here, so a malformed
                    // reply is reported with the same message as a network failure, with the
                    // exception text in Description.
                    resultData.Message = "Cannot connect to server.";
                    resultData.Description = e.Message;
                    Logger.Instance.Error(string.Format("Error thrown at {0} \nError Message: {1} \nStackTrace: {2} \nDetailedNotes: {3}",
                    e.Source.ToString(), e.Message, e.StackTrace, e.ToString()));

                }
            }
            Logger.Instance.Debug("ApiCall: end of function, returning result: {0}", resultData.ToString());
            return resultData;
        }

        /// <summary>
        /// Queries WMI for the Caption of the first Win32_OperatingSystem instance, returning
        /// Unknown when there is none or when the query throws.
        /// </summary>
        private string GetOsFriendlyName()
        {
            try
            {
                var name = (from x in new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem")
                            .Get().OfType<ManagementObject>()
                            select x.GetPropertyValue("Caption")).FirstOrDefault();

                return name != null ? name.ToString() : "Unknown";
            }
            catch (Exception)
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// Reads MachineGuid through the process's default registry view and, if the value is
        /// missing, retries through the explicit 64-bit view, which covers a 32-bit process whose
        /// default view does not show it. Returns null when the Cryptography key cannot be opened.
        /// </summary>
        private string GetMachineGuid()
        {
            
            // The most reliable way to get the Machine GUID is through the Windows Registry
            var hklm = Registry.LocalMachine;
            const string key64 = @"SOFTWARE\Microsoft\Cryptography";
            var subKey = hklm.OpenSubKey(key64);
            const string name = @"MachineGuid";
            string retVal = null;
            
            if (subKey != null)
            {
                object s = subKey.GetValue(name);
                if (s == null)
                {
                    RegistryKey key32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    key32 = key32.OpenSubKey(key64);
                    if (key32 != null)
                    {
                        s = key32.GetValue(name);
                        key32.Close();
                    }

                }
                if (s != null)
                {
                    retVal = s.ToString();
                }
                subKey.Close();


            }
            return retVal;

        }

        /// <summary>
        /// Binds the re-serialized JSON to the model that matches the call type: forwarding
        /// settings for PhishForwardTo, add-in data for AddinInitialized, and null for every other
        /// type.
        /// </summary>
        private object DecodeData(string data, ApiType apiType)
        {
            switch (apiType)
            {
                case ApiType.PhishForwardTo:
                    return JsonConvert.DeserializeObject<ForwardInfo>(data);
                case ApiType.AddinInitialized:
                    return JsonConvert.DeserializeObject<PhishalertData>(data);
                default:
                    break;
            }
            return null;
        }
    }

}
