using System;
using System.Collections.Generic;

namespace Dorvorio.Models.API.Content
{
    /// <summary>
    /// One user notification as Notification/GetUserNotifications lists it.
    /// </summary>
    public class NotificationDataDto
    {
        public string id { get; set; }
        /// <summary>
        /// 0 is unread; anything else is read.
        /// </summary>
        public int state { get; set; }
        public NotificationDto notification { get; set; }

        /// <summary>
        /// The notification itself.
        /// </summary>
        public class NotificationDto
        {
            public DateTime creationTime { get; set; }
            public int severity { get; set; }
            public NotificationContentDto data { get; set; }
        }

        /// <summary>
        /// Type and payload of a notification. message is either plain text or a localizable
        /// message object.
        /// </summary>
        public class NotificationContentDto
        {
            public string type { get; set; }
            public object message { get; set; }
            public Dictionary<string, object> properties { get; set; }
        }
    }
}
