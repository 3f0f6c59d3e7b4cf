/*
 * Enumerates the fundamental operations as numeric codes. The low sixteen bits give each simple
 * unary operation its own bit, with the same values as FundamentalUnaryFunctions. Higher
 * operations use counted codes in steps of 0x010000: trigonometric and complex-part functions
 * below 0x100000, and binary arithmetic, logic, comparison and shift codes from 0x100000 up. Many
 * members are aliases that share a value with another member.
 */
namespace PelsaVan
{
    #region Unary FundamentalFunctions
    public enum FundamentalFunction
    {
        Undefined =         0x000000,

        Default =           0x000001,

        Zero =              0x000002,
        One =               0x000004,

        UnaryPlus =         0x000008,
        Negate =            0x000010,

        Not =               0x000020,
        OnesComplement =    0x000040,

        Reciprocal =        0x000080,

        Abs =               0x000100,

        /// <summary>
        /// Shares 0x000100 with Abs, so both names are the same value and compare equal.
        /// </summary>
        Absolute =          0x000100,

        Square =            0x000200,

        Sqrt =              0x000400,

        Exp =               0x000800,
        Ln =                0x001000,

        Increment =         0x002000,
        Decrement =         0x004000,

        ErrorToZero =       0x008000,

        Plus =              UnaryPlus,          // 0x00_0008,
        Minus =             Negate,             // 0x00_0010,

        Inverse =           Reciprocal,         // 0x00_0080,

        /// <summary>
        /// Log_ is an alias of the unary Ln, not of the binary Log code 0x190000.
        /// </summary>
        Log_ =              Ln,                 // 0x00_1000,

        Inc =               Increment,          // 0x00_2000,
        Dec =               Decrement,           // 0x00_4000,

        /// <summary>
        /// From here the values are counted codes, not single bits: Tan 0x030000 equals Sin | Cos,
        /// so these values must be compared whole rather than tested with HasFlag or bit masks.
        /// </summary>
        Sin =               0x010000,
        Cos =               0x020000,
        Tan =               0x030000,

        Asin =              0x040000,
        Acos =              0x050000,
        Atan =              0x060000,

        Sinh =              0x070000,
        Cosh =              0x080000,
        Tanh =              0x090000,

        ArcSin =            Asin,               // 0x04_0000,
        ArcCos =            Acos,               // 0x05_0000,
        ArcTan =            Atan,               // 0x06_0000,

        HyperbolicSin =     Sinh,               // 0x07_0000,
        HyperbolicCos =     Cosh,               // 0x08_0000,
        HyperbolicTan =     Tanh,               // 0x09_0000,

        Real =              0x0A0000,
        Imaginary =         0x0B0000,
        Magnitude =         0x0C0000,
        Phase =             0x0D0000,

        Conjugate =         0x0E0000,
        
        /// <summary>
        /// Binary operations start at 0x100000 and step by 0x010000, leaving codes such as 0x150000
        /// to 0x170000 unassigned.
        /// </summary>
        Add =               0x100000,
        Subtract =          0x110000,

        Multiply =          0x120000,
        Divide =            0x130000,

        Modulo =            0x140000,

        Power =             0x180000,
        Log =               0x190000,

        And =               0x1A0000,
        Or =                0x1B0000,
        ExclusiveOr =       0x1C0000,

        Coalesce =          0x1D0000,

        Sub =               Subtract,           // 0x11_0000,
        Mul =               Multiply,           // 0x12_0000,
        Div =               Divide,             // 0x13_0000,

        Mod =               Modulo,             // 0x14_0000,
        Remainder =         Modulo,             // 0x14_0000,

        Pow_ =              Power,              // 0x18_0000,
        Logarithm =         Log,                // 0x19_0000,

        Xor =               ExclusiveOr,        // 0x1C_0000,

        Equal =             0x200000,
        NotEqual =          0x210000,
        GreaterThanOrEqual= 0x220000,
        GreaterThan =       0x230000,
        LessThan =          0x240000,
        LessThanOrEqual =   0x250000,
        
        AndAlso =           0x280000,
        OrElse =            0x290000,

        And_ =              AndAlso,            // 0x28_0000
        Or_ =               OrElse,             // 0x29_0000

        LeftShift =         0x300000,
        RightShift =        0x310000,

        /// <summary>
        /// Pow 0x320000 and its alias Power_ are distinct from Power 0x180000 and its alias Pow_,
        /// so the two spellings do not compare equal.
        /// </summary>
        Pow =               0x320000,

        Power_ =            Pow,                // 0x32_0000
    }
    #endregion
}
