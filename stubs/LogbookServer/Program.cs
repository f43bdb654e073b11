// Stand-in for the logbook web service the app talks to. It serves, on 127.0.0.1, the calls the app
// makes (accounts and tokens, the version document, per-facility data with RTHash and 304,
// documents, condition images, and the app's posts), from Data/seed.json and the files beside it.
// Changes are kept in memory for the run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using TorleMex.Mobile.Model.Audit;
using TorleMex.Mobile.Model.Mapping;
using TorleMex.Mobile.Model.Mobile;
using TorleMex.Mobile.Model.V3.Mobile;
using ActionPlan = TorleMex.Mobile.Model.ActionPlans.ActionPlan;
using ActionPlanDetail = TorleMex.Mobile.Model.V3.ActionPlan.ActionPlanDetail;
using ActionPlanNote = TorleMex.Mobile.Model.ActionPlans.ActionPlanNote;
using ActionPlan_PlanNote = TorleMex.Mobile.Model.ActionPlan.ActionPlan_PlanNote;

namespace LogbookServer
{
    /// <summary>
    /// Main reads --port and --data, then Start hosts one shared LogbookStore and maps the routes
    /// onto it. A login form sets a session cookie, which Account/Authorize trades for a bearer
    /// token; User looks up that token for the guarded routes. The data GETs go through Serve,
    /// which builds the result under store.Sync, serializes it, sends its hash in RTHash, and
    /// answers 304 when the request carried the same hash. PostForm and PostJson bind the posted
    /// model, give 400 when the JSON does not deserialize, and otherwise answer "Success" or 404
    /// depending on the store method's result.
    /// </summary>
    public static class Program
    {
        const string SessionCookie = "LogbookSession";

        /// <summary>
        /// Usage: LogbookServer [--port N] [--data FOLDER]. Listens on http://127.0.0.1:N/ (5080 by
        /// default).
        /// </summary>
        public static void Main(string[] args)
        {
            int port = 5080;
            string data = null;
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--data") data = args[i + 1];
            }
            var app = Start("http://127.0.0.1:" + port, data);
            Console.WriteLine("Logbook stand-in server listening on " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }

        /// <summary>
        /// The seed data folder that ships beside the built server.
        /// </summary>
        public static string DefaultDataFolder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Data"); }
        }

        /// <summary>
        /// Builds and starts the server on url (e.g. "http://127.0.0.1:0" for a free port; read the
        /// real address from app.Urls). dataFolder null means DefaultDataFolder.
        /// </summary>
        public static WebApplication Start(string url, string dataFolder)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            builder.Services.AddSingleton(new LogbookStore(dataFolder ?? DefaultDataFolder));
            var app = builder.Build();
            MapRoutes(app, app.Services.GetRequiredService<LogbookStore>());
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        static void MapRoutes(WebApplication app, LogbookStore store)
        {
            #region Account

            app.MapPost("Account/LogOff", (HttpContext ctx) =>
            {
                store.SignOut(ctx.Request.Cookies[SessionCookie]);
                ctx.Response.Cookies.Delete(SessionCookie);
                return Results.Ok();
            });

            app.MapPost("Account/Login", async (HttpContext ctx) =>
            {
                var form = await Form(ctx);
                var session = store.SignIn(Field(form, "Email"), Field(form, "Password"), Field(form, "Accepted"));
                if (session == null)
                    return Results.StatusCode(401);
                ctx.Response.Cookies.Append(SessionCookie, session, new CookieOptions { HttpOnly = true, Path = "/" });
                return Results.Ok();
            });

            // Answers 200 (not a redirect, which the client would follow) with the token in the
            // Location fragment.
            app.MapGet("Account/Authorize", (HttpContext ctx) =>
            {
                var token = store.NewToken(ctx.Request.Cookies[SessionCookie]);
                if (token == null)
                    return Results.StatusCode(401);
                ctx.Response.Headers.Location = BaseUri(ctx) + "#access_token=" + token + "&token_type=bearer&expires_in=1209600&state=" + ctx.Request.Query["state"];
                return Results.Ok();
            });

            app.MapGet("Account/IsAuthorize", (HttpContext ctx) =>
                User(store, ctx) == null ? Results.StatusCode(401) : Results.Text("Authorized", "text/plain"));

            app.MapPost("Account/ForgotPassword", async (HttpContext ctx) =>
            {
                var form = await Form(ctx);
                return Results.Text(store.FindUser(Field(form, "emailaddress")) != null ? "true" : "false", "text/plain");
            });

            #endregion

            app.MapGet("api/Version/GetVersions", () => Results.Content(LogbookStore.Serialize(store.Data.Versions), "application/json"));

            #region Data routes (body = JSON, RTHash header, 304 when the sent hash matches)

            app.MapGet("api/UserV1/Detail", (HttpContext ctx) => Serve(ctx, store, user => store.Profile(user)));
            app.MapGet("api/ActivityV1/PestActivity", (HttpContext ctx) => ServeFacility(ctx, store, f => f.PestActivity));
            app.MapGet("api/MapV1/DeviceThresholds", (HttpContext ctx) => ServeFacility(ctx, store, f => f.DeviceThresholds));
            app.MapGet("api/AuditV1", (HttpContext ctx) => ServeFacility(ctx, store, f => f.Audits));
            app.MapGet("api/AuditV1/New", (HttpContext ctx) =>
                ServeFacility(ctx, store, f => store.NewAudit(f, QueryGuid(ctx, "auditType"), User(store, ctx))));
            app.MapGet("api/AuditV1/Assessments", (HttpContext ctx) => ServeFacility(ctx, store, f => f.Assessments));
            app.MapGet("api/MaterialV1/Applications", (HttpContext ctx) => ServeFacility(ctx, store, f => f.Applications));
            app.MapGet("api/DeviceConditionV1", (HttpContext ctx) => ServeFacility(ctx, store, f => f.DeviceConditions));
            app.MapGet("api/SiteConditionV1", (HttpContext ctx) => ServeFacility(ctx, store, f => f.SiteConditions));
            app.MapGet("api/ServiceRequestV1", (HttpContext ctx) => ServeFacility(ctx, store, f => f.ServiceRequests));
            app.MapGet("api/ServiceRequestV1/Detail", (HttpContext ctx) =>
                ServeFacility(ctx, store, f => store.ServiceRequestDetail(f, QueryGuid(ctx, "servicerequestId"))));
            app.MapGet("api/ActionPlanV1", (HttpContext ctx) => ServeFacility(ctx, store, f => store.ActionPlans(f)));
            app.MapGet("api/ActionPlanV1/Details", (HttpContext ctx) =>
                Serve(ctx, store, user => store.ActionPlanDetails(QueryGuid(ctx, "actionPlanId"))));
            app.MapGet("api/PestSightingV1", (HttpContext ctx) => ServeFacility(ctx, store, f => f.ClientPestSightings));
            app.MapGet("api/DocumentV1/Program", (HttpContext ctx) => ServeFacility(ctx, store, f => f.ProgramDocuments));
            app.MapGet("api/DocumentV1/Location", (HttpContext ctx) => ServeFacility(ctx, store, f => f.LocationDocuments));
            app.MapGet("api/DocumentV1/Chemical", (HttpContext ctx) => ServeFacility(ctx, store, f => f.ChemicalDocuments));
            app.MapGet("api/DocumentV1/Employee", (HttpContext ctx) => ServeFacility(ctx, store, f => f.EmployeeDocuments));
            // The PDF as a JSON string of base64.
            app.MapGet("api/DocumentV1/Data", (HttpContext ctx) => ServeFacility(ctx, store, f =>
            {
                var file = store.DocumentFile(f, QueryGuid(ctx, "documentId"), ctx.Request.Query["docType"]);
                var path = file == null ? null : store.FilePath("docs", file);
                return path == null ? null : Convert.ToBase64String(File.ReadAllBytes(path));
            }));
            app.MapGet("api/MapV1/DeviceTypes", (HttpContext ctx) => ServeFacility(ctx, store, f => f.DeviceTypes));
            app.MapGet("api/MapV1/Hierarchy", (HttpContext ctx) => ServeFacility(ctx, store, f => store.MapHierarchy(f)));
            app.MapGet("api/MapV1/UnmappedDevices", (HttpContext ctx) => ServeFacility(ctx, store, f => f.UnmappedDevices));
            app.MapGet("api/MapV1/MapHistory", (HttpContext ctx) =>
                Serve(ctx, store, user => store.MapVersion(ctx.Request.Query["historyId"])));
            app.MapGet("api/LocationV1/Search", (HttpContext ctx) => Serve(ctx, store, user => store.Search(
                ctx.Request.Query["name"], ctx.Request.Query["city"], ctx.Request.Query["zip"], ctx.Request.Query["state"], ctx.Request.Query["number"])));

            #endregion

            #region Condition images

            app.MapGet("api/Condition/Images", (HttpContext ctx) =>
            {
                if (User(store, ctx) == null)
                    return Results.StatusCode(401);
                List<ConditionImage> images;
                lock (store.Sync)
                    images = store.ConditionImages(QueryGuid(ctx, "conditionId"), BaseUri(ctx));
                return images == null ? Results.NotFound() : Results.Content(LogbookStore.Serialize(images), "application/json");
            });

            // The Link of a condition image; fetched without a token.
            app.MapGet("files/images/{name}", (string name) =>
            {
                var path = store.FilePath("images", name);
                if (path == null)
                    return Results.NotFound();
                return Results.File(path, name.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? "image/png" : "image/jpeg");
            });

            #endregion

            #region Posts

            app.MapPost("api/DeviceConditionV1", (Delegate)((HttpContext ctx) =>
                PostForm<ConditionComment>(ctx, store, c => store.AddConditionComment(c))));
            app.MapPost("api/ActionPlanV1/CompletePlan", (Delegate)((HttpContext ctx) =>
                PostForm<ActionPlan>(ctx, store, p => store.CompletePlan(p))));
            app.MapPost("api/ActionPlanV1/CompleteItem", (Delegate)((HttpContext ctx) =>
                PostForm<ActionPlanDetail>(ctx, store, d => store.CompleteItem(d))));
            app.MapPost("api/ActionPlanV1/SaveNote", (Delegate)((HttpContext ctx) =>
                PostForm<ActionPlanNote>(ctx, store, n => store.AddItemNote(n))));
            app.MapPost("api/ActionPlanV1/SavePlanNote", (Delegate)((HttpContext ctx) =>
                PostForm<ActionPlan_PlanNote>(ctx, store, n => store.AddPlanNote(n))));

            app.MapPost("api/AuditV1", (Delegate)((HttpContext ctx) => PostJson<AuditWrapper>(ctx, store, a => store.AddAudit(a))));
            app.MapPost("api/PestSightingV1/AddClientSighting", (Delegate)((HttpContext ctx) =>
                PostJson<ClientPestSighting>(ctx, store, s => store.AddSighting(s))));
            app.MapPost("api/MapV1/DeviceLocation", (Delegate)((HttpContext ctx) =>
                PostJson<DeviceLocation>(ctx, store, d => store.SaveDeviceLocation(d))));
            app.MapPost("api/MapV1/SetDeviceThreshold", (Delegate)((HttpContext ctx) =>
                PostJson<DeviceThresholds>(ctx, store, t => store.SetThreshold(t))));
            app.MapPost("api/MapV1/SetDeviceExpirationDate", (Delegate)((HttpContext ctx) =>
                PostJson<MapDevice>(ctx, store, d => store.SetExpiration(d))));
            app.MapPost("api/MapV1/RemoveDeviceFromMap", (Delegate)((HttpContext ctx) =>
                PostJson<MapDevice>(ctx, store, d => store.RemoveFromMap(d))));
            app.MapPost("api/MapV1/MapHistory", (Delegate)((HttpContext ctx) =>
                PostJson<MapHistory>(ctx, store, h => store.AddMapHistory(h) != null)));

            // The app's error log: no token.
            app.MapPost("api/Error", async (HttpContext ctx) =>
            {
                var form = await Form(ctx);
                lock (store.Sync)
                    store.ErrorLog.Add(form.ToDictionary(f => f.Key, f => f.Value));
                return Results.Ok();
            });
            app.MapGet("api/Error", () =>
            {
                lock (store.Sync)
                    return Results.Content(LogbookStore.Serialize(store.ErrorLog), "application/json");
            });

            #endregion
        }

        #region Helpers

        static string BaseUri(HttpContext ctx)
        {
            return ctx.Request.Scheme + "://" + ctx.Request.Host + "/";
        }

        static UserDetail User(LogbookStore store, HttpContext ctx)
        {
            var auth = ctx.Request.Headers.Authorization.ToString();
            if (!auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                return null;
            return store.UserForToken(auth.Substring(7).Trim());
        }

        static Guid QueryGuid(HttpContext ctx, string key)
        {
            Guid id;
            Guid.TryParse(ctx.Request.Query[key], out id);
            return id;
        }

        static async Task<List<KeyValuePair<string, string>>> Form(HttpContext ctx)
        {
            if (!ctx.Request.HasFormContentType)
                return new List<KeyValuePair<string, string>>();
            var form = await ctx.Request.ReadFormAsync();
            return form.Select(f => new KeyValuePair<string, string>(f.Key, f.Value.ToString())).ToList();
        }

        static string Field(List<KeyValuePair<string, string>> form, string key)
        {
            return form.Where(f => string.Equals(f.Key, key, StringComparison.OrdinalIgnoreCase)).Select(f => f.Value).FirstOrDefault();
        }

        /// <summary>
        /// 401 for an unknown token, 404 when build gives null; else the JSON body with its RTHash,
        /// or 304 with no body when the request's RTHash matches.
        /// </summary>
        static IResult Serve(HttpContext ctx, LogbookStore store, Func<UserDetail, object> build)
        {
            var user = User(store, ctx);
            if (user == null)
                return Results.StatusCode(401);
            string body;
            lock (store.Sync)
            {
                var data = build(user);
                if (data == null)
                    return Results.NotFound();
                body = LogbookStore.Serialize(data);
            }
            var hash = LogbookStore.Hash(body);
            ctx.Response.Headers["RTHash"] = hash;
            if (ctx.Request.Headers["RTHash"].ToString() == hash)
                return Results.StatusCode(304);
            return Results.Content(body, "application/json");
        }

        static IResult ServeFacility(HttpContext ctx, LogbookStore store, Func<FacilityData, object> build)
        {
            return Serve(ctx, store, user =>
            {
                var facility = store.Facility(QueryGuid(ctx, "facilityId"));
                return facility == null ? null : build(facility);
            });
        }

        static async Task<IResult> PostForm<T>(HttpContext ctx, LogbookStore store, Func<T, bool> apply) where T : new()
        {
            if (User(store, ctx) == null)
                return Results.StatusCode(401);
            var posted = FormBinder.Bind<T>(await Form(ctx));
            lock (store.Sync)
                return apply(posted) ? Results.Json("Success") : Results.NotFound();
        }

        static async Task<IResult> PostJson<T>(HttpContext ctx, LogbookStore store, Func<T, bool> apply) where T : class
        {
            if (User(store, ctx) == null)
                return Results.StatusCode(401);
            string json;
            using (var reader = new StreamReader(ctx.Request.Body))
                json = await reader.ReadToEndAsync();
            var posted = LogbookStore.Deserialize<T>(json);
            if (posted == null)
                return Results.BadRequest();
            lock (store.Sync)
                return apply(posted) ? Results.Json("Success") : Results.NotFound();
        }

        #endregion
    }
}
