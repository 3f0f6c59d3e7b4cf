/*
 * Flags enum that gives each simple unary operation one bit, using the same values as the matching
 * members of FundamentalFunction, so a value below 0x10000 keeps its meaning when cast between the
 * two enums; Invalid, 0, means no operation.
 */
using System;

namespace PelsaVan
{
    #region Unary FundamentalFunctions
    [Flags]
    public enum FundamentalUnaryFunctions
    {
        Invalid =               0x0,

        Default =               0x1,

        Zero =                  0x2,
        One =                   0x4,

        UnaryPlus =             0x8,
        Negate =               0x10,

        Not =                  0x20,
        OnesComplement =       0x40,

        Reciprocal =           0x80,
        Abs =                 0x100,

        Square =              0x200,
        Sqrt =                0x400,

        Exp =                 0x800,
        Ln =                 0x1000,

        Increment =          0x2000,
        Decrement =          0x4000,

        ErrorToZero =        0x8000,
    }
    #endregion
}
