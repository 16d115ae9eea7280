// Stand-in for the game's web back end: its state, kept as JSON files in the data folder
// (clients.json, users.json, workouts.json, mails.json, strava_uploads.json, settings.json).
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Backend
{
    public static class Store
    {
        // The game's own version (NavigationMenuPrincipal.CheckVersion), so no update panel shows.
        public const string DefaultVersion = "6.1";
        public const string DefaultComment = "Welcome to the race!";

        internal static readonly object Gate = new object();
        static readonly JsonSerializerOptions Indented = new JsonSerializerOptions { WriteIndented = true };

        // Gives a client account, found by mail, what no HTTP request can: the PRO version and a year
        // of PRO subscription.
        public static void GrantPro(string dataDir, string mail)
        {
            lock (Gate)
            {
                JsonArray accounts = Load(dataDir, "clients");
                JsonObject account = Find(accounts, "mail", mail);
                if (account == null)
                    throw new ArgumentException("No account " + mail);
                long inAYear = DateTimeOffset.UtcNow.AddDays(365).ToUnixTimeSeconds();
                account["pro_version"] = true;
                account["p_r_o_version_subscription_validity"] = inAYear;
                Save(dataDir, "clients", accounts);
            }
        }

        internal static JsonArray Load(string dataDir, string name)
        {
            string path = Path.Combine(dataDir, name + ".json");
            return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsArray() : new JsonArray();
        }

        internal static void Save(string dataDir, string name, JsonNode node)
        {
            Directory.CreateDirectory(dataDir);
            string path = Path.Combine(dataDir, name + ".json");
            File.WriteAllText(path + ".tmp", node.ToJsonString(Indented));
            File.Move(path + ".tmp", path, true);
        }

        // settings.json: {"version": ..., "comment": ...}, written with the defaults the first time.
        internal static JsonObject Settings(string dataDir)
        {
            lock (Gate)
            {
                string path = Path.Combine(dataDir, "settings.json");
                if (!File.Exists(path))
                    Save(dataDir, "settings", new JsonObject { ["version"] = DefaultVersion, ["comment"] = DefaultComment });
                return JsonNode.Parse(File.ReadAllText(path)).AsObject();
            }
        }

        internal static JsonObject Find(JsonArray list, string field, string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            return list.OfType<JsonObject>().FirstOrDefault(o => string.Equals((string)o[field], value, StringComparison.OrdinalIgnoreCase));
        }

        internal static int NextId(JsonArray list)
        {
            return list.OfType<JsonObject>().Select(o => (int)o["id"]).DefaultIfEmpty(0).Max() + 1;
        }

        internal static string Hash(string pass)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(pass ?? "")));
        }

        internal static string NewToken()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
        }
    }
}
