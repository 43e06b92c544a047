// Stand-in for the SolriVex Web Admin service, which installs and configures web applications on a Windows web server
// and can't be had here. It answers the console's calls under api/applications/ with applications kept in memory,
// prints a line for each change it makes, and demands HTTP Basic credentials when started with --username and --password.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SolriVex.Admin.Common;
using SolriVex.Admin.Web.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace SolriVex.Admin.Stubs.AdminService
{
    public class Program
    {
        private class App
        {
            public WebAppInfo Info;
            public bool RequireSsl;
            public bool AlwaysRunning;
            public string MachineKey;
            public List<string> PermittedFolders = new List<string>();
        }

        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
            var web = builder.Build();

            string username = builder.Configuration["username"];
            string password = builder.Configuration["password"];
            var apps = new Dictionary<string, App>(StringComparer.OrdinalIgnoreCase);
            var gate = new SemaphoreSlim(1);

            IResult Error(int statusCode, string message) => Results.Json(new { Message = message }, statusCode: statusCode);

            IResult NotFound(IEnumerable<string> names)
            {
                string unknown = names.FirstOrDefault(name => !apps.ContainsKey(name));
                return unknown == null ? null : Error(404, string.Format("No application named '{0}'.", unknown));
            }

            string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));
            web.Use(async (context, next) =>
            {
                if (username != null && context.Request.Headers.Authorization != expected)
                {
                    context.Response.StatusCode = 401;
                    context.Response.Headers.WWWAuthenticate = "Basic realm=\"SolriVex Web Admin\"";
                    await context.Response.WriteAsJsonAsync(new { Message = "Authorization has been denied for this request." });
                    return;
                }

                await gate.WaitAsync();
                try
                {
                    await next(context);
                }
                finally
                {
                    gate.Release();
                }
            });

            web.MapGet("api/applications/details", () => apps.Values.Select(app => app.Info).ToList());

            web.MapGet("api/applications/details/{name}", (string name) =>
                NotFound(new[] { name }) ?? Results.Ok(apps[name].Info));

            web.MapPost("api/applications/details", (ApplicationsPostRequest request) =>
            {
                if (apps.ContainsKey(request.AppName))
                {
                    return Error(409, string.Format("An application named '{0}' already exists.", request.AppName));
                }

                apps[request.AppName] = new App
                {
                    Info = new WebAppInfo
                    {
                        Name = request.AppName,
                        Application = request.AppPackageName,
                        SolriVexAppVersion = request.AppPackageVersion,
                        AppPoolName = request.AppName,
                        AppConfigEntries = request.AppConfigEntries ?? new List<ConfigSetting>()
                    },
                    RequireSsl = request.RequireSsl,
                    AlwaysRunning = request.AlwaysRunning
                };
                Console.WriteLine("Added application '{0}': {1} {2}, RequireSsl {3}, AlwaysRunning {4}",
                    request.AppName, request.AppPackageName, request.AppPackageVersion, request.RequireSsl, request.AlwaysRunning);
                return Results.Ok();
            });

            web.MapPut("api/applications/details/{name}", (string name, ApplicationsUpdateRequest request) =>
            {
                IResult error = NotFound(new[] { name });
                if (error != null) return error;

                App app = apps[name];
                if (request.RequireSsl.HasValue)
                {
                    app.RequireSsl = request.RequireSsl.Value;
                    Console.WriteLine("Set RequireSsl of '{0}' to {1}", app.Info.Name, app.RequireSsl);
                }
                if (request.AlwaysRunning.HasValue)
                {
                    app.AlwaysRunning = request.AlwaysRunning.Value;
                    Console.WriteLine("Set AlwaysRunning of '{0}' to {1}", app.Info.Name, app.AlwaysRunning);
                }
                foreach (ConfigSetting setting in request.AppConfigEntries ?? new List<ConfigSetting>())
                {
                    int index = app.Info.AppConfigEntries.FindIndex(s => s.Key == setting.Key);
                    if (index < 0) app.Info.AppConfigEntries.Add(setting);
                    else app.Info.AppConfigEntries[index] = setting;
                    Console.WriteLine("Set setting {0} of '{1}' to '{2}'", setting.Key, app.Info.Name, setting.Value);
                }
                return Results.Ok();
            });

            web.MapPost("api/applications/upgrade", (UpgradeApplicationRequest request) =>
            {
                IResult error = NotFound(request.ApplicationsToUpgrade);
                if (error != null) return error;

                foreach (string name in request.ApplicationsToUpgrade)
                {
                    apps[name].Info.SolriVexAppVersion = request.NewVersion;
                    Console.WriteLine("Upgraded application '{0}' to {1}", apps[name].Info.Name, request.NewVersion);
                }
                return Results.Ok();
            });

            web.MapPost("api/applications/delete", ([FromBody] List<string> names) =>
            {
                IResult error = NotFound(names);
                if (error != null) return error;

                foreach (string name in names)
                {
                    apps.Remove(name);
                    Console.WriteLine("Deleted application '{0}'", name);
                }
                return Results.Ok();
            });

            web.MapPost("api/applications/AuthenticationKey", (AuthenticationKeyPostRequest request) =>
            {
                IResult error = NotFound(request.Ids);
                if (error != null) return error;

                string key;
                switch (request.Mode.ToLowerInvariant())
                {
                    case "auto":
                        key = string.Format("<machineKey validationKey=\"{0}\" decryptionKey=\"{1}\" validation=\"SHA1\" />",
                            Convert.ToHexString(RandomNumberGenerator.GetBytes(64)), Convert.ToHexString(RandomNumberGenerator.GetBytes(24)));
                        break;
                    case "manual":
                        key = request.KeyXml;
                        break;
                    case "none":
                        key = null;
                        break;
                    default:
                        return Error(400, string.Format("Unknown authentication key mode '{0}'.", request.Mode));
                }

                foreach (string id in request.Ids)
                {
                    apps[id].MachineKey = key;
                    Console.WriteLine("Authentication key of '{0}': {1}", apps[id].Info.Name, key ?? "none");
                }
                return Results.Ok();
            });

            web.MapPost("api/applications/AddFolderPermission", (AddFolderPermissionRequest request) =>
            {
                IResult error = NotFound(new[] { request.AppName });
                if (error != null) return error;
                if (!Directory.Exists(request.Folder))
                {
                    return Error(400, string.Format("Folder '{0}' does not exist on this machine.", request.Folder));
                }

                apps[request.AppName].PermittedFolders.Add(request.Folder);
                Console.WriteLine("Granted AppPool '{0}' access to folder '{1}'", request.AppPoolName, request.Folder);
                return Results.Ok();
            });

            web.Run();
        }
    }
}
