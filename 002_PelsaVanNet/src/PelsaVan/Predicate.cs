/*
 * Adds bool predicate delegates taking no arguments or two arguments.
 */
using System;

namespace PelsaVan
{
    public delegate bool Predicate();

    public delegate bool Predicate<in T1, in T2>(T1 arg1, T2 arg2);
}
