/*
 * Defines the tensor kind flags and the numeric contracts the arithmetic code builds on. Each
 * numeric interface is constrained to its own implementing type, so operations such as Add or Sin
 * return that same type. Bitwise, integer and transcendental operations are layered on INumeric,
 * and a converter moves between a complex type and its real component type.
 */
using System;

namespace PelsaVan.Numerics
{
    #region Values

    [Flags]
    public enum TensorTypes
    {
        Container =                    0,
        Vector =            0b_00000001,

        /// <summary>
        /// Matrix is 0b0100_0001, which is the Vector bit plus CrossDictionaryMask 0x40, so a test
        /// for the Vector bit is also true for a matrix.
        /// </summary>
        Matrix =            0b_01000001,

        /// <summary>
        /// The edit mode is a number from 0 to 3 in the two lowest bits, and the index mode is 0,
        /// 16, 32 or 48 in bits four and five. Read each one by masking with 3 or 48 and comparing
        /// the result, not by testing single flags.
        /// </summary>
        EditModeFlexible =             0,
        EditModeFixedSize =            1,
        EditModeReadOnlyValue =        2,
        EditModeReadOnly =             3,

        IndexModeList =                0,
        IndexModeSorted =             16,
        IndexModeDictionary =         32,
        IndexModeBinaryHeap =         48,
        
        Refered =           0b_1000_0000_0000,

        CrossDictionaryMask =   0b_01000000,                                // Matrix without Vector: two keys
        DictionaryMask =        IndexModeDictionary,                        // 32
        SortedListMask =        IndexModeSorted,                            // 16
        SortedDictionaryMask =  IndexModeSorted | IndexModeDictionary,      // 48
    }

    public interface INumeric<T> : IComparable<T>, IEquatable<T> where T : INumeric<T>
    {
        T Cast { get; }

        T Add(T value);
        T Multiply(T value);
        T ToMinus();
        T ToInverse();
    }

    public interface IBitValue<T> : INumeric<T>, IComparable<T>, IEquatable<T> where T : IBitValue<T>
    {
        T And(T value);
        T Or(T value);
        T Xor(T value);

        T Not();
        T OnesComplement();
    }

    public interface IInteger<T> : IBitValue<T>, INumeric<T>, IComparable<T>, IEquatable<T> where T : IInteger<T>
    {
        T Increment();
        T Decrement();

        T Shift(int shift);

        T Mod(T value);
    }

    public interface IFunctionalCalculable<T> : INumeric<T>, IComparable<T>, IEquatable<T> where T : IFunctionalCalculable<T>
    {
        T Ln();
        T Log(T newBase);
        T Power(T power);
        T Exp();
        T Sqrt();

        T Sin();
        T Cos();
        T Tan();

        T Acos();
        T Asin();
        T Atan();

        T Sinh();
        T Cosh();
        T Tanh();
    }

    public interface IComplexConverter<TComplex, TBase>
    {
        TBase Real(TComplex complex);
        TBase Imaginary(TComplex complex);
        TBase Magnitude(TComplex complex);
        TBase Phase(TComplex complex);

        TComplex FromParts(TBase real, TBase imaginary);
        TComplex FromPolarCoordinates(TBase magnitude, TBase phase);
    }

    #endregion
}
