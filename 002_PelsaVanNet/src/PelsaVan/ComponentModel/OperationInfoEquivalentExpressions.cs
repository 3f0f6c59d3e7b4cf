/*
 * Adapts EquivalentExpressions to generic arithmetic code: integer and real constants keep their
 * source type through MakeConst, null is the invalid value, and a value counts as valid exactly
 * when it is non-null.
 */
using PelsaVan.Arithmetic;
using PelsaVan.Numerics;

namespace PelsaVan.ComponentModel
{
    public class OperationInfoEquivalentExpressions : OperationInfoComparable<EquivalentExpressions>
    {
        new public static OperationInfoEquivalentExpressions Info
        {
            get
            {
                // Registers this subclass first so that the stored instance has this type; if a
                // different type was registered, the as cast yields null.
                InformationItemSet();
                return OperationInfo<EquivalentExpressions>.Info as OperationInfoEquivalentExpressions;
            }
        }

        new public static void InformationItemSet()
        {
            OperationInfo<EquivalentExpressions>.InformationItemSet<OperationInfoEquivalentExpressions>();
        }

        public override sealed EquivalentExpressions ConstInt(int value)
        {
            var ret = EquivalentExpressions.MakeConst(value, typeof(int));
            return ret;
        }

        public override sealed EquivalentExpressions ConstReal(double value)
        {
            var ret = EquivalentExpressions.MakeConst(value, typeof(double));
            return ret;
        }

        public override sealed EquivalentExpressions ConstInvalid()
        {
            return null;
        }

        /// <summary>
        /// 一般的に良く使われる判定です。
        /// このメソッドの判定を変更しても、
        /// Operateinfo(T).IsValid(params T[] values) の結果には影響を与えません。
        /// </summary>
        public override sealed bool IsValid(EquivalentExpressions value)
        {
            var ret = !(null == value);
            return ret;
        }

        public override sealed bool IsSameValue(EquivalentExpressions value, int compareValue)
        {
            // IsValid is checked first, so a null value gives false and is never dereferenced.
            return IsValid(value) && value.IsSameValue(compareValue);
        }
    }
}
