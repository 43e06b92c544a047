/*
 * Details returned for an application: name, package, package version, app pool name and
 * configuration entries.
 */
using SolriVex.Admin.Common;
using System.Collections.Generic;

namespace SolriVex.Admin.Web.Models
{
    public class WebAppInfo
    {
        public string Name { get; set; }

        public string Application { get; set; }

        public string SolriVexAppVersion { get; set; }

        public string AppPoolName { get; set; }

        public List<ConfigSetting> AppConfigEntries { get; set; }
    }
}
