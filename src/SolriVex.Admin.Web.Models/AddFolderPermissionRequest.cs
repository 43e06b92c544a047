/*
 * Request naming an application, its app pool and a folder path.
 */
namespace SolriVex.Admin.Web.Models
{
    public class AddFolderPermissionRequest
    {
        public string AppName { get; set; }

        public string AppPoolName { get; set; }

        public string Folder { get; set; }
    }
}
