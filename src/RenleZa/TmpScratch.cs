namespace RenleZa.Nucleo.Componentes { public static class NotificacionesPush { public static Task InicializarOneSignal() => Task.CompletedTask; public static void DesactivarNotificaciones() {} } }
