using System;
using RenleZa.Nucleo.Elementos;
using Microsoft.Maui.Controls;

namespace RenleZa.Negocio
{
    /// <summary>
    /// Business-layer error. Every constructor passes this source file's path to the ElneTia base
    /// as ruta, alongside any message and inner exception.
    /// </summary>
    public class NegocioException : ElneTia
    {
        public NegocioException() : base(null, sourceFilePath: "C:\\proyectos\\OT\\RenleZa\\Negocio\\NegocioException.cs")
        {
        }

        public NegocioException(string message) : base(message, sourceFilePath: "C:\\proyectos\\OT\\RenleZa\\Negocio\\NegocioException.cs")
        {
        }

        public NegocioException(string message, Exception inner) : base(message, inner, sourceFilePath: "C:\\proyectos\\OT\\RenleZa\\Negocio\\NegocioException.cs")
        {
        }
    }
}
