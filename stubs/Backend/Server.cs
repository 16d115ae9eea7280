// Stand-in for the game's web back end: one HTTP server on 127.0.0.1 that answers for every host
// the game calls (the engine stand-in sends https://HOST/PATH here with Host: HOST kept).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Backend
{
    public sealed class Server : IDisposable
    {
        // The key the game encrypts its uploads with (DataBaseManager, PlayerInGameManager).
        public const string EncryptionKey = "YOUR_ENCRYPTION_KEY";

        // What each upload may change in a user's record.
        static readonly string[] SettingsFields = { "coins_number", "bombs_number", "frog_unlocked", "pig_unlocked", "horse_unlocked", "strava_token", "ai_speed", "hr_strap_type", "hr_strap_active", "strava_upload_active", "send_f_i_t_per_mail", "ftp", "nb_gems" };
        static readonly string[] StatsFields = { "fitness_level", "frog_unlocked", "pig_unlocked", "horse_unlocked", "total_distance", "cycling_distance", "time_played", "bombs_number", "coins_number" };
        static readonly string[] Secrets = { "pass_sha256", "auth_token" };

        readonly WebApplication app;
        public int Port { get; }
        public string DataDir { get; }

        Server(WebApplication app, int port, string dataDir)
        {
            this.app = app;
            Port = port;
            DataDir = dataDir;
        }

        // Starts the server on 127.0.0.1:port (0 picks a free port, see Port) with its data in dataDir.
        public static Server Start(int port, string dataDir)
        {
            dataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(dataDir);
            Store.Settings(dataDir);
            WebApplicationBuilder builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
            builder.WebHost.UseKestrelCore().ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
            WebApplication app = builder.Build();
            app.Run(context => Handle(context, dataDir));
            app.StartAsync().GetAwaiter().GetResult();
            string address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new Server(app, new Uri(address).Port, dataDir);
        }

        // Blocks until Ctrl+C or SIGTERM (used by Program).
        internal void WaitForShutdown()
        {
            app.WaitForShutdown();
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
        }

        static async Task Handle(HttpContext context, string dataDir)
        {
            HttpRequest request = context.Request;
            string route = request.Method + " " + request.Host.Host.ToLowerInvariant() + request.Path.Value;
            try
            {
                switch (route)
                {
                    case "GET tordalor.example/api/clients": await LogIn(context, dataDir, "clients", "mail"); return;
                    case "POST tordalor.example/api/clients": await Create(context, dataDir, "clients", "mail"); return;
                    case "GET api.example/api/users": await LogIn(context, dataDir, "users", "pseudo"); return;
                    case "POST api.example/api/users": await Create(context, dataDir, "users", "pseudo"); return;
                    case "PUT api.example/api/users": await UpdateUser(context, dataDir, SettingsFields, false); return;
                    case "PUT workouts.example/api/users": await UpdateUser(context, dataDir, StatsFields, true); return;
                    case "POST workouts.example/api/workouts": await UploadWorkout(context, dataDir); return;
                    case "GET fitness-game.example/Arcade_Fitness_Version.txt": await Text(context, 200, (string)Store.Settings(dataDir)["version"]); return;
                    case "GET comments.example/commentaire-Arcade-Fitness": await Text(context, 200, (string)Store.Settings(dataDir)["comment"]); return;
                    case "POST mail.example/send": await SendMail(context, dataDir); return;
                    case "POST strava.example/api/v3/uploads": await StravaUpload(context, dataDir); return;
                }
                if (request.Method == "GET" && route.StartsWith("GET tordalor.example/api/clientsimages/"))
                {
                    await ClientImage(context, dataDir, request.Path.Value.Substring("/api/clientsimages/".Length));
                    return;
                }
                await Message(context, 404, "Not found: " + route);
            }
            catch (Exception e) when (e is System.Text.Json.JsonException || e is FormatException || e is InvalidOperationException || e is InvalidDataException)
            {
                await Message(context, 400, "Bad request: " + e.Message);
            }
        }

        // GET ?mail= (clients) or ?pseudo= (users) with the password, or the token that a log-in gave,
        // as Basic credentials in the Authorization header: the account, and its token in that header.
        // A user asked for without credentials only says whether the pseudo exists.
        static async Task LogIn(HttpContext context, string dataDir, string list, string keyField)
        {
            string name = context.Request.Query[keyField];
            string authorization = context.Request.Headers.Authorization;
            JsonObject account;
            lock (Store.Gate)
                account = Store.Find(Store.Load(dataDir, list), keyField, name);
            if (account == null)
            {
                await Message(context, 404, "Unknown account " + name);
                return;
            }
            if (list == "users" && string.IsNullOrEmpty(authorization))
            {
                await Json(context, 200, new JsonObject { ["pseudo"] = (string)account["pseudo"] });
                return;
            }
            string credentials = authorization != null && authorization.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))) : "";
            string pass = credentials.Substring(credentials.IndexOf(':') + 1);
            if (pass != "Bearer " + (string)account["auth_token"] && Store.Hash(pass) != (string)account["pass_sha256"])
            {
                await Message(context, 401, "Wrong password");
                return;
            }
            context.Response.Headers["Authorization"] = "Bearer " + (string)account["auth_token"];
            await Json(context, 200, Public(account));
        }

        // POST a JSONClient / JSONPlayerComplet: a new account with no licence, PRO or pass.
        static async Task Create(HttpContext context, string dataDir, string list, string keyField)
        {
            JsonObject account = await ReadJson(context);
            string name = (string)account[keyField];
            string pass = (string)account["pass"];
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrEmpty(pass))
            {
                await Message(context, 400, keyField + " and pass are required");
                return;
            }
            lock (Store.Gate)
            {
                JsonArray accounts = Store.Load(dataDir, list);
                if (Store.Find(accounts, keyField, name) != null)
                {
                    account = null;
                }
                else
                {
                    account.Remove("pass");
                    account.Remove("token");
                    account["id"] = Store.NextId(accounts);
                    account["full_licence"] = false;
                    account["pro_version"] = false;
                    account["jason"] = false;
                    account["multiplayer_validity_pass"] = 0;
                    account["p_r_o_version_subscription_validity"] = 0;
                    account["pass_sha256"] = Store.Hash(pass);
                    account["auth_token"] = Store.NewToken();
                    accounts.Add(account);
                    Store.Save(dataDir, list, accounts);
                    account = Public(account);
                }
            }
            if (account == null)
                await Message(context, 409, "The " + keyField + " " + name + " is already used");
            else
                await Json(context, 201, account);
        }

        // PUT {encrypted_data, length} with the user's token: the given fields go into the user's
        // record; a race's nb_points (stats upload) are added to the user's points.
        static async Task UpdateUser(HttpContext context, string dataDir, string[] fields, bool addPoints)
        {
            JsonObject data = Decrypt(await ReadJson(context));
            if (data == null)
            {
                await Message(context, 400, "Cannot decrypt data");
                return;
            }
            JsonObject user;
            lock (Store.Gate)
            {
                JsonArray users = Store.Load(dataDir, "users");
                user = Store.Find(users, "auth_token", Token(context));
                if (user != null)
                {
                    foreach (string field in fields)
                        if (data.ContainsKey(field))
                            user[field] = data[field]?.DeepClone();
                    if (addPoints && data["nb_points"] != null)
                        user["nb_points"] = ((int?)user["nb_points"] ?? 0) + (int)data["nb_points"];
                    Store.Save(dataDir, "users", users);
                    user = Public(user);
                }
            }
            if (user == null)
                await Message(context, 401, "Not logged in");
            else
                await Json(context, 200, user);
        }

        // POST {encrypted_data, length} of a JSONWorkout with the user's token: kept in workouts.json.
        static async Task UploadWorkout(HttpContext context, string dataDir)
        {
            JsonObject data = Decrypt(await ReadJson(context));
            if (data == null)
            {
                await Message(context, 400, "Cannot decrypt data");
                return;
            }
            int id = 0;
            lock (Store.Gate)
            {
                JsonObject user = Store.Find(Store.Load(dataDir, "users"), "auth_token", Token(context));
                if (user != null)
                {
                    JsonArray workouts = Store.Load(dataDir, "workouts");
                    id = Store.NextId(workouts);
                    workouts.Add(new JsonObject { ["id"] = id, ["user_id"] = (int)user["id"], ["received"] = DateTime.UtcNow.ToString("o"), ["workout"] = data });
                    Store.Save(dataDir, "workouts", workouts);
                }
            }
            if (id == 0)
                await Message(context, 401, "Not logged in");
            else
                await Json(context, 201, new JsonObject { ["id"] = id });
        }

        // GET /api/clientsimages/N with a client's token: the file clientsimages/CLIENTID/N.png (or .jpg) of the data folder.
        static async Task ClientImage(HttpContext context, string dataDir, string number)
        {
            JsonObject client;
            lock (Store.Gate)
                client = Store.Find(Store.Load(dataDir, "clients"), "auth_token", Token(context));
            if (client == null)
            {
                await Message(context, 401, "Not logged in");
                return;
            }
            if (!int.TryParse(number, out int n))
            {
                await Message(context, 404, "No image " + number);
                return;
            }
            string folder = Path.Combine(dataDir, "clientsimages", ((int)client["id"]).ToString());
            foreach (string type in new[] { "png", "jpg" })
            {
                string path = Path.Combine(folder, n + "." + type);
                if (File.Exists(path))
                {
                    context.Response.ContentType = "image/" + (type == "jpg" ? "jpeg" : type);
                    await context.Response.Body.WriteAsync(await File.ReadAllBytesAsync(path));
                    return;
                }
            }
            await Message(context, 404, "No image " + n);
        }

        // POST multipart "to" + "file" (what StravaMailService mails): kept in mails.json and mails/.
        static async Task SendMail(HttpContext context, string dataDir)
        {
            IFormCollection form = await context.Request.ReadFormAsync();
            IFormFile file = form.Files["file"];
            string to = form["to"];
            if (string.IsNullOrWhiteSpace(to) || file == null)
            {
                await Message(context, 400, "to and file are required");
                return;
            }
            await Keep(dataDir, "mails", file, new JsonObject { ["to"] = to });
            await Json(context, 200, new JsonObject { ["message"] = "sent" });
        }

        // POST multipart "file", "data_type", "name" (Strava's upload API): kept in strava_uploads.json and strava_uploads/.
        static async Task StravaUpload(HttpContext context, string dataDir)
        {
            IFormCollection form = await context.Request.ReadFormAsync();
            IFormFile file = form.Files["file"];
            // Any non-empty data_type is accepted here, unlike Strava's upload endpoint, which
            // takes only its listed file types (fit, tcx, gpx and their .gz forms).
            if (file == null || string.IsNullOrEmpty(form["data_type"]))
            {
                await Message(context, 400, "file and data_type are required");
                return;
            }
            // The Authorization header is only stored as given, so a missing or unknown token
            // still uploads, unlike Strava, which answers 401 without a valid bearer token.
            int id = await Keep(dataDir, "strava_uploads", file, new JsonObject
            {
                ["data_type"] = (string)form["data_type"],
                ["name"] = (string)form["name"],
                ["authorization"] = (string)context.Request.Headers["Authorization"]
            });
            // The reply carries only id and status, while Strava's upload response also has
            // id_str, external_id, error and activity_id.
            await Json(context, 201, new JsonObject { ["id"] = id, ["status"] = "Your activity is being processed." });
        }

        static async Task<int> Keep(string dataDir, string list, IFormFile file, JsonObject record)
        {
            MemoryStream content = new MemoryStream();
            await file.CopyToAsync(content);
            lock (Store.Gate)
            {
                JsonArray records = Store.Load(dataDir, list);
                int id = Store.NextId(records);
                string fileName = id + "-" + Path.GetFileName(file.FileName ?? "file");
                Directory.CreateDirectory(Path.Combine(dataDir, list));
                File.WriteAllBytes(Path.Combine(dataDir, list, fileName), content.ToArray());
                record["id"] = id;
                record["received"] = DateTime.UtcNow.ToString("o");
                record["file"] = Path.Combine(list, fileName);
                record["size"] = content.Length;
                records.Add(record);
                Store.Save(dataDir, list, records);
                return id;
            }
        }

        static JsonObject Decrypt(JsonObject body)
        {
            string text = easy.Crypto.decrypt(Convert.FromBase64String((string)body["encrypted_data"] ?? ""), EncryptionKey);
            return text == null ? null : JsonNode.Parse(text) as JsonObject;
        }

        static string Token(HttpContext context)
        {
            string header = context.Request.Headers["Authorization"];
            if (header != null && header.StartsWith("Bearer "))
                return header.Substring(7);
            return null;
        }

        // The record as sent back: without secrets or null fields.
        static JsonObject Public(JsonObject account)
        {
            JsonObject copy = new JsonObject();
            foreach (var field in account)
                if (field.Value != null && !Secrets.Contains(field.Key))
                    copy[field.Key] = field.Value.DeepClone();
            return copy;
        }

        static async Task<JsonObject> ReadJson(HttpContext context)
        {
            string body = await new StreamReader(context.Request.Body, Encoding.UTF8).ReadToEndAsync();
            return JsonNode.Parse(body).AsObject();
        }

        static Task Message(HttpContext context, int status, string message)
        {
            return Json(context, status, new JsonObject { ["message"] = message });
        }

        static Task Json(HttpContext context, int status, JsonObject body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            return context.Response.WriteAsync(body.ToJsonString());
        }

        static Task Text(HttpContext context, int status, string text)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            return context.Response.WriteAsync(text ?? "");
        }
    }
}
