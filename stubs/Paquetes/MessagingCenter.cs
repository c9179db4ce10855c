// Stands in for Microsoft.Maui.Controls.MessagingCenter, public in earlier MAUI versions and not in
// the one served here: messages by name and sender type, delivered to their subscribers.
namespace Microsoft.Maui.Controls
{
    public static class MessagingCenter
    {
        private class Suscripcion
        {
            public object Suscriptor { get; init; }
            public string Mensaje { get; init; }
            public Type TipoEmisor { get; init; }
            public object Origen { get; init; }
            public Action<object> Accion { get; init; }
        }

        private static readonly List<Suscripcion> Suscripciones = new();

        /// <summary>
        /// Runs every callback subscribed to <paramref name="message"/> from senders of type
        /// <typeparamref name="TSender"/> (and, for those that named a source, from that sender).
        /// </summary>
        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            ArgumentNullException.ThrowIfNull(sender);
            ArgumentNullException.ThrowIfNull(message);
            List<Suscripcion> destinatarios;
            lock (Suscripciones)
            {
                destinatarios = Suscripciones
                    .Where(s => s.Mensaje == message && s.TipoEmisor == typeof(TSender) && (s.Origen == null || ReferenceEquals(s.Origen, sender)))
                    .ToList();
            }
            foreach (var suscripcion in destinatarios)
            {
                suscripcion.Accion(sender);
            }
        }

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        {
            ArgumentNullException.ThrowIfNull(subscriber);
            ArgumentNullException.ThrowIfNull(message);
            ArgumentNullException.ThrowIfNull(callback);
            lock (Suscripciones)
            {
                Suscripciones.Add(new Suscripcion
                {
                    Suscriptor = subscriber,
                    Mensaje = message,
                    TipoEmisor = typeof(TSender),
                    Origen = source,
                    Accion = emisor => callback((TSender)emisor)
                });
            }
        }

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
        {
            ArgumentNullException.ThrowIfNull(subscriber);
            ArgumentNullException.ThrowIfNull(message);
            lock (Suscripciones)
            {
                Suscripciones.RemoveAll(s => ReferenceEquals(s.Suscriptor, subscriber) && s.Mensaje == message && s.TipoEmisor == typeof(TSender));
            }
        }
    }
}
