/*
 * Update body whose nullable switches can be left unset, beside a list of settings to apply.
 */
using SolriVex.Admin.Common;
using System.Collections.Generic;

namespace SolriVex.Admin.Web.Models
{
    public class ApplicationsUpdateRequest
    {
        public bool? RequireSsl { get; set; }

        public bool? AlwaysRunning { get; set; }

        public List<ConfigSetting> AppConfigEntries { get; set; }
    }
}
