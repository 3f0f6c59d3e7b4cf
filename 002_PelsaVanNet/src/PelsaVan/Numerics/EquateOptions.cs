/*
 * Flags that choose which expansion and simplification steps are applied. DefaultAll, 0x1FBB, sets
 * every named option from DistributeSum through ReduceConst except DecendByComplex, and leaves
 * PriorCompoundingToPower off.
 */
using System;
using PelsaVan.Numerics;

namespace PelsaVan.Numerics
{
    // 式展開処理
    #region Option
    [Flags]
    public enum EquateOptions
    {
        None =                  0,

        DistributeSum =    0b_0001,
        DistributeProduct = 0b_0010,

        UnfoldPowerFunction=0b_1000,

        CompoundSumToMultiply = 0b_0000_0001_0000,
        CompoundProductToPower = 0b_0000_0010_0000,

        DecendByComplex =      0b_0000_0100_0000,

        Reduce01 =             0b_0000_1000_0000,
        ReduceConstAdd =      0b_0001_0000_0000,
        ReduceConstMultiply = 0b_0010_0000_0000,
        ReduceConstPower =    0b_0100_0000_0000,
        ReduceConstDivide=    0b_1000_0000_0000,

        ReduceConst =  0b_0001_0000_0000_0000,

        PriorCompoundingToPower= 0b_0001_0000_0000_0000_0000,

        DefaultAll =           0b_1_1111_1011_1011
    }
    #endregion
}
