/*
 * Pairs a getter delegate and a setter delegate, both fixed at construction.
 */
using Akavache;
using System;

namespace RenleZa.Nucleo.Elementos;

public class Interfaz<T>(
    Func<T?> get,
    Action<T> set
    )
{
    public readonly Func<T?> Get = get;

    public readonly Action<T> Set = set;
}
