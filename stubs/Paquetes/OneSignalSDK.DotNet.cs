// Stands in for the package OneSignalSDK.DotNet: consent, initialisation, the device's push
// subscription and id, and incoming notifications. Only the members the program calls. With no
// push service here, the host hands a notification in through
// OneSignal.Notifications.EntregarNotificacion.
using OneSignalSDK.DotNet.Core.Notifications;
using OneSignalSDK.DotNet.Core.User;

namespace OneSignalSDK.DotNet
{
    public static class OneSignal
    {
        /// <summary>
        /// The app id given to Initialize; null until then.
        /// </summary>
        public static string AppId { get; private set; }

        public static bool ConsentRequired { get; set; }

        public static bool ConsentGiven { get; set; }

        public static NotificationsManager Notifications { get; } = new();

        public static UserManager User { get; } = new();

        /// <summary>
        /// Whether the app may use the push service: initialised, and consent given when required.
        /// </summary>
        internal static bool Activo => AppId != null && (!ConsentRequired || ConsentGiven);

        public static void Initialize(string appId)
        {
            AppId = appId;
        }

        public static void Login(string externalId)
        {
            User.ExternalId = externalId;
        }
    }
}

namespace OneSignalSDK.DotNet.Core.Notifications
{
    public class DisplayableNotification
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public string SmallIcon { get; set; }
        public IDictionary<string, object> AdditionalData { get; set; } = new Dictionary<string, object>();
    }

    public class NotificationWillDisplayEventArgs : EventArgs
    {
        public NotificationWillDisplayEventArgs(DisplayableNotification notification)
        {
            Notification = notification;
        }

        public DisplayableNotification Notification { get; }
    }

    public class NotificationsManager
    {
        /// <summary>
        /// Whether this device may show notifications. The stand-in device allows them from the start, as
        /// Android does for apps before version 13.
        /// </summary>
        public bool Permission { get; internal set; } = true;

        public event EventHandler<NotificationWillDisplayEventArgs> WillDisplay;

        /// <summary>
        /// A notification has reached the device: raises WillDisplay when the app is initialised
        /// (and consent given, when required). Returns whether it was raised.
        /// </summary>
        public bool EntregarNotificacion(DisplayableNotification notificacion)
        {
            ArgumentNullException.ThrowIfNull(notificacion);
            if (!OneSignal.Activo)
            {
                return false;
            }
            WillDisplay?.Invoke(this, new NotificationWillDisplayEventArgs(notificacion));
            return true;
        }
    }
}

namespace OneSignalSDK.DotNet.Core.User
{
    public class UserStateChangedEventArgs : EventArgs
    {
    }

    public class UserManager
    {
        /// <summary>
        /// The id the push service gives this device; null until the subscription opts in.
        /// </summary>
        public string OneSignalId { get; private set; }

        public string ExternalId { get; internal set; }

        public PushSubscription PushSubscription { get; } = new();

        public event EventHandler<UserStateChangedEventArgs> Changed;

        /// <summary>
        /// The device gets permission and, the first time, its id, which raises Changed.
        /// </summary>
        internal void Suscribir()
        {
            OneSignal.Notifications.Permission = true;
            if (OneSignalId != null)
            {
                return;
            }
            OneSignalId = Guid.NewGuid().ToString();
            Changed?.Invoke(this, new UserStateChangedEventArgs());
        }
    }

    public class PushSubscription
    {
        public bool OptedIn { get; private set; }

        /// <summary>
        /// Subscribes the device to pushes; does nothing before Initialize or without consent
        /// when it is required.
        /// </summary>
        public void OptIn()
        {
            if (!OneSignal.Activo)
            {
                return;
            }
            OptedIn = true;
            OneSignal.User.Suscribir();
        }
    }
}
