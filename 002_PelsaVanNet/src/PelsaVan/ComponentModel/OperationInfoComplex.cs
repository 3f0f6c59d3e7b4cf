/*
 * Supplies Complex arithmetic, constants, validity checks and text conversion to the OperationInfo
 * framework, and exposes real, imaginary, magnitude and phase through IComplexConverter. Parsing
 * strips one pair of surrounding parentheses and tries to split the text at a comma, then a
 * positive sign, then a negative sign, ignoring signs right after e or E. Each half is parsed with
 * the double OperationInfo after the imaginary marker and spaces are removed, and a missing half
 * becomes zero. Formatting reverses this: a part near zero is dropped, otherwise both parts go in
 * parentheses, with a comma when a part has an inner sign. The static generic TryParse and
 * ToString accept any OperationInfo<T>, and the SetFunc overrides fill delegate slots with
 * System.Numerics.Complex methods.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Text.RegularExpressions;

using PelsaVan.Numerics;
using PelsaVan.Text;

namespace PelsaVan.ComponentModel
{
    /// <summary><see cref="System.Numerics.Complex"/>の演算を定義します。</summary>
    public class OperationInfoComplex : OperationInfo<Complex>, IComplexConverter<Complex, double>
    {
        /// <summary>
        /// Joins the parts on output, and is removed from each part before it is parsed.
        /// </summary>
        private const string __space = " ";
        /// <summary>
        /// Separator for the "a, bi" form, which parsing tries first and formatting uses when a
        /// part carries an inner sign.
        /// </summary>
        private const string __separator = ",";
        /// <summary>
        /// Parsing strips these only when both are present at the ends, so "(1, 2i)" becomes "1,
        /// 2i" but "(1" is kept as it is.
        /// </summary>
        private const string __catcher_begin = "(";
        private const string __catcher_end = ")";

        #region IsSameValue
        /// <summary>2つの値が同じと見なされることを判定します。</summary>
        /// <param name="value">比較する値です。</param>
        /// <param name="compareValue">比較される値です。</param>
        /// <returns>値が同じと見なされる場合は<see langword="true"/>、それ以外の場合は<see langword="false"/>。</returns>
        /// <remarks>たとえば実数の<see cref="OperationInfoFloat"/>と<see cref="OperationInfoDouble"/>、及び複素数の既定の<see cref="OperationInfoComplex"/>では誤差を含んだ等式の比較を提供します。</remarks>
        public override bool IsSameValue(Complex value, int compareValue)
        {
            // Squared distance from compareValue + 0i, so the square root is never needed; for
            // 1e-10 + 0i against 0 this is 1e-20, which is then compared with the double tolerance
            // for these two parts.
            var distanceSquared = value.Real - compareValue;
            distanceSquared *= distanceSquared;
            distanceSquared += value.Imaginary * value.Imaginary;
            return distanceSquared < OperationInfoDouble.Info.GetErrorValue(value.Real, value.Imaginary);
        }
        #endregion
        #region IsValid
        /// <summary>値が有効である、すなわち<see cref="double.IsNaN"/>や<see cref="OperationInfo{T}.ConstInvalid"/>以外の値を持つか確認します。</summary>
        /// <param name="value">確認する値です。</param>
        /// <returns>有効な値である場合は<see langword="true"/>、それ以外の場合は<see langword="false"/>。</returns>
        public override bool IsValid(Complex value)
        {
            // Only NaN in either part makes a value invalid, which matches ConstInvalid;
            // infinities count as valid.
            return !double.IsNaN(value.Real) && !double.IsNaN(value.Imaginary);
        }
        #endregion
        #region 定数
        /// <summary>型固有の記法で模した型オブジェクトの明らかな値を取得します。</summary>
        public override Complex ConstInt(int value)
        {
            // The implicit int-to-Complex conversion gives a zero imaginary part, e.g. 3 becomes 3
            // + 0i.
            return value;
        }
        /// <summary>型固有の記法で模した型オブジェクトの明らかな値を取得します。</summary>
        public override Complex ConstReal(double value)
        {
            return value;
        }
        /// <summary>型固有の記法で模した型オブジェクトの明らかな値を取得します。</summary>
        public override Complex ConstInvalid()
        {
            // NaN real part with zero imaginary part, which IsValid reports as invalid.
            return double.NaN;
        }
        /// <summary>型固有の記法で模した型オブジェクトの明らかな値を取得します。</summary>
        public override Complex ConstE()
        {
            return Math.E;
        }
        /// <summary>型固有の記法で模した型オブジェクトの明らかな値を取得します。</summary>
        public override Complex ConstPI()
        {
            return Math.PI;
        }
        #endregion

        #region 入出力
        /// <summary><see cref="TryParse"/>に対応しているか確認します。</summary>
        /// <returns>既定の<see cref="OperationInfo.InputFormat"/>を使い<see cref="TryParse"/>に対応している場合は<see langword="true"/>、それ以外の場合は<see langword="false"/>。</returns>
        public override bool IsParseDefined
        {
            get { return true; }
        }
        /// <summary>文字列表現から同等のインスタンスに変換します。</summary>
        /// <param name="s">変換する文字列</param>
        /// <param name="format">適用する方法です。<paramref name="format"/>が<see langword="null"/>の場合は<see cref="InputFormat"/>で指定された<see cref="NumberFormat"/>を適用します</param>
        /// <param name="result">変換に成功した場合の値、それ以外の場合は既定値。</param>
        /// <returns>変換に：
        /// 成功した場合は<see langword="true"/>、
        /// 失敗した場合は<see langword="false"/>。</returns>
        public override bool TryParse(string s, NumberFormat format, out Complex result)
        {
            // Both parts are parsed as double by the shared generic routine, so Complex parsing
            // follows the double format rules.
            var info = OperationInfo.Info<double>();
            double real, imaginary;
            if (TryParse(s, format, info, out real, out imaginary))
            {
                result = new Complex(real, imaginary);
                return true;
            }
            // If either part fails, the whole result is 0 + 0i, even when the other part parsed.
            result = default(Complex);
            return false;
        }
        /// <summary>指定した形式を使用して、数値を文字列形現に変換します。</summary>
        /// <param name="value">フォーマットする値です。</param>
        /// <param name="format">フォーマットに使用するオブジェクト</param>
        /// <returns>書式設定された数値の文字列形現</returns>
        public override string ToString(Complex value, NumberFormat format)
        {
            var info = OperationInfo.Info<double>();
            return ToString(value.Real, value.Imaginary, format, info);
        }
        /// <summary>
        /// Accepts any component type T so the same splitting rules can parse complex values built
        /// from other real types; it returns true only when both parts parse.
        /// </summary>
        public static bool TryParse<T>(string s, NumberFormat format, OperationInfo<T> info, out T real, out T imaginary)
        {
            Checker.ArgumentNotNull(s, 1);
            Checker.ArgumentNotNull(info, 1);

            // A null format falls back to the component type's InputFormat, which also supplies
            // the sign strings and the imaginary marker used below.
            format = format ?? info.InputFormat;

            if (s.StartsWith(__catcher_begin) && s.EndsWith(__catcher_end))
                s = s.Substring(1, s.Length - 2);

            string realString = null;
            string imaginaryString = null;

            // Guards the chain so that the first separator giving a valid split wins and later
            // ones are not tried.
            bool isSuccess = false;

            //Complexは「a + bi」だけでなく「a, bi」という表記もあるため、まずコンマで区切る。

            if (!isSuccess && TrySeparate(s, __separator, format, ref realString, ref imaginaryString))
            {
                // Separate puts copies of the separator in front of each part; they are signs for
                // the sign splits, but a comma must be removed, e.g. "1, 2i" leaves " 2i" for the
                // imaginary part.
                realString = realString.Replace(__separator, "");
                imaginaryString = imaginaryString.Replace(__separator, "");
                isSuccess = true;
            }

            // "1+2i" splits here into "1" and "+2i"; "1-2i" has only one piece for "+" and falls
            // through to the negative sign.
            if (!isSuccess)
                isSuccess |= TrySeparate(s, format.Format.PositiveSign, format, ref realString, ref imaginaryString);

            // A lone "-1" splits into one non-blank piece here, so it is not separated and falls
            // to the single-part case below.
            if (!isSuccess)
                isSuccess |= TrySeparate(s, format.Format.NegativeSign, format, ref realString, ref imaginaryString);

            if (!isSuccess)
            {
                //s.Contains(format.I)による思考ルーチンのかけもの。
                if (s.Contains(format.I))
                    imaginaryString = s;
                else
                    realString = s;
            }
            // A part left null by every step is read as zero, so "3" gives 3 + 0i and "2i" gives 0
            // + 2i.
            var isRealParsed = TryParseCore(realString, format, info, out real);
            var isImaginaryParsed = TryParseCore(imaginaryString, format, info, out imaginary);
            return isRealParsed && isImaginaryParsed;
        }

        /// <summary>
        /// Succeeds only when exactly two non-blank pieces remain, so "1+2+3i" and "2i+3i" are not
        /// split here.
        /// </summary>
        private static bool TrySeparate(string s, string separator, NumberFormat format, ref string real, ref string imaginary)
        {
            //指数の符号(「1E-20」など)では区切らない。
            var indexes = s.SplitByRegex("(?<![eE])" + Regex.Escape(separator)).Indexed().Where(index => !string.IsNullOrWhiteSpace(index.Element)).ToArray();
            // Blank pieces, such as the empty one before a leading sign, are dropped, but each
            // kept piece keeps its index in the full split.
            if (indexes.Length == 2)
            {
                //先頭の要素に「i」が含まれている場合は虚数が先とみなす。
                if (indexes[0].Element.Contains(format.I))
                {
                    //全部が全部「i」だった場合は、やはり虚数をさえぎらないようにする。
                    if (!indexes[1].Element.Contains(format.I))
                    {
                        //虚数確定。
                        Separate(separator, indexes, ref imaginary, ref real);
                        // With the imaginary part first, "2i+3" gives 3 as the real part and "+2i"
                        // as the imaginary part.
                        return true;
                    }
                }
                else
                {
                    //実数確定。
                    Separate(separator, indexes, ref real, ref imaginary);
                    return true;
                }
            }
            return false;
        }

        private static void Separate(string separator, Numerics.Indexed<string>[] indexes, ref string firstResult, ref string secondResult)
        {
            // Each part is prefixed with as many separators as pieces came before it in the full
            // split, which restores signs, e.g. "-1-2i" gives "-1" and "-2i".
            firstResult = TypeInference.Cash(separator).Repeat(indexes[0].Index).ToSingleString(__space) + indexes[0].Element;
            secondResult = TypeInference.Cash(separator).Repeat(indexes[1].Index - indexes[0].Index).ToSingleString(__space) + indexes[1].Element;
        }

        private static bool TryParseCore<T>(string s, NumberFormat format, OperationInfo<T> info, out T result)
        {
            // A null part means that part was absent from the text, so it is zero rather than a
            // parse failure.
            if (s == null)
            {
                result = info.ConstInt(0);
                return true;
            }
            else
            {
                // Removes the imaginary marker and every space, so "+ 2 i" is parsed as "+2".
                s = s.Replace(format.I, "").Replace(__space, "").Trim();
                return info.TryParse(s, format, out result);
            }
        }

        /// <summary>
        /// Produces text that TryParse reads back: "(1 + 2 i)" splits at "+" into 1 and 2.
        /// </summary>
        public static string ToString<T>(T real, T imaginary, NumberFormat format, OperationInfo<T> info)
        {
            Checker.ArgumentNotNull(info, 1);

            // A null format falls back to the component type's OutputFormat.
            format = format ?? info.OutputFormat;
            var i = format.I;
            // Both zero checks use the tolerant IsSameValue, so 3 + 1e-20i prints as "3", and 0 +
            // 0i is caught here as the real part alone.
            if (info.IsSameValue(imaginary, default(int)))
                return info.ToString(real, format);
            // A purely imaginary value prints without parentheses, e.g. 0 + 2i becomes "2 i".
            if (info.IsSameValue(real, default(int)))
                return info.ToString(imaginary, format) + __space + i;

            var realString = info.ToString(real, format);
            var imaginaryString = info.ToString(imaginary, format);
            // A sign inside either part's text, such as the exponent in "1E-20", selects the comma
            // form, which parsing tries before any sign.
            if (BodyContain(realString, format.Format.PositiveSign) || BodyContain(realString, format.Format.NegativeSign) || BodyContain(imaginaryString, format.Format.PositiveSign) || BodyContain(imaginaryString, format.Format.NegativeSign))
            {
                return __catcher_begin + realString + __separator + __space + imaginaryString + __space + i + __catcher_end;
            }
            //imaginaryに符号が付いている場合は、そのまま連結する。
            if (imaginaryString.StartsWith(format.Format.NegativeSign) || imaginaryString.StartsWith(format.Format.PositiveSign))
            {
                return __catcher_begin + realString + __space + imaginaryString + __space + i + __catcher_end;
            }
            //符号がない場合は、PositiveSignを使わなけばならない。
            return __catcher_begin + realString + __space + format.Format.PositiveSign + __space + imaginaryString + __space + i + __catcher_end;
        }

        private static bool BodyContain(string s, string search)
        {
            // Skips the first search.Length characters, so a leading sign does not count; "-1E-05"
            // contains "-" in its body, but "-12" does not.
            return s.Length >= search.Length && s.Substring(search.Length).Contains(search);
        }
        #endregion
        #region ToString
        /// <summary>ToString()の文字列形式の変換に使われる既定の<see cref="NumberFormat"/>を表します。</summary>
        /// <remarks>このプロパティの既定値は<see cref="NumberFormats.DefaultDouble"/>です。</remarks>
        public override NumberFormat OutputFormat
        {
            get { return NumberFormats.DefaultDouble; }
        }

        #endregion
        #region IComplexConverter
        /// <summary>
        /// These four are explicit interface members, so they are reached only through
        /// IComplexConverter; FromParts and FromPolarCoordinates are public.
        /// </summary>
        double IComplexConverter<Complex, double>.Real(Complex complex)
        {
            return complex.Real;
        }

        double IComplexConverter<Complex, double>.Imaginary(Complex complex)
        {
            return complex.Imaginary;
        }

        double IComplexConverter<Complex, double>.Magnitude(Complex complex)
        {
            return complex.Magnitude;
        }

        double IComplexConverter<Complex, double>.Phase(Complex complex)
        {
            return complex.Phase;
        }

        public Complex FromParts(double real, double imaginary)
        {
            return new Complex(real, imaginary);
        }

        public Complex FromPolarCoordinates(double magnitude, double phase)
        {
            return Complex.FromPolarCoordinates(magnitude, phase);
        }
        #endregion

        #region IBinaryOperation
        /// <summary>入力された値で四則演算の関数を設定します。</summary>
        protected override void SetFunc(
            ref Func<Complex, Complex, Complex> add,
            ref Func<Complex, Complex, Complex> subtract,
            ref Func<Complex, Complex, Complex> multiply,
            ref Func<Complex, Complex, Complex> divide,
            ref Func<Complex, Complex, Complex> modulo,
            ref Func<Complex, Complex, Complex> power,
            ref Func<Complex, Complex, Complex> log,
            ref Func<Complex, Complex, Complex> and,
            ref Func<Complex, Complex, Complex> or,
            ref Func<Complex, Complex, Complex> exclusiveOr,
            ref Func<Complex, Complex, bool> andAlso,
            ref Func<Complex, Complex, bool> orElse,
            ref Func<Complex, int, Complex> leftShift,
            ref Func<Complex, int, Complex> rightShift,
            ref Func<Complex, int, Complex> pow)
        {
            // Only these four binary slots are assigned; modulo, power, log, the logical, bitwise
            // and shift slots keep the values passed in.
            add = Complex.Add;
            subtract = Complex.Subtract;
            multiply = Complex.Multiply;
            divide = Complex.Divide;
        }
        #endregion
        #region IUnaryOperation
        /// <summary>入力された値で四則演算の関数を設定します。</summary>
        protected override void SetFunc(
            ref Func<Complex, Complex> negate,
            ref Func<Complex, Complex> not,
            ref Func<Complex, Complex> onesComplement,
            ref Func<Complex, Complex> reciprocal,
            ref Func<Complex, Complex> abs,
            ref Func<Complex, Complex> sqrt,
            ref Func<Complex, Complex> exp,
            ref Func<Complex, Complex> ln)
        {
            // Not and onesComplement are left as passed in; the other slots map to the Complex
            // static methods.
            negate = Complex.Negate;
            reciprocal = Complex.Reciprocal;
            abs = Function.Abs;
            sqrt = Complex.Sqrt;
            exp = Complex.Exp;
            ln = Complex.Log;
        }
        public static class Function
        {
            public static Complex Abs(Complex value)
            {
                // Complex.Abs returns a double, so this wrapper returns the magnitude as a Complex
                // to fit Func<Complex, Complex>, e.g. 3 + 4i gives 5 + 0i.
                return value.Magnitude;
            }
        }
        #endregion
        #region ITrigonometricOperation
        /// <summary>入力された値で三角関数の関数を設定します。</summary>
        protected override void SetFunc(
            ref Func<Complex, Complex> sin,
            ref Func<Complex, Complex> cos,
            ref Func<Complex, Complex> tan,
            ref Func<Complex, Complex> asin,
            ref Func<Complex, Complex> acos,
            ref Func<Complex, Complex> atan,
            ref Func<Complex, Complex> sinh,
            ref Func<Complex, Complex> cosh,
            ref Func<Complex, Complex> tanh)
        {
            // Each trigonometric and hyperbolic slot is assigned directly to the Complex method of
            // the same name.
            sin = Complex.Sin;
            cos = Complex.Cos;
            tan = Complex.Tan;
            asin = Complex.Asin;
            acos = Complex.Acos;
            atan = Complex.Atan;
            sinh = Complex.Sinh;
            cosh = Complex.Cosh;
            tanh = Complex.Tanh;
        }
        #endregion
    }
}
