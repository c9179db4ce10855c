/*
 * Static logging entry points, one per level, each taking a message and, for errors and warnings,
 * an optional exception. When the caller omits them, the compiler fills in the caller's file path
 * and member name. Every body is empty, so a call evaluates its arguments and returns without
 * recording anything.
 */
using System.Runtime.CompilerServices;

namespace RenleZa.Nucleo.Utilidades
{
    public static class Log
    {
        public static void e(string msg, [CallerFilePath]string sourceFilePath = "", [CallerMemberName]string memberName = "")
        {
        }

        public static void e(string msg, Exception e, [CallerFilePath]string sourceFilePath = "", [CallerMemberName]string memberName = "")
        {
        }

        public static void w(string msg, [CallerFilePath]string sourceFilePath = "", [CallerMemberName]string memberName = "")
        {
        }

        public static void w(string msg, Exception e, [CallerFilePath]string sourceFilePath = "", [CallerMemberName]string memberName = "")
        {
        }

        public static void i(string msg, [CallerFilePath]string sourceFilePath = "", [CallerMemberName]string memberName = "")
        {
        }

        public static void d(string msg, [CallerFilePath]string sourceFilePath = "", [CallerMemberName]string memberName = "")
        {
        }

        public static void v(string msg, [CallerFilePath]string sourceFilePath = "", [CallerMemberName]string memberName = "")
        {
        }
    }
}
