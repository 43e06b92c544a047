/*
 * Command-line client for a web administration service. Main parses '-key value' pairs, checks the
 * section and the service URL, and stores the URL and credentials in static fields. It then
 * dispatches through two lookup tables, section first and action second. Most handlers check their
 * own required arguments, build a request, send it with a fresh HttpClient from GetServiceClient,
 * block on the result and report error responses through EnsureSuccessStatusOrReportDetails.
 * Exceptions that reach Main are printed and mapped to ExceptionRaised, while argument errors
 * found inside handlers end the process directly with Environment.Exit.
 */
using SolriVex.Admin.Common;
using SolriVex.Admin.Web.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace SolriVex.Admin.ConsoleApp
{
    class Program
    {
        /// <summary>
        /// Maps lowercase section names to handlers. Main lowercases the -section value before
        /// lookup, so keys here must stay lowercase. Each handler receives the full parsed argument
        /// dictionary.
        /// </summary>
        private static Dictionary<string, Action<Dictionary<string, string>>> _commandSections = new Dictionary<string, Action<Dictionary<string, string>>>
        {
            { "application", SectionApplication }
        };
        
        /// <summary>
        /// Action table for the 'application' section. SectionApplication looks it up with the
        /// lowercased -action value, so keys must be lowercase.
        /// </summary>
        private static Dictionary<string, Action<Dictionary<string, string>>> _actionsForApplicationSection = new Dictionary<string, Action<Dictionary<string, string>>>
        {
            { "list", ApplicationList },
            { "add", ApplicationAdd },
            { "updatesettings", ApplicationUpdateSettings },
            { "upgrade", ApplicationUpgrade},
            { "delete", ApplicationDelete },
            { "setauthkey", ApplicationSetAuthKey },
            { "addfolderpermission", ApplicationAddFolderPermission }
        };

        /// <summary>
        /// These fields are set in Main before dispatch and read by GetServiceClient. They stay
        /// null unless supplied, and the credentials are only used when both are non-blank.
        /// </summary>
        private static string _username = null;
        private static string _password = null;
        /// <summary>
        /// After Main runs, this value always ends with '/'.
        /// </summary>
        private static string _serviceUrl;
        
        static int Main(string[] args)
        {
            // ORs TLS 1.2 into the enabled protocols instead of replacing them, so protocols that
            // were already enabled stay available.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            if (args.Length == 0)
            {
                PrintHeader();
                Console.WriteLine();
                Console.WriteLine("No input specified. Run lmwebadmin.exe -? for usage guide.");
                return (int)ExitCodes.NoError;
            }

            // '-?' is recognised only when it is the first argument.
            if (args[0].Equals("-?"))
            {
                PrintHeader();
                PrintUsage();
                return (int)ExitCodes.NoError;
            }

            Dictionary<string, string> inputArgs = new Dictionary<string, string>();

            // Pairs each option with the token after it. For example, '-Section Application
            // -action list' gives {-section: Application, -action: list}. Keys are lowercased and
            // values are kept as typed. An option followed by another option, a trailing option,
            // or a stray value is skipped. A repeated option makes Add throw, and that happens
            // outside the try below.
            for (int i = 0; i < args.Length; ++i)
            {
                if (args[i].StartsWith("-") && i < args.Length - 1 && !args[i + 1].StartsWith("-"))
                {
                    inputArgs.Add(args[i].ToLower(), args[i + 1]);
                    ++i;
                }
            }

            // All presence errors are collected before returning, so every missing or invalid
            // option is reported in one run.
            var argPresenceError = false;
            if (!inputArgs.ContainsKey("-section"))
            {
                Console.WriteLine("Must specify section using '-section' argument.");
                argPresenceError = true;
            }
            else if (!_commandSections.ContainsKey(inputArgs["-section"].ToLower()))
            {
                Console.WriteLine("Invalid section '{0}' specified.", inputArgs["-section"]);
                argPresenceError = true;
            }

            if (!inputArgs.ContainsKey("-serviceurl"))
            {
                Console.WriteLine("Must specify admin service url using '-serviceurl' argument.");
                argPresenceError = true;
            }

            if (argPresenceError)
            {
                return (int)ExitCodes.InvalidInputArgs;
            }

            _serviceUrl = inputArgs["-serviceurl"];
            if (!_serviceUrl.EndsWith("/"))
            {
                _serviceUrl += "/";
            }

            if (inputArgs.ContainsKey("-username")) _username = inputArgs["-username"];
            if (inputArgs.ContainsKey("-password")) _password = inputArgs["-password"];

            // Handlers block on .Result, so transport failures arrive as AggregateException and
            // HTTP errors as HttpResponseExceptionWithErrorDetails; both are printed in full here.
            // A handler that calls Environment.Exit ends the process without reaching either
            // return.
            try
            {
                _commandSections[inputArgs["-section"].ToLower()].Invoke(inputArgs);
                return (int) ExitCodes.NoError;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return (int) ExitCodes.ExceptionRaised;
            }
        }

        /// <summary>
        /// Prints a fixed banner followed by the executing assembly's version, cut to three
        /// components (major.minor.build).
        /// </summary>
        private static void PrintHeader()
        {
            Console.WriteLine("        _                    __  __           _            ");
            Console.WriteLine("       | |                  |  \\/  |         | |           ");
            Console.WriteLine("       | |     __ ___      _| \\  / | __ _ ___| |_ ___ _ __ ");
            Console.WriteLine("       | |    / _` \\ \\ /\\ / / |\\/| |/ _` / __| __/ _ \\ '__|");
            Console.WriteLine("       | |___| (_| |\\ V  V /| |  | | (_| \\__ \\ ||  __/ |   ");
            Console.WriteLine("       |______\\__,_| \\_/\\_/ |_|  |_|\\__,_|___/\\__\\___|_|   ");
            Console.WriteLine("                    *** Web Admin Console ***              ");
            Console.WriteLine("                    ******* v{0} ****** ", Assembly.GetExecutingAssembly().GetName().Version.ToString(3));
        }

        /// <summary>
        /// This help text is written out by hand and is not derived from the action tables, so
        /// changes to the actions have to be mirrored here.
        /// </summary>
        private static void PrintUsage()
        {
            Console.WriteLine("                    ****** Usage Guide ******              ");
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine("The admin console tool operates on the basis of sections, actions, and arguments. Any call to the tool must include the service url (for the admin service to communicate with), the 'section' to operate on, the 'action' to perform in that section, and any additional arguments required for that action.");
            Console.WriteLine();
            Console.WriteLine("For example, this command:");
            Console.WriteLine();
            Console.WriteLine("lmwebadmin.exe -serviceurl http://localhost/SolriVexWebAdmin -section application -action upgrade -name \"MySolriVexWebApp\" -version \"10.6.4622\"");
            Console.WriteLine();
            Console.WriteLine("Will operate on the 'application' section, and perform an 'upgrade' action on the service url running at http://localhost/lmadminservice");
            Console.WriteLine("It will upgrade the application 'MySolriVexWebApp' to version 10.6.4622");
            Console.WriteLine();
            Console.WriteLine("*** Username and Password ***");
            Console.WriteLine("Depending on the serviceurl specified, a username and password may be required for authentication. Specify these using the -username and -password arguments.");
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine("***********************************");
            Console.WriteLine("****** Section 'application' ******");
            Console.WriteLine("***********************************");
            Console.WriteLine();
            Console.WriteLine("*******************");
            Console.WriteLine("** Action 'list' **");
            Console.WriteLine("*******************");
            Console.WriteLine("List all applications");
            Console.WriteLine();
            Console.WriteLine("Add -listdetails true/full to show summary/full settings");
            Console.WriteLine();
            Console.WriteLine("******************");
            Console.WriteLine("** Action 'add' **");
            Console.WriteLine("******************");
            Console.WriteLine("Add a new application");
            Console.WriteLine("Arguments:");
            Console.WriteLine("-package - The name of the package to use for the application, e.g. 'iBench'.");
            Console.WriteLine("-version - The Version of package to add, e.g. '10.6.4622'.");
            Console.WriteLine("-name - The name for the application, e.g. 'iBenchProduction'.");
            Console.WriteLine("-requiressl - Optional. true or false to indicate whether application requires SSL connection.");
            Console.WriteLine("-alwaysrunning - Optional. true or false to indicate whether application will be configured in 'Always Running' mode.");
            Console.WriteLine("-settings - Optional. A 'JSON' formatted string of application settings. e.g. { SettingA: 'abcd', SettingB: 'true' }.");
            Console.WriteLine();
            Console.WriteLine("*****************************");
            Console.WriteLine("** Action 'updatesettings' **");
            Console.WriteLine("*****************************");
            Console.WriteLine("Update settings for an application");
            Console.WriteLine("Arguments:");
            Console.WriteLine("-name - The name of the application to update settings for.");
            Console.WriteLine("-requiressl - Optional. true or false to indicate whether application requires SSL connection.");
            Console.WriteLine("-alwaysrunning - Optional. true or false to indicate whether application will be configured in 'Always Running' mode.");
            Console.WriteLine("-settings - Optional. A 'JSON' formatted string of application settings. e.g. { SettingA: 'abcd', SettingB: 'true' }.");
            Console.WriteLine();
            Console.WriteLine("**********************");
            Console.WriteLine("** Action 'upgrade' **");
            Console.WriteLine("**********************");
            Console.WriteLine("Upgrade the version for an application");
            Console.WriteLine("Arguments:");
            Console.WriteLine("-name - The name of the application to be upgraded.");
            Console.WriteLine("-version - The version to upgrade to.");
            Console.WriteLine();
            Console.WriteLine("*********************");
            Console.WriteLine("** Action 'delete' **");
            Console.WriteLine("*********************");
            Console.WriteLine("Delete an application");
            Console.WriteLine("Arguments:");
            Console.WriteLine("-name - The name of the application to be deleted.");
            Console.WriteLine();
            Console.WriteLine("*************************");
            Console.WriteLine("** Action 'setauthkey' **");
            Console.WriteLine("*************************");
            Console.WriteLine("Set authentication key for one or more applications");
            Console.WriteLine("Arguments:");
            Console.WriteLine("-name - Comma separated list of applications to apply authentication key to. e.g. \"MyApp1, My App 2\"");
            Console.WriteLine("-mode - Choice of Auto, None or Manual - Auto will generate a new authentication key and apply it to all specified applications. Manual must include specification of -authkey argument.");
            Console.WriteLine("-authkey - Required only if mode is 'Manual' - XML for authentication key, e.g. <machineKey validationKey=\"123\" decryptionKey=\"ABC\" validation=\"SHA1\" />");
            Console.WriteLine();
            Console.WriteLine("**********************************");
            Console.WriteLine("** Action 'addfolderpermission' **");
            Console.WriteLine("**********************************");
            Console.WriteLine("Add folder permission for the specified application. This is most useful for configuring DMS folder permissions.");
            Console.WriteLine("Arguments:");
            Console.WriteLine("-name - The name of the application to be granted permission.");
            Console.WriteLine("-folder - The folder for the application to be granted permission to.");
            Console.WriteLine();
        }

        /// <summary>
        /// Builds a new client for each call, and the caller's using block disposes it together
        /// with its handler. Explicit credentials are used only when both username and password are
        /// non-blank. Otherwise the process's default Windows credentials are sent, with
        /// PreAuthenticate on and automatic client-certificate selection.
        /// </summary>
        private static HttpClient GetServiceClient()
        {
            HttpClientHandler handler = new HttpClientHandler();
            if (!string.IsNullOrWhiteSpace(_username) && !string.IsNullOrWhiteSpace(_password))
            {
                handler.Credentials = new NetworkCredential(_username, _password);
            }
            else
            {
                handler.UseDefaultCredentials = true;
                handler.PreAuthenticate = true;
                handler.ClientCertificateOptions = ClientCertificateOption.Automatic;
            }
            return new HttpClient(handler) { BaseAddress = new Uri(_serviceUrl) };
        }

        /// <summary>
        /// Second dispatch stage: it checks -action and invokes the matching handler. Either error
        /// exits the process immediately with InvalidInputArgs, so the return after Exit is never
        /// reached.
        /// </summary>
        private static void SectionApplication(Dictionary<string,string> args)
        {
            if (!args.ContainsKey("-action"))
            {
                Console.WriteLine("Must specify an action using '-action' argument to use command section 'application'.");
                Environment.Exit((int)ExitCodes.InvalidInputArgs);
                return;
            }

            if (!_actionsForApplicationSection.ContainsKey(args["-action"].ToLower()))
            {
                Console.WriteLine("Invalid action '{0}' for command section 'application'.", args["-action"]);
                Environment.Exit((int)ExitCodes.InvalidInputArgs);
                return;
            }

            _actionsForApplicationSection[args["-action"].ToLower()](args);
        }

        /// <summary>
        /// GETs every application with its settings and prints one line per application, ordered by
        /// name. Each line reads 'Name, Application, Version', followed by the optional suffix from
        /// ApplicationListDetails.
        /// </summary>
        private static void ApplicationList(Dictionary<string, string> args)
        {
            using (var client = GetServiceClient())
            {
                HttpResponseMessage response = client.GetAsync("api/applications/details").Result;
                response.EnsureSuccessStatusOrReportDetails();
                List<WebAppInfo> apps = response.Content.ReadAsAsync<List<WebAppInfo>>().Result;
                foreach (var app in apps.OrderBy(a => a.Name))
                {
                    Console.WriteLine("{0}, {1}, {2}{3}", app.Name, app.Application, app.SolriVexAppVersion, ApplicationListDetails(args, app.AppConfigEntries));
                }
            }
        }

        /// <summary>
        /// Returns null when -listdetails is absent, and string formatting renders null as nothing.
        /// Any other value gives the summary, and 'full' (in any case) also adds every setting. The
        /// summary uses a non-empty ApplicationServiceUrl first, then the server and database from
        /// DatabaseConnection, and otherwise 'unknown'. For example, 'Data Source=sql01;Initial
        /// Catalog=AppDb' gives ', sql01, AppDb'.
        /// </summary>
        private static string ApplicationListDetails(Dictionary<string, string> args, List<ConfigSetting> configSettings)
        {
            string listDetails;
            if (!args.TryGetValue("-listdetails", out listDetails)) return null;

            string details = ", ";

            // SingleOrDefault throws if a key appears more than once, and that exception reaches
            // Main.
            var serviceUrlSetting = configSettings.SingleOrDefault(cs => cs.Key == "ApplicationServiceUrl");
            var serviceUrl = serviceUrlSetting?.Value;
            if (!string.IsNullOrEmpty(serviceUrl))
            {
                details += serviceUrl;
            }
            else
            {
                var dbConnectionSetting = configSettings.SingleOrDefault(cs => cs.Key == "DatabaseConnection");
                var dbConnection = dbConnectionSetting?.Value;
                if (dbConnection != null)
                {
                    // SqlConnectionStringBuilder throws on a malformed connection string, which
                    // ends the listing and reaches Main.
                    var sb = new SqlConnectionStringBuilder(dbConnection);
                    details += sb.DataSource + ", " + sb.InitialCatalog;
                }
                else
                {
                    details += "unknown";
                }
            }

            if (string.Equals(listDetails, "full", StringComparison.InvariantCultureIgnoreCase))
            {
                foreach (var setting in configSettings)
                {
                    // Each setting goes on its own tab-indented line below the application's
                    // summary line.
                    details += "\r\n\t" + setting.Key + "=" + setting.Value;
                }
            }

            return details;
        }

        /// <summary>
        /// Converts the -settings JSON object into ConfigSetting entries, reading keys and values
        /// as strings and passing the fixed arguments false and 'string'. For example, "{ A: 'x',
        /// B: 'y' }" gives two entries. The result is an empty list when -settings is absent.
        /// Invalid JSON prints the parser's message and exits with InvalidInputArgs.
        /// </summary>
        private static List<ConfigSetting> GetConfigSettings(Dictionary<string, string> args)
        {
            List<ConfigSetting> configSettings = new List<ConfigSetting>();
            if (args.ContainsKey("-settings"))
            {
                Dictionary<string, string> settings = null;
                try
                {
                    settings = JsonConvert.DeserializeObject<Dictionary<string, string>>(args["-settings"]);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Invalid format for -settings argument value: " + ex.Message);
                    // Environment.Exit does not return, so a parse failure never reaches the
                    // Select below.
                    Environment.Exit((int)ExitCodes.InvalidInputArgs);
                }

                configSettings = settings.Select(s => new ConfigSetting(s.Key, s.Value, false, "string")).ToList();
            }

            return configSettings;
        }

        /// <summary>
        /// Requires -package, -version and -name. Because GetConfigSettings returns an empty list
        /// by default, an add always sends AppConfigEntries.
        /// </summary>
        private static void ApplicationAdd(Dictionary<string, string> args)
        {
            CheckForMandatoryArguments("Mandatory arguments for adding application missing:", args, "-package", "-version", "-name");
            
            ApplicationsPostRequest request = new ApplicationsPostRequest
            {
                AppName = args["-name"],
                AppPackageName = args["-package"],
                AppPackageVersion = args["-version"],
                AppConfigEntries = GetConfigSettings(args)
            };
            
            // bool.Parse accepts only 'true' or 'false', in any case; other text throws
            // FormatException, which reaches Main. An absent flag leaves the request's default in
            // place.
            if (args.ContainsKey("-requiressl")) request.RequireSsl = bool.Parse(args["-requiressl"]);
            if (args.ContainsKey("-alwaysrunning")) request.AlwaysRunning = bool.Parse(args["-alwaysrunning"]);

            using (var client = GetServiceClient())
            {
                // POSTs to the same route that the list action reads with GET. Success prints a
                // confirmation, and an error response throws with the service's error details.
                var response = client.PostAsJsonAsync("api/applications/details", request).Result;
                response.EnsureSuccessStatusOrReportDetails();
                Console.WriteLine("Added application '{0}'.", args["-name"]);
            }
        }

        /// <summary>
        /// Sends only what was supplied: unlike ApplicationAdd, AppConfigEntries stays unset
        /// without -settings. The flags follow the same bool.Parse rules. The application name
        /// travels in the URL path, not in the request body.
        /// </summary>
        private static void ApplicationUpdateSettings(Dictionary<string, string> args)
        {
            CheckForMandatoryArguments("Mandatory arguments for updating application settings missing:", args, "-name");

            ApplicationsUpdateRequest request = new ApplicationsUpdateRequest();
            if (args.ContainsKey("-settings"))
            {
                request.AppConfigEntries = GetConfigSettings(args);
            }
            if (args.ContainsKey("-requiressl")) request.RequireSsl = bool.Parse(args["-requiressl"]);
            if (args.ContainsKey("-alwaysrunning")) request.AlwaysRunning = bool.Parse(args["-alwaysrunning"]);

            using (var client = GetServiceClient())
            {
                var response = client.PutAsJsonAsync(
                    string.Format("api/applications/details/{0}", args["-name"]),
                    request).Result;
                response.EnsureSuccessStatusOrReportDetails();

                Console.WriteLine("Updated settings for application '{0}'.", args["-name"]);
            }
        }


        /// <summary>
        /// The upgrade endpoint takes a list of names, and this action always sends exactly one.
        /// </summary>
        private static void ApplicationUpgrade(Dictionary<string, string> args)
        {
            CheckForMandatoryArguments("Mandatory arguments for upgrading application missing:", args, "-version", "-name");

            var upgradeRequest = new UpgradeApplicationRequest
            {
                ApplicationsToUpgrade = new List<string>() { args["-name"] },
                NewVersion = args["-version"]
            };

            using (var client = GetServiceClient())
            {
                var response = client.PostAsJsonAsync(
                    "api/applications/upgrade",
                    upgradeRequest).Result;
                response.EnsureSuccessStatusOrReportDetails();

                Console.WriteLine("Upgraded application '{0}'.", args["-name"]);
            }
        }

        /// <summary>
        /// Deletion is a POST of a one-element list of names, not an HTTP DELETE.
        /// </summary>
        private static void ApplicationDelete(Dictionary<string, string> args)
        {
            CheckForMandatoryArguments("Mandatory arguments for deleting application missing:", args, "-name");

            using (var client = GetServiceClient())
            {
                var response = client.PostAsJsonAsync("api/applications/delete", new List<string> {args["-name"]}).Result;
                response.EnsureSuccessStatusOrReportDetails();
                Console.WriteLine("Deleted application '{0}'.", args["-name"]);
            }
        }

        /// <summary>
        /// Checks that manual mode comes with -authkey, then posts one request covering every named
        /// application. The mode is matched case-insensitively here but sent to the service exactly
        /// as typed. KeyXml is an empty string unless the mode is manual.
        /// </summary>
        private static void ApplicationSetAuthKey(Dictionary<string, string> args)
        {
            CheckForMandatoryArguments("Mandatory arguments for setting authentication key missing:", args, "-name", "-mode");

            if (args["-mode"].Equals("manual", StringComparison.OrdinalIgnoreCase) && !args.ContainsKey("-authkey"))
            {
                Console.WriteLine("For manual auth key mode, authentication key must be specified using -authkey argument.");
                Environment.Exit((int)ExitCodes.InvalidInputArgs);
            }

            // Splits the comma-separated list and trims each name, so 'MyApp1, My App 2' gives
            // ['MyApp1', 'My App 2']. Consecutive commas produce no entry.
            List<string> names = args["-name"].Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries)
                                                .Select(i => i.Trim())
                                                .ToList();

            var request = new AuthenticationKeyPostRequest
            {
                Ids = names,
                Mode = args["-mode"],
                KeyXml = args["-mode"].Equals("manual", StringComparison.OrdinalIgnoreCase) ? 
                            args["-authkey"] : 
                            string.Empty
            };

            using (var client = GetServiceClient())
            {
                var response = client.PostAsJsonAsync("api/applications/AuthenticationKey", request).Result;
                response.EnsureSuccessStatusOrReportDetails();
                Console.WriteLine("Updated auth key for applications '{0}'.", args["-name"]);
            }
        }

        /// <summary>
        /// Makes two calls. The first GETs the application details to learn its app-pool name, and
        /// the second asks the service to grant that pool access to the folder.
        /// </summary>
        private static void ApplicationAddFolderPermission(Dictionary<string, string> args)
        {
            CheckForMandatoryArguments("Mandatory arguments for adding folder permission missing:", args, "-name", "-folder");

            using (var client = GetServiceClient())
            {
                var response = client.GetAsync("api/applications/details/" + args["-name"]).Result;
                // AppPoolName comes from this response. The GET sits outside the try, so a timeout
                // here reaches Main as ExceptionRaised instead of producing the Timeout code.
                var app = response.Content.ReadAsAsync<WebAppInfo>().Result;

                try
                {
                    var permResponse =
                        client.PostAsJsonAsync("api/applications/AddFolderPermission", new AddFolderPermissionRequest
                            {
                                AppName = args["-name"],
                                AppPoolName = app.AppPoolName,
                                Folder = args["-folder"]
                            })
                            .Result;
                    // A non-success status throws HttpResponseExceptionWithErrorDetails. The
                    // AggregateException catch below does not match it, so it propagates to Main.
                    if (permResponse.IsSuccessStatusCode)
                    {
                        Console.WriteLine("Added permission for AppPool '{0}' to folder '{1}'", app.AppPoolName,
                            args["-folder"]);
                    }
                    else
                    {
                        permResponse.EnsureSuccessStatusOrReportDetails();
                    }
                }
                catch (AggregateException wex)
                {
                    // timeout registered as nested TaskCanceledException
                    if (wex.InnerException.GetBaseException() is TaskCanceledException)
                    {
                        Console.WriteLine();
                        Console.WriteLine("The AddFolderPermission action failed due to a timeout. This may occur " +
                                            "when the folder contains a lot of files. In this instance it is " +
                                            "recommended that folder permissions be set directly on the server.");

                        // Exit code 2 marks a timeout as distinct from other failures, which Main
                        // reports as 1.
                        Environment.Exit((int)ExitCodes.Timeout);
                    }
                    else
                    {
                        // Any other failure is rethrown unchanged for Main to print.
                        throw;
                    }
                }   
            }
        }

        /// <summary>
        /// Checks every required key before exiting and prints headerText once, above the first
        /// missing key. Keys must be lowercase to match the parser. For example, an add with only
        /// -name prints the header, then lines for '-package' and '-version', and exits with
        /// InvalidInputArgs.
        /// </summary>
        private static void CheckForMandatoryArguments(string headerText, Dictionary<string, string> inputArgs, params string[] mandatoryArgs)
        {
            bool success = true;
            foreach (string arg in mandatoryArgs)
            {
                if (!inputArgs.ContainsKey(arg))
                {
                    if (!string.IsNullOrWhiteSpace(headerText))
                    {
                        Console.WriteLine(headerText);
                        // Clearing headerText keeps the header from repeating for later missing
                        // keys.
                        headerText = string.Empty;
                    }
                    
                    Console.WriteLine("Must specify value for argument '{0}'.", arg);
                    success = false;
                }
            }

            if (!success) Environment.Exit((int)ExitCodes.InvalidInputArgs);
        }
    }

    /// <summary>
    /// Exit codes returned by Main or passed to Environment.Exit. Invalid input uses a negative
    /// value, keeping it apart from exceptions (1) and timeouts (2).
    /// </summary>
    internal enum ExitCodes
    {
        NoError = 0,
        InvalidInputArgs = -1,
        ExceptionRaised = 1,
        Timeout = 2,
    }
}
