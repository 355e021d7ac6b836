// The backend stand-in: what the server holds. Everything lives in memory and, when a data folder
// is given, is written through to it (one file per item, keys escaped into file names) and read
// back at start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    /// <summary>A configured user. Each tenant has one role (id 1, "Admin") and one unit (id 1) holding all its users.</summary>
    public class User
    {
        public int Id;
        public string Email;
        public string Password;
        public int TenantId;
        public string TenantName;
        public string Name;
        public string Surname;
    }

    /// <summary>A stored JSON document of a content item ("cosmos item"), keyed by content id and file name.</summary>
    public class CosmosItem
    {
        public Guid ContentId;
        public string FileName;
        public string ContentType;
        public JObject Document;
    }

    public enum PermissionType
    {
        Public,
        Tenant,
        User,
        OrganizationUnit,
        Role
    }

    public class Store
    {
        private readonly object _lock = new object();
        private readonly string _folder;
        private readonly Dictionary<string, User> _tokens = new Dictionary<string, User>();
        private readonly Dictionary<Guid, JObject> _contents = new Dictionary<Guid, JObject>();
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, CosmosItem> _cosmos = new Dictionary<string, CosmosItem>();
        private readonly Dictionary<string, byte[]> _prefs = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, byte[]> _blobs = new Dictionary<string, byte[]>();
        private JArray _permissions = new JArray();
        private JArray _notifications = new JArray();
        private JObject _settings = new JObject();

        public List<User> Users { get; } = new List<User>();

        /// <summary>External sign-in providers as name:clientId:authority (--auth-provider); none by default.</summary>
        public List<string> AuthProviders { get; } = new List<string>();

        public Store(string folder, IEnumerable<string> users)
        {
            _folder = folder;
            foreach (var user in users)
            {
                // email:password:tenant[:name:surname]; the password may itself hold colons.
                var parts = user.Split(':');
                var named = parts.Length >= 5;
                var spec = named ? string.Join(":", parts.Take(parts.Length - 2)) : user;
                var first = spec.IndexOf(':');
                var last = spec.LastIndexOf(':');
                if (first < 0 || last == first)
                {
                    throw new ArgumentException($"--user wants email:password:tenant[:name:surname], got '{user}'");
                }

                var tenant = spec.Substring(last + 1);
                var tenantId = Users.FirstOrDefault(u => u.TenantName == tenant)?.TenantId
                               ?? Users.Select(u => u.TenantId).DefaultIfEmpty(0).Max() + 1;
                Users.Add(new User
                {
                    Id = Users.Count + 1, Email = spec.Substring(0, first), Password = spec.Substring(first + 1, last - first - 1),
                    TenantId = tenantId, TenantName = tenant,
                    Name = named ? parts[^2] : spec.Substring(0, first).Split('@')[0], Surname = named ? parts[^1] : ""
                });
            }

            Load();
        }

        // ---- users ----

        public User FindUser(string email) =>
            Users.FirstOrDefault(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

        public string IssueToken(User user)
        {
            lock (_lock)
            {
                var token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
                _tokens[token] = user;
                return token;
            }
        }

        public User UserForToken(string token)
        {
            lock (_lock)
            {
                return _tokens.TryGetValue(token, out var user) ? user : null;
            }
        }

        // ---- content records ----

        public JObject GetContent(Guid id)
        {
            lock (_lock)
            {
                return _contents.TryGetValue(id, out var record) ? record : null;
            }
        }

        public List<JObject> Contents(User user, Func<JObject, bool> where = null)
        {
            lock (_lock)
            {
                var permissions = PermissionsByContent();
                return _contents.Values.Where(c => Visible(c, user, permissions) && (where == null || where(c))).ToList();
            }
        }

        /// <summary>Creates the record when missing (the creator gets an admin permission) and returns it.</summary>
        public JObject EnsureContent(Guid id, string contentType, User owner, bool isPublic = false, bool isPublished = false)
        {
            lock (_lock)
            {
                if (_contents.TryGetValue(id, out var existing))
                {
                    return existing;
                }

                var record = new JObject
                {
                    ["id"] = id.ToString(), ["contentType"] = contentType, ["tenantId"] = owner.TenantId,
                    ["creatorUserId"] = owner.Id, ["creationTime"] = Now(), ["isPublic"] = isPublic,
                    ["isPublished"] = isPublished, ["url"] = null, ["lastExecutionTime"] = null, ["trigger"] = null,
                    ["files"] = new JArray()
                };
                SaveContent(record);
                SavePermission(new JObject
                {
                    ["contentId"] = id.ToString(), ["type"] = (int)PermissionType.User, ["tenantId"] = owner.TenantId,
                    ["ownerId"] = owner.Id, ["userId"] = owner.Id, ["canWrite"] = true, ["isAdmin"] = true
                });
                return record;
            }
        }

        public void SaveContent(JObject record)
        {
            lock (_lock)
            {
                var id = Guid.Parse(record["id"].ToString());
                _contents[id] = record;
                Persist("content", id.ToString(), Encoding.UTF8.GetBytes(record.ToString()));
            }
        }

        /// <summary>
        /// Removes the record with its files, documents and permissions, and the contents derived from
        /// it (filter, info panel and raw data whose documents refer to it).
        /// </summary>
        public bool DeleteContent(Guid id)
        {
            lock (_lock)
            {
                if (!_contents.Remove(id))
                {
                    return false;
                }

                Unpersist("content", id.ToString());
                var prefix = id + "/";
                foreach (var key in _files.Keys.Where(k => k.StartsWith(prefix)).ToList())
                {
                    _files.Remove(key);
                    Unpersist("files", key);
                }

                var derived = _cosmos.Values.Where(c => IsDerived(c) && (string)c.Document["ReferenceContentId"] == id.ToString())
                    .Select(c => c.ContentId).Distinct().ToList();
                foreach (var item in _cosmos.Values.Where(c => c.ContentId == id).ToList())
                {
                    DeleteCosmos(item.ContentId, item.FileName);
                }

                foreach (var permission in _permissions.Where(p => (string)p["contentId"] == id.ToString()).ToList())
                {
                    permission.Remove();
                }

                PersistState();
                derived.ForEach(d => DeleteContent(d));
                return true;
            }
        }

        private static bool IsDerived(CosmosItem item) =>
            item.ContentType == "FilterData" || item.ContentType == "InfoPanelData" || item.ContentType.EndsWith("Raw");

        /// <summary>
        /// Same tenant (or shared with the caller). When the tenant has content permissions
        /// switched on, the caller also needs a permission that applies to them.
        /// </summary>
        public bool Visible(JObject content, User user)
        {
            lock (_lock)
            {
                return Visible(content, user, PermissionsByContent());
            }
        }

        private ILookup<string, JToken> PermissionsByContent() => _permissions.ToLookup(p => (string)p["contentId"]);

        private bool Visible(JObject content, User user, ILookup<string, JToken> permissions)
        {
            var applies = permissions[(string)content["id"]].Any(p => Applies(p, user)) || ((bool?)content["isPublic"] ?? false);
            if ((int)content["tenantId"] != user.TenantId)
            {
                return applies;
            }

            return !PermissionsEnabled(user.TenantId) || applies || (int)content["creatorUserId"] == user.Id;
        }

        // ---- files (blobs of a content item) ----

        public void PutFile(Guid id, string fileName, byte[] data)
        {
            lock (_lock)
            {
                var record = _contents[id];
                var files = (JArray)record["files"];
                if (!files.Any(f => (string)f["fileName"] == fileName))
                {
                    files.Add(new JObject { ["fileName"] = fileName });
                    SaveContent(record);
                }

                _files[$"{id}/{fileName}"] = data;
                Persist("files", $"{id}/{fileName}", data);
            }
        }

        public byte[] GetFile(Guid id, string fileName)
        {
            lock (_lock)
            {
                return _files.TryGetValue($"{id}/{fileName}", out var data) ? data : null;
            }
        }

        public bool DeleteFile(Guid id, string fileName)
        {
            lock (_lock)
            {
                if (!_files.Remove($"{id}/{fileName}"))
                {
                    return false;
                }

                Unpersist("files", $"{id}/{fileName}");
                var record = _contents[id];
                ((JArray)record["files"]).Where(f => (string)f["fileName"] == fileName).ToList().ForEach(f => f.Remove());
                SaveContent(record);
                return true;
            }
        }

        // ---- cosmos items ----

        /// <summary>
        /// Stores a document under the content's type. The document gets "id", "ContentId" and
        /// "ContentType" when it does not carry them, as the searches read those.
        /// </summary>
        public CosmosItem PutCosmos(Guid id, string fileName, JObject document)
        {
            lock (_lock)
            {
                var contentType = (string)_contents[id]["contentType"];
                if (document["id"] == null) document["id"] = id.ToString();
                if (document["ContentId"] == null) document["ContentId"] = id.ToString();
                if (document["ContentType"] == null) document["ContentType"] = contentType;
                var item = new CosmosItem { ContentId = id, FileName = fileName, ContentType = contentType, Document = document };
                _cosmos[$"{id}/{fileName}"] = item;
                Persist("cosmos", $"{id}/{fileName}", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(item)));
                return item;
            }
        }

        /// <summary>The documents of the contents the caller can see.</summary>
        public List<CosmosItem> CosmosItems(User user, Func<CosmosItem, bool> where = null)
        {
            lock (_lock)
            {
                var permissions = PermissionsByContent();
                return _cosmos.Values.Where(c => (where == null || where(c)) && _contents.TryGetValue(c.ContentId, out var content)
                                                 && Visible(content, user, permissions)).ToList();
            }
        }

        public bool DeleteCosmos(Guid id, string fileName)
        {
            lock (_lock)
            {
                Unpersist("cosmos", $"{id}/{fileName}");
                return _cosmos.Remove($"{id}/{fileName}");
            }
        }

        // ---- preference files and blobs ----

        public void PutPreference(string email, string fileName, byte[] data) => Put(_prefs, "prefs", $"{email.ToLowerInvariant()}/{fileName}", data);
        public byte[] GetPreference(string email, string fileName) => Get(_prefs, $"{email.ToLowerInvariant()}/{fileName}");
        public bool DeletePreference(string email, string fileName) => Delete(_prefs, "prefs", $"{email.ToLowerInvariant()}/{fileName}");

        public void PutBlob(string path, byte[] data) => Put(_blobs, "blobs", path, data);
        public byte[] GetBlob(string path) => Get(_blobs, path);

        private void Put(Dictionary<string, byte[]> map, string bucket, string key, byte[] data)
        {
            lock (_lock)
            {
                map[key] = data;
                Persist(bucket, key, data);
            }
        }

        private byte[] Get(Dictionary<string, byte[]> map, string key)
        {
            lock (_lock)
            {
                return map.TryGetValue(key, out var data) ? data : null;
            }
        }

        private bool Delete(Dictionary<string, byte[]> map, string bucket, string key)
        {
            lock (_lock)
            {
                Unpersist(bucket, key);
                return map.Remove(key);
            }
        }

        // ---- permissions, notifications, tenant settings ----

        public List<JObject> Permissions(Func<JObject, bool> where)
        {
            lock (_lock)
            {
                return _permissions.Cast<JObject>().Where(where).ToList();
            }
        }

        public static bool Applies(JToken permission, User user)
        {
            var type = (PermissionType)(int)permission["type"];
            var owner = (int?)permission["ownerId"];
            var sameTenant = (int?)permission["tenantId"] == user.TenantId;
            return type switch
            {
                PermissionType.Public => true,
                PermissionType.Tenant => owner == user.TenantId,
                PermissionType.User => owner == user.Id,
                _ => sameTenant && owner == 1
            };
        }

        /// <summary>Adds the permission, or replaces the one with its id or with its content, type and owner.</summary>
        public JObject SavePermission(JObject permission)
        {
            lock (_lock)
            {
                var existing = _permissions.FirstOrDefault(p => (string)p["id"] == (string)permission["id"]) ??
                               _permissions.FirstOrDefault(p => (string)p["contentId"] == (string)permission["contentId"]
                                                                && (int)p["type"] == (int)permission["type"]
                                                                && (int?)p["ownerId"] == (int?)permission["ownerId"]);
                permission["id"] = (string)existing?["id"] ?? Guid.NewGuid().ToString();
                existing?.Remove();
                _permissions.Add(permission);
                PersistState();
                return permission;
            }
        }

        public int DeletePermissions(Func<JObject, bool> where)
        {
            lock (_lock)
            {
                var gone = _permissions.Cast<JObject>().Where(where).ToList();
                gone.ForEach(p => p.Remove());
                PersistState();
                return gone.Count;
            }
        }

        public bool PermissionsEnabled(int tenantId)
        {
            lock (_lock)
            {
                return (bool?)_settings[$"contentPermissions_{tenantId}"] ?? false;
            }
        }

        public void SetPermissionsEnabled(int tenantId, bool enabled)
        {
            lock (_lock)
            {
                _settings[$"contentPermissions_{tenantId}"] = enabled;
                PersistState();
            }
        }

        public void Notify(User user, string message, JObject properties)
        {
            lock (_lock)
            {
                _notifications.Add(new JObject
                {
                    ["id"] = Guid.NewGuid().ToString(), ["tenantId"] = user.TenantId, ["userId"] = user.Id, ["state"] = 0,
                    ["notification"] = new JObject
                    {
                        ["tenantId"] = user.TenantId, ["notificationName"] = "App.SimpleMessage", ["severity"] = 0,
                        ["creationTime"] = Now(), ["id"] = Guid.NewGuid().ToString(),
                        ["data"] = new JObject { ["type"] = "Abp.Notifications.MessageNotificationData", ["message"] = message, ["properties"] = properties }
                    }
                });
                PersistState();
            }
        }

        public List<JObject> Notifications(User user)
        {
            lock (_lock)
            {
                return _notifications.Cast<JObject>().Where(n => (int)n["userId"] == user.Id && (int)n["tenantId"] == user.TenantId).ToList();
            }
        }

        /// <summary>Marks the caller's notifications read (all of them, or the one with the id).</summary>
        public int MarkRead(User user, string id)
        {
            lock (_lock)
            {
                var marked = Notifications(user).Where(n => id == null || (string)n["id"] == id).ToList();
                marked.ForEach(n => n["state"] = 1);
                PersistState();
                return marked.Count;
            }
        }

        // ---- the data folder ----

        private static readonly JsonSerializerSettings KeepDates = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        private static string Now() => DateTime.UtcNow.ToString("o", System.Globalization.CultureInfo.InvariantCulture);

        private void PersistState()
        {
            Persist("state", "permissions.json", Encoding.UTF8.GetBytes(_permissions.ToString()));
            Persist("state", "notifications.json", Encoding.UTF8.GetBytes(_notifications.ToString()));
            Persist("state", "settings.json", Encoding.UTF8.GetBytes(_settings.ToString()));
        }

        private string PathOf(string bucket, string key) => Path.Combine(_folder, bucket, Uri.EscapeDataString(key));

        private void Persist(string bucket, string key, byte[] data)
        {
            if (_folder == null) return;
            Directory.CreateDirectory(Path.Combine(_folder, bucket));
            File.WriteAllBytes(PathOf(bucket, key), data);
        }

        private void Unpersist(string bucket, string key)
        {
            if (_folder != null && File.Exists(PathOf(bucket, key))) File.Delete(PathOf(bucket, key));
        }

        private IEnumerable<(string key, byte[] data)> Read(string bucket)
        {
            var dir = Path.Combine(_folder, bucket);
            return Directory.Exists(dir)
                ? Directory.GetFiles(dir).Select(f => (Uri.UnescapeDataString(Path.GetFileName(f)), File.ReadAllBytes(f)))
                : Enumerable.Empty<(string, byte[])>();
        }

        private void Load()
        {
            if (_folder == null) return;
            foreach (var (key, data) in Read("content")) _contents[Guid.Parse(key)] = (JObject)Abp.Parse(Encoding.UTF8.GetString(data));
            foreach (var (key, data) in Read("files")) _files[key] = data;
            foreach (var (key, data) in Read("cosmos")) _cosmos[key] = JsonConvert.DeserializeObject<CosmosItem>(Encoding.UTF8.GetString(data), KeepDates);
            foreach (var (key, data) in Read("prefs")) _prefs[key] = data;
            foreach (var (key, data) in Read("blobs")) _blobs[key] = data;
            foreach (var (key, data) in Read("state"))
            {
                var json = Encoding.UTF8.GetString(data);
                if (key == "permissions.json") _permissions = (JArray)Abp.Parse(json);
                if (key == "notifications.json") _notifications = (JArray)Abp.Parse(json);
                if (key == "settings.json") _settings = (JObject)Abp.Parse(json);
            }
        }
    }
}
