// Stands in for the Android host: the program's start. Starts the app and reads the user's orders line by
// line from standard input (so a pipe can script it), printing the screen after each.
using System.Globalization;
using System.Text;
using Microsoft.Maui.Devices.Sensors;

namespace Anfitrion;

public static class Program
{
    public static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        string datos = Path.Combine(AppContext.BaseDirectory, "datos");
        string posicion = Environment.GetEnvironmentVariable("ANFITRION_POSICION");
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--datos" && i + 1 < args.Length)
                datos = args[++i];
            else if (args[i] == "--posicion" && i + 1 < args.Length)
                posicion = args[++i];
            else
            {
                Console.Error.WriteLine("Uso: Anfitrion [--datos <carpeta>] [--posicion lat,lon]");
                return 2;
            }
        }

        Location ubicacion = null;
        if (!string.IsNullOrWhiteSpace(posicion))
        {
            var partes = posicion.Split(',');
            ubicacion = new Location(double.Parse(partes[0], CultureInfo.InvariantCulture), double.Parse(partes[1], CultureInfo.InvariantCulture));
        }

        var dispositivo = Dispositivo.Iniciar(datos, ubicacion);
        Console.WriteLine(dispositivo.Pantalla());
        string linea;
        while (!dispositivo.Terminado && (linea = Console.ReadLine()) != null)
        {
            Console.WriteLine($"> {linea}");
            string salida = dispositivo.Ejecutar(linea);
            if (salida.Length > 0)
                Console.WriteLine(salida);
        }
        if (!dispositivo.Terminado)
            dispositivo.Ejecutar("salir");
        return 0;
    }
}
