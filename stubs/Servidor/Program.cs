// Stand-in for the company's backend: starts the web service on the address given with --urls.
Servidor.AplicacionServidor.Crear(args).Run();
