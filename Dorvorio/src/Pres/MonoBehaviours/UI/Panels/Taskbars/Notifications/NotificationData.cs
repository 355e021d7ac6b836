/*
 * Builds an in-app notification model from a NotificationDataDto by copying its creation time,
 * read state, id, type, properties and severity, then reading optional references out of the
 * properties dictionary. The message is used as-is when it is a plain string; otherwise it is
 * treated as a structured object and turned into English text by ParseLocalizedMessage. After
 * construction, the read flag is the only value that changes, and only MarkRead changes it.
 */
using System;
using System.Collections.Generic;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.API.Content;
using Dorvorio.Pres.MapObjects.Tags;
using Dorvorio.Shared.Models.Internal.InfoPanels;
using Dorvorio.Models.Tags;
using Newtonsoft.Json;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Panels.Taskbars.Notifications {
    public class NotificationData {
        public string Message { get; }
        public bool IsRead { get; private set; }
        public DateTime CreationTime { get; }
        public Guid Id { get; }
        public NotificationSeverity Severity { get; }
        public string Type { get; }
        public Dictionary<string, object> Properties { get; }

        public bool HasMapObjectIdentifier => MapObjectIdentifier != null;
        public MapObjectIdentifier MapObjectIdentifier { get; private set; }

        /// <summary>
        /// Guid.Empty marks "no data source"; the constructor sets it and replaces it only when a
        /// DataSourceReference property is present.
        /// </summary>
        public bool HasDataSourceIdentifier => DataSourceIdentifier != Guid.Empty;
        public Guid DataSourceIdentifier { get; private set; }

        public NotificationData(NotificationDataDto dto) {
            CreationTime = dto.notification.creationTime;
            // A state of zero means unread; any nonzero state counts as read.
            IsRead = dto.state != 0;
            // Guid.Parse throws on a malformed id, so construction fails rather than producing a
            // notification without an id.
            Id = Guid.Parse(dto.id);

            Type = dto.notification.data.type;
            Properties = dto.notification.data.properties;

            // The severity is narrowed to a byte before the enum cast, so in an unchecked context
            // only its low eight bits decide the severity.
            Severity = (NotificationSeverity)(byte)dto.notification.severity;
            DataSourceIdentifier = Guid.Empty;
            
            // A non-string message is expected to be a JSON object whose name field selects the
            // text.
            if (dto.notification.data.message is string)
            {
                Message = dto.notification.data.message.ToString();
            }
            else
            {
                Message = ParseLocalizedMessage(dto.notification.data.message, Properties);
            }

            if (Properties.ContainsKey("ContentId")) {
                Guid id = Guid.Parse(Properties["ContentId"].ToString()!);
                Debug.Log($"Got notification with ContentId in body: {id}!");
            }

            if (Properties.ContainsKey("ContentIdentifier")) {
                object objJson = Properties["ContentIdentifier"];

                // The plain ContentIdentifier is read before the try block so that the fallback
                // below can build the identifier from its fields.
                ContentIdentifier id = JsonConvert.DeserializeObject<ContentIdentifier>(objJson.ToString()!);
                try {
                    // The richer MapObjectIdentifierJson form is tried first; any exception while
                    // reading or converting it falls back to the four ContentIdentifier fields.
                    var jsonMapId = JsonConvert.DeserializeObject<MapObjectIdentifierJson>(objJson.ToString()!);
                    MapObjectIdentifier = jsonMapId.ToNiceObject();
                } catch (Exception e) {
                    MapObjectIdentifier = new MapObjectIdentifier(id.Name, id.ContentId, id.ContentType, id.DataType);
                }
                
            }

            if (Properties.ContainsKey("DataSourceReference")) {
                DataSourceIdentifier = Guid.Parse(Properties["DataSourceReference"].ToString()!);
            }
        }

        public void MarkRead() {
            IsRead = true;
        }

        private struct Msg
        {
            public string sourceName;
            public string name;
        }

        /// <summary>
        /// Only the NewUserRegisteredNotificationMessage name is recognised, and it needs a
        /// userName property; any other name, a missing key or a parse error yields an empty
        /// message.
        /// </summary>
        private string ParseLocalizedMessage(object msg, Dictionary<string, object> props)
        {
            try
            {
                string typeMsg = JsonConvert.DeserializeObject<Msg>(msg.ToString()).name;
                if (typeMsg == "NewUserRegisteredNotificationMessage")
                {
                    var userName = props["userName"].ToString();
                    return $"A new user registered to your organization. Username: {userName}.";
                }
                return "";
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return "";
            }
        }
    }
}
