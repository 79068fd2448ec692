/*
 * Exposes T through Globals.Resolver. Every Instance read resolves again.
 */
using DryIoc;
using System.Runtime.CompilerServices;
using SR = System;

namespace CalteTor
{
    public sealed class Single<T> where T : class
    {
        public static T Instance
            => Globals.Resolver.Resolve<T>();
    }
}
