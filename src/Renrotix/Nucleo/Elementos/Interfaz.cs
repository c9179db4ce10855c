/*
 * Pairs a getter delegate and a setter delegate so code can read and write one value indirectly.
 */
using System;

namespace Renrotix.Nucleo.Elementos
{
    public class Interfaz<T>
    {
        public readonly Func<T> Get;
        public readonly Action<T> Set;
        public Interfaz(Func<T> get, Action<T> set)
        {
            Get = get;
            Set = set;
        }
    }
}
