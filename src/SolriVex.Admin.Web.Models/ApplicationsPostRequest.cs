/*
 * Body that creates an application from a package name and version, with SSL and always-running
 * switches and starting settings.
 */
using SolriVex.Admin.Common;
using System.Collections.Generic;

namespace SolriVex.Admin.Web.Models
{
    public class ApplicationsPostRequest
    {
        public string AppName { get; set; }

        public string AppPackageName { get; set; }

        public string AppPackageVersion { get; set; }

        public bool RequireSsl { get; set; }

        public bool AlwaysRunning { get; set; }

        public List<ConfigSetting> AppConfigEntries { get; set; }
    }
}
