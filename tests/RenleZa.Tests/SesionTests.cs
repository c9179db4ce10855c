using Xunit;

namespace RenleZa.Tests;

/// <summary>Start, server, sign-in (J1, J2, J3).</summary>
public class SesionTests
{
    [Fact]
    public void Inicio_sin_sesion_muestra_el_login_y_con_sesion_la_pagina_principal()
    {
        using var entorno = new Entorno();
        Assert.Contains("== LoginVista ==", entorno.Orden("pantalla"));

        string principal = entorno.Entrar("ana", "ana123");
        Assert.Contains("Mantenimiento", principal);

        Assert.Contains("Mantenimiento", entorno.Reiniciar());
    }
}
