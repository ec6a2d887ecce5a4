// Stand-in for the organisation's web service (`/thirdpartyrest?…`), which can't be had here: logs
// users in, lists organisations, units and people and keeps uploaded fingerprint templates, all
// from and into a JSON data file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebService
{
    public sealed class Server : IDisposable
    {
        static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(12);

        readonly string dataFile;
        readonly HttpListener listener = new HttpListener();
        readonly object gate = new object();
        readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        Data data;
        bool disposed;

        public Server(int port, string dataFile)
        {
            this.dataFile = dataFile;
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public void Start()
        {
            data = JsonConvert.DeserializeObject<Data>(File.ReadAllText(dataFile)) ?? new Data();
            listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "WebService" }.Start();
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            listener.Close();
        }

        void Listen()
        {
            while (!disposed)
            {
                try
                {
                    var context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
                catch (Exception) when (disposed || !listener.IsListening)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                }
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string word = request.Url.Query.TrimStart('?').Split('&')[0];
            int status;
            object reply;
            try
            {
                (status, reply) = Route(request, word);
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is ArgumentException
                                      || e is InvalidCastException || e is OverflowException)
            {
                (status, reply) = (400, new { error = "bad request body: " + e.Message });
            }
            catch (Exception e)
            {
                (status, reply) = (500, new { error = e.Message });
            }
            Console.WriteLine("{0} {1} {2}", request.HttpMethod, word.Length > 0 ? word : request.Url.AbsolutePath, status);

            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away; nothing to tell it.
            }
        }

        (int, object) Route(HttpListenerRequest request, string word)
        {
            Func<JObject, (int, object)> action;
            switch (word)
            {
                case "login": action = Login; break;
                case "orglist": action = OrgList; break;
                case "unitlist": action = UnitList; break;
                case "unitpersonlist": action = UnitPersonList; break;
                case "updbiodata": action = UpdBioData; break;
                default: action = null; break;
            }
            if (action == null || request.HttpMethod != "POST"
                || !string.Equals(request.Url.AbsolutePath.TrimEnd('/'), "/thirdpartyrest", StringComparison.OrdinalIgnoreCase))
            {
                return (404, new { error = "not found" });
            }

            JObject body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = JObject.Parse(reader.ReadToEnd());
            }
            lock (gate)
            {
                return action(body);
            }
        }

        (int, object) Login(JObject body)
        {
            string name = (string)body["username"], password = (string)body["password"];
            var user = data.users.FirstOrDefault(u => string.Equals(u.username, name, StringComparison.OrdinalIgnoreCase));
            if (user == null || password == null || !PasswordMatches(user, password))
            {
                return (401, new { Error = "Invalid username or password." });
            }

            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            string token = BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
            var validTill = DateTimeOffset.UtcNow.Add(TokenLifetime);
            sessions[token] = new Session { user = user, validTill = validTill };

            return (200, new
            {
                Token = token,
                TokenValidTill = validTill.ToUnixTimeSeconds(),
                OrganisationID = user.organisationId,
                UserSalt = user.salt,
                CurrentUser = user.displayName,
                UserRole = user.role,
                OrgName = data.organisations.FirstOrDefault(o => o.orgId == user.organisationId)?.description,
                UserID = user.userId,
                Error = (string)null
            });
        }

        static bool PasswordMatches(User user, string password)
        {
            // As typed, or as the bcrypt hash of it with the user's salt (what the program sends
            // once it has the salt from an earlier login).
            if (password == user.password) return true;
            return !string.IsNullOrEmpty(user.salt) && password.StartsWith("$2")
                && password == BCrypt.Net.BCrypt.HashPassword(user.password ?? "", user.salt);
        }

        User UserOf(JObject body)
        {
            string token = (string)body["token"];
            return token != null && sessions.TryGetValue(token, out var session) && session.validTill > DateTimeOffset.UtcNow
                ? session.user : null;
        }

        (int, object) OrgList(JObject body)
        {
            var user = UserOf(body);
            if (user == null) return Refused();
            var list = data.organisations
                .Where(o => o.orgId == user.organisationId || user.organisations.Contains(o.orgId))
                .Select(o => new { OrgId = o.orgId, OrgDescription = o.description });
            return (200, new { data = list });
        }

        (int, object) UnitList(JObject body)
        {
            if (UserOf(body) == null) return Refused();
            int orgId = (int?)body["organisationId"] ?? 0;
            var list = data.units
                .Where(u => u.organisationId == orgId)
                .Select(u => new { UnitID = u.unitId, UnitDescription = u.description, UnitNumber = u.number });
            return (200, new { data = list });
        }

        (int, object) UnitPersonList(JObject body)
        {
            if (UserOf(body) == null) return Refused();
            int unitId = (int?)body["unitId"] ?? 0;
            var list = data.people
                .Where(p => p.unitId == unitId)
                .Select(p => new { p.unitPersonId, p.firstName, p.lastname, p.idNumber });
            return (200, new { data = list });
        }

        (int, object) UpdBioData(JObject body)
        {
            int id = (int?)body["unitPersonId"] ?? 0;
            var person = data.people.FirstOrDefault(p => p.unitPersonId == id);
            if (person == null) return (404, new { error = $"no person {id}" });

            person.finger1 = (string)body["finger1"];
            person.finger2 = (string)body["finger2"];
            File.WriteAllText(dataFile, JsonConvert.SerializeObject(data, Formatting.Indented,
                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            Console.WriteLine("upload person {0} ({1} {2}): finger1 {3}, finger2 {4}",
                id, person.firstName, person.lastname, Describe(person.finger1), Describe(person.finger2));
            return (200, new { unitPersonId = id, stored = true });
        }

        static string Describe(string template)
        {
            if (string.IsNullOrEmpty(template)) return "empty";
            try
            {
                return Convert.FromBase64String(template).Length + " bytes";
            }
            catch (FormatException)
            {
                return template.Length + " chars";
            }
        }

        static (int, object) Refused()
        {
            return (401, new { error = "unknown or expired token" });
        }

        sealed class Session
        {
            public User user;
            public DateTimeOffset validTill;
        }

        // The data file's shape; field names are its JSON keys.
        sealed class Data
        {
            public List<User> users = new List<User>();
            public List<Organisation> organisations = new List<Organisation>();
            public List<Unit> units = new List<Unit>();
            public List<Person> people = new List<Person>();
        }

        sealed class User
        {
            public string username, password, salt, displayName, role;
            public int userId, organisationId;
            public List<int> organisations = new List<int>();
        }

        sealed class Organisation
        {
            public int orgId;
            public string description;
        }

        sealed class Unit
        {
            public int unitId, organisationId;
            public string description, number;
        }

        sealed class Person
        {
            public int unitPersonId, unitId;
            public string firstName, lastname, idNumber, finger1, finger2;
        }
    }
}
