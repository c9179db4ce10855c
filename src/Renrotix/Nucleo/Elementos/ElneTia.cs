/*
 * Exception that records where it was raised. The compiler fills in the source file path and the
 * calling member name at each place it is constructed, and an optional title travels with the
 * message.
 */
using System.Runtime.CompilerServices;

namespace Renrotix.Nucleo.Elementos
{
    public class ElneTia : Exception
    {
        public string SourceFilePath;
        public string MemberName;
        public string Titulo;

        public ElneTia(string message, string? titulo= null, [CallerFilePath]string sourceFilePath = "", [CallerMemberName] string memberName = "") : base(message)
        {
            SourceFilePath = sourceFilePath;
            MemberName = memberName;
            // Titulo stays null when no title is passed.
            Titulo = titulo;
        }

        public ElneTia(string message, Exception inner, string? titulo = null, [CallerFilePath]string sourceFilePath = "", [CallerMemberName] string memberName = "") : base(message, inner)
        {
            SourceFilePath = sourceFilePath;
            MemberName = memberName;
            Titulo = titulo;
        }

    }
}
