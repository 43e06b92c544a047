/*
 * Lists target application ids with a key mode and machine key XML text.
 */
using System.Collections.Generic;

namespace SolriVex.Admin.Web.Models
{
    public class AuthenticationKeyPostRequest
    {
        public List<string> Ids { get; set; }

        public string Mode { get; set; }

        public string KeyXml { get; set; }
    }
}
