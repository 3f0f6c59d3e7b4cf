/*
 * Supplies the operation framework for enum types. Constants come from converters from int and
 * from double. The bitwise and, or and exclusive-or work on int values and convert the result
 * back. Parsing accepts flag lists joined by several separators, including the one that ToString
 * writes.
 */
namespace PelsaVan.ComponentModel
{
    using System;
    using PelsaVan.Reflection;
    using PelsaVan.Text;
    public class OperationInfoEnum<T> : OperationInfo<T> where T : struct, IComparable, IFormattable
    {
        #region Method
        protected override void SetFunc(ref Func<T, T, T> add, ref Func<T, T, T> subtract,
        ref Func<T, T, T> multiply, ref Func<T, T, T> divide, ref Func<T, T, T> modulo, ref Func<T, T, T> power, ref Func<T, T, T> log,
		ref Func<T, T, T> and, ref Func<T, T, T> or, ref Func<T, T, T> exclusiveOr, ref Func<T, T, Boolean> andAlso, ref Func<T, T, Boolean> orElse,
		ref Func<T, int, T> leftShift, ref Func<T, int, T> rightShift, ref Func<T, int, T> pow)
        {
            Checker.ArgumentTrue(typeof(T).IsEnum);
            Func<T, int> to_int = ModuleInfo.GetConverter<T, int>();
            // If either converter is missing, these three slots stay as passed in. With both
            // present, each operand is converted to int, combined bitwise, and converted back to
            // T.
            if (null != _ConverterInt && null != to_int)
            {
                and = (x, y) => _ConverterInt(to_int(x) & to_int(y));
                or = (x, y) => _ConverterInt(to_int(x) | to_int(y));
                exclusiveOr = (x, y) => _ConverterInt(to_int(x) ^ to_int(y));
            }
        }
        readonly Func<int, T> _ConverterInt = ModuleInfo.GetConverter<int, T>();
        readonly Func<double, T> _ConverterReal = ModuleInfo.GetConverter<double, T>();
        public override T ConstInt(int value) => (null != _ConverterInt) ? _ConverterInt(value) : base.ConstInt(value);
        public override T ConstReal(double value) => (null != _ConverterReal) ? _ConverterReal(value) : base.ConstReal(value);
        public override bool IsSameValue(T value, int compareValue) => value.Equals(ConstInt(compareValue));
        #endregion
        #region Parse and ToString
        public override bool IsParseDefined => typeof(T).IsEnum;
        /// <summary>
        /// Tries the text as it is first. Failing that, it removes parts in (), [], {} or &lt;&gt;,
        /// splits on commas, spaces, plus signs and pipes, and rejoins the pieces with ", ", so
        /// "A|B (note)" becomes "A, B".
        /// </summary>
        public override bool TryParse(string s, NumberFormat format, out T result) =>
            Enum.TryParse(s, out result) || Enum.TryParse(s.ReplaceByRegexWithoutTags(@"\(.+?\)|\[.+?\]|\{.+?\}|\<.+?\>", "").Split(new[] { ',', ' ', '+', '|' }, StringSplitOptions.RemoveEmptyEntries).ToSingleString(", "), out result);
        /// <summary>
        /// Writes flag combinations with | between the names, which TryParse splits apart again.
        /// </summary>
        public override string ToString(T value, NumberFormat format) => value.ToString().Replace(", ", "|");
        #endregion
    }
}
