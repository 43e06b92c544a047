/*
 * Names the applications to move together to one new version.
 */
using System.Collections.Generic;

namespace SolriVex.Admin.Web.Models
{
    public class UpgradeApplicationRequest
    {
        public List<string> ApplicationsToUpgrade { get; set; }

        public string NewVersion { get; set; }
    }
}
