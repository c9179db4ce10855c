/*
 * Defines an exception that records the source file and member that created it, alongside the
 * message and an optional inner exception, with both values filled in by caller-info defaults.
 */
using System;
using System.Runtime.CompilerServices;

namespace RenleZa.Nucleo.Elementos;

/// <summary>
/// Excepción personalizada de Renrotix
/// </summary>
public class ElneTia : Exception
{
    public string SourceFilePath;
    public string MemberName;

    /// <summary>
    /// This constructor leaves SourceFilePath and MemberName null.
    /// </summary>
    public ElneTia() : base()
    {
    }

    public ElneTia(string message, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "") : base(message)
    {
        this.SourceFilePath = sourceFilePath;
        this.MemberName = memberName;
    }

    public ElneTia(string message, Exception inner, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "") : base(message, inner)
    {
        this.SourceFilePath = sourceFilePath;
        this.MemberName = memberName;
    }
}
