/*
 * End-to-end tests that run the console program against the fixture's stub services and check its
 * exit code and printed text. Exit code 0 means success, 255 an argument or input error caught by
 * the console, and 1 an HTTP error answer from the service. The unsecured tests share one
 * in-memory service through the class fixture, so each test uses its own application names to stay
 * independent of the others and of their order.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SolriVex.Admin.ConsoleApp.Tests
{
    public class LmWebAdminTests : IClassFixture<AdminServiceFixture>
    {
        /// <summary>
        /// Line ends built from NL follow the platform, while several expected strings embed a
        /// literal \r\n instead.
        /// </summary>
        private static readonly string NL = Environment.NewLine;

        private readonly AdminServiceFixture _fixture;

        public LmWebAdminTests(AdminServiceFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Prefixes the service URL and the application section, so callers pass only the action
        /// and its arguments, which follow the fixed ones.
        /// </summary>
        private static (int ExitCode, string Output) ApplicationAt(string serviceUrl, params string[] args)
        {
            return AdminServiceFixture.RunLmWebAdmin(new[] { "-serviceurl", serviceUrl, "-section", "application" }.Concat(args).ToArray());
        }

        /// <summary>
        /// Targets the service that runs without credentials.
        /// </summary>
        private (int ExitCode, string Output) Application(params string[] args)
        {
            return ApplicationAt(_fixture.ServiceUrl, args);
        }

        /// <summary>
        /// Adds an application from package iBench 10.6.4622 and asserts exit code 0. The settings
        /// text is JSON-like, here with unquoted names and single quotes, and defaults to an empty
        /// object.
        /// </summary>
        private void Add(string name, string settings = "{}")
        {
            Assert.Equal(0, Application("-action", "add", "-package", "iBench", "-version", "10.6.4622", "-name", name, "-settings", settings).ExitCode);
        }

        [Fact]
        public void NoArguments_PrintsHeaderAndHint()
        {
            // Without arguments the program exits with 0, not with the 255 used for argument
            // errors.
            var result = AdminServiceFixture.RunLmWebAdmin();

            Assert.Equal(0, result.ExitCode);
            Assert.Contains("*** Web Admin Console ***", result.Output);
            Assert.Contains("No input specified. Run lmwebadmin.exe -? for usage guide.", result.Output);
        }

        [Fact]
        public void QuestionMark_PrintsUsageGuide()
        {
            var result = AdminServiceFixture.RunLmWebAdmin("-?");

            Assert.Equal(0, result.ExitCode);
            Assert.Contains("****** Usage Guide ******", result.Output);
            Assert.Contains("** Action 'addfolderpermission' **", result.Output);
        }

        /// <summary>
        /// Each case omits or misnames one argument. The URL points at port 1, where the fixture
        /// runs nothing, so only the argument checks can give the expected output.
        /// </summary>
        [Theory]
        [InlineData("Must specify section using '-section' argument.", "-serviceurl", "http://127.0.0.1:1")]
        [InlineData("Invalid section 'site' specified.", "-serviceurl", "http://127.0.0.1:1", "-section", "site")]
        [InlineData("Must specify admin service url using '-serviceurl' argument.", "-section", "application", "-action", "list")]
        [InlineData("Must specify an action using '-action' argument to use command section 'application'.", "-serviceurl", "http://127.0.0.1:1", "-section", "application")]
        [InlineData("Invalid action 'rename' for command section 'application'.", "-serviceurl", "http://127.0.0.1:1", "-section", "application", "-action", "rename")]
        public void ArgumentChecks_PrintMessageAndFail(string message, params string[] args)
        {
            var result = AdminServiceFixture.RunLmWebAdmin(args);

            Assert.Equal(255, result.ExitCode);
            Assert.Contains(message, result.Output);
        }

        [Fact]
        public void List_ShowsApplicationsWithSummaryOrFullDetails()
        {
            // Three shapes of settings drive the summary column of -listdetails true. A
            // DatabaseConnection yields its server and catalog (sql01, Prod), an
            // ApplicationServiceUrl yields the URL, and neither yields unknown.
            Add("ListDb", "{ DatabaseConnection: 'Data Source=sql01;Initial Catalog=Prod' }");
            Add("ListUrl", "{ ApplicationServiceUrl: 'http://appserver/api', Other: 'x' }");
            Add("ListNone");

            // A plain list prints name, package and version only; the trailing NL makes sure no
            // summary column follows.
            Assert.Contains("ListDb, iBench, 10.6.4622" + NL, Application("-action", "list").Output);

            string summary = Application("-action", "list", "-listdetails", "true").Output;
            Assert.Contains("ListDb, iBench, 10.6.4622, sql01, Prod" + NL, summary);
            Assert.Contains("ListUrl, iBench, 10.6.4622, http://appserver/api" + NL, summary);
            Assert.Contains("ListNone, iBench, 10.6.4622, unknown" + NL, summary);

            // Full details add one tab-indented Key=Value line per setting after the summary line,
            // in the order the settings were given.
            string full = Application("-action", "list", "-listdetails", "full").Output;
            Assert.Contains("ListUrl, iBench, 10.6.4622, http://appserver/api\r\n\tApplicationServiceUrl=http://appserver/api\r\n\tOther=x" + NL, full);
        }

        [Fact]
        public void Add_AddsApplicationOrRejectsArguments()
        {
            var result = Application("-action", "add", "-package", "iBench", "-version", "10.6.4622", "-name", "AddSsl", "-requiressl", "true", "-alwaysrunning", "false");
            Assert.Equal(0, result.ExitCode);
            Assert.Contains("Added application 'AddSsl'.", result.Output);
            Assert.Contains("AddSsl, iBench, 10.6.4622" + NL, Application("-action", "list").Output);

            // With -package and -version both missing, both are reported together, one per line,
            // and the run fails with 255.
            result = Application("-action", "add", "-name", "AddMissing");
            Assert.Equal(255, result.ExitCode);
            Assert.Contains("Mandatory arguments for adding application missing:" + NL + "Must specify value for argument '-package'." + NL + "Must specify value for argument '-version'.", result.Output);

            // Truncated JSON fails in the console before any request is made, which the later list
            // confirms by not showing AddBadJson.
            result = Application("-action", "add", "-package", "iBench", "-version", "1", "-name", "AddBadJson", "-settings", "{ Setting: ");
            Assert.Equal(255, result.ExitCode);
            Assert.Contains("Invalid format for -settings argument value: ", result.Output);
            Assert.DoesNotContain("AddBadJson", Application("-action", "list").Output);
        }

        [Fact]
        public void UpdateSettings_ReplacesAndAddsSettings()
        {
            Add("UpdateMe", "{ DatabaseConnection: 'Data Source=sql01;Initial Catalog=Prod' }");

            // The update replaces DatabaseConnection by key and appends Extra, so the summary
            // changes to sql02, Test. -requiressl is sent too, but the listing cannot show it.
            var result = Application("-action", "updatesettings", "-name", "UpdateMe", "-requiressl", "true", "-settings", "{ DatabaseConnection: 'Data Source=sql02;Initial Catalog=Test', Extra: 'x' }");

            Assert.Equal(0, result.ExitCode);
            Assert.Contains("Updated settings for application 'UpdateMe'.", result.Output);
            Assert.Contains("UpdateMe, iBench, 10.6.4622, sql02, Test\r\n\tDatabaseConnection=Data Source=sql02;Initial Catalog=Test\r\n\tExtra=x" + NL,
                Application("-action", "list", "-listdetails", "full").Output);
        }

        [Fact]
        public void Upgrade_SetsNewVersion()
        {
            Add("UpgradeMe");

            // Here -version is the new version; list then shows 10.7.1 instead of 10.6.4622.
            var result = Application("-action", "upgrade", "-name", "UpgradeMe", "-version", "10.7.1");

            Assert.Equal(0, result.ExitCode);
            Assert.Contains("Upgraded application 'UpgradeMe'.", result.Output);
            Assert.Contains("UpgradeMe, iBench, 10.7.1" + NL, Application("-action", "list").Output);
        }

        [Fact]
        public void Delete_RemovesApplication()
        {
            Add("DeleteMe");

            var result = Application("-action", "delete", "-name", "DeleteMe");

            Assert.Equal(0, result.ExitCode);
            Assert.Contains("Deleted application 'DeleteMe'.", result.Output);
            Assert.DoesNotContain("DeleteMe", Application("-action", "list").Output);
        }

        [Fact]
        public void SetAuthKey_AppliesModesToEachNamedApplication()
        {
            Add("KeyA");
            Add("KeyB");

            // -name takes a comma-separated list, and "KeyA, KeyB" with a space must resolve to
            // both applications, or the stub's NotFound would give exit 1. The capitalised mode
            // Auto is accepted because the stub lowercases the mode.
            var result = Application("-action", "setauthkey", "-name", "KeyA, KeyB", "-mode", "Auto");
            Assert.Equal(0, result.ExitCode);
            Assert.Contains("Updated auth key for applications 'KeyA, KeyB'.", result.Output);

            result = Application("-action", "setauthkey", "-name", "KeyA", "-mode", "Manual", "-authkey", "<machineKey validationKey=\"123\" decryptionKey=\"ABC\" validation=\"SHA1\" />");
            Assert.Equal(0, result.ExitCode);

            // Manual mode without -authkey is rejected by the console itself with 255, not by the
            // service.
            result = Application("-action", "setauthkey", "-name", "KeyA", "-mode", "Manual");
            Assert.Equal(255, result.ExitCode);
            Assert.Contains("For manual auth key mode, authentication key must be specified using -authkey argument.", result.Output);
        }

        [Fact]
        public void AddFolderPermission_GrantsFolderToAppPool()
        {
            Add("FolderApp");
            // The stub checks Directory.Exists on its own machine, so using the temp folder works
            // only because service and test share one machine.
            string folder = Path.GetTempPath();

            var result = Application("-action", "addfolderpermission", "-name", "FolderApp", "-folder", folder);

            Assert.Equal(0, result.ExitCode);
            // The expected AppPool name is the application name, because the stub sets AppPoolName
            // to the name given on add.
            Assert.Contains(string.Format("Added permission for AppPool 'FolderApp' to folder '{0}'", folder), result.Output);

            // A missing folder gives the stub's 400 and an unknown application its 404. Both are
            // service errors, so the exit code is 1.
            result = Application("-action", "addfolderpermission", "-name", "FolderApp", "-folder", Path.Combine(folder, "missing-folder"));
            Assert.Equal(1, result.ExitCode);
            Assert.Contains("HTTP error response: BadRequest", result.Output);

            result = Application("-action", "addfolderpermission", "-name", "NoSuchApp", "-folder", folder);
            Assert.Equal(1, result.ExitCode);
            Assert.Contains("HTTP error response: NotFound", result.Output);
        }

        [Fact]
        public void Credentials_AreNeededByASecuredService()
        {
            string[] credentials = { "-username", AdminServiceFixture.Username, "-password", AdminServiceFixture.Password };

            // Without credentials the secured service answers 401, and the console exits with 1.
            var result = ApplicationAt(_fixture.SecuredServiceUrl, "-action", "list");
            Assert.Equal(1, result.ExitCode);
            Assert.Contains("HTTP error response: Unauthorized", result.Output);

            // With the same credentials, add and list succeed; the application exists only in the
            // secured service and never shows in the other service's listings.
            Assert.Equal(0, ApplicationAt(_fixture.SecuredServiceUrl, new[] { "-action", "add", "-package", "iBench", "-version", "1", "-name", "Secured" }.Concat(credentials).ToArray()).ExitCode);
            result = ApplicationAt(_fixture.SecuredServiceUrl, new[] { "-action", "list" }.Concat(credentials).ToArray());
            Assert.Equal(0, result.ExitCode);
            Assert.Contains("Secured, iBench, 1" + NL, result.Output);
        }

        [Fact]
        public void ServiceError_IsReportedWithIndentedJsonBody()
        {
            Add("Taken");

            // The stub matches names case-insensitively, so 'taken' clashes with 'Taken' and gives
            // 409. The JSON error body is expected back re-indented with two spaces.
            var result = Application("-action", "add", "-package", "iBench", "-version", "1", "-name", "taken");

            Assert.Equal(1, result.ExitCode);
            Assert.Contains("HTTP error response: Conflict Conflict\r\nContent:\r\n{" + NL + "  \"Message\": \"An application named 'taken' already exists.\"" + NL + "}", result.Output);
        }

        [Fact]
        public void FormatContent_IndentsOnlyValidJson()
        {
            // FormatContent indents the body only when the content type is JSON and the text
            // parses; truncated JSON and text/plain bodies come back unchanged.
            Assert.Equal("{" + NL + "  \"a\": 1" + NL + "}", HttpResponseExceptionWithErrorDetails.FormatContent("{\"a\":1}", "application/json"));
            Assert.Equal("{\"a\":", HttpResponseExceptionWithErrorDetails.FormatContent("{\"a\":", "application/json"));
            Assert.Equal("{\"a\":1}", HttpResponseExceptionWithErrorDetails.FormatContent("{\"a\":1}", "text/plain"));
        }
    }
}
