/*
 * Parses and formats values of T for types that can be compared and tested for equality, on top of
 * the OperationInfo<T> singleton. TryParseCore picks a reader from the NumberFormat style. Bit,
 * octal, word or hex text goes through TryParseWrap into an ExtendedInteger reader and comes back
 * through FromExInt; any other text goes to the TryParseBase hook with native NumberStyles.
 * ToStringCore works the same way in reverse: it tries TryRoundTrip first, then the
 * ExtendedInteger writers or ToStringBase, and finally pads the text to format.Length. Subclasses
 * supply the internal virtual hooks.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;

using System.Numerics;
using System.Globalization;

using PelsaVan.ComponentModel;
using PelsaVan.Numerics;
using PelsaVan.Text;

namespace PelsaVan.ComponentModel
{
	/// <summary>
	/// 四則演算操作の関数や値文字列変換などの情報を取得できる参照可能なシングルトンクラスです。
	/// </summary>
	/// <typeparam name="T">演算の型を指定します。<typeparamref name="T"/>は<see cref="IEquatable&lt;T&gt;"/>を実装する必要があります。</typeparam>
	public abstract class OperationInfoEquatable<T> : OperationInfo<T> where T : IEquatable<T>
	{
		#region Converter

		/// <summary>
		/// 値の相等性検査比較を行います。
		/// </summary>
		/// <param name="x"><see cref="T"/> 型の比較対象1を指定します。</param>
		/// <param name="y"><see cref="T"/> 型の比較対象2を指定します。</param>
		/// <returns>値が等しい場合は、<see cref="Boolean.True"/>を返します。</returns>
		public override bool Equals(T x, T y)
		{
			// Replaces the object.Equals default of OperationInfo<T> with
			// OperationInfo.ValueEquals.
			return OperationInfo.ValueEquals(x, y);
		}

		#endregion
	}

	/// <summary>
	/// 四則演算操作の関数や値文字列変換などの情報を取得できる参照可能なシングルトンクラスです。
	/// </summary>
	/// <typeparam name="T">演算の型を指定します。<typeparamref name="T"/>は<see cref="IEquatable&lt;T&gt;"/>, <see cref="IComparable&lt;T&gt;"/>を実装する必要があります。</typeparam>
	public abstract class OperationInfoComparable<T> : OperationInfoEquatable<T> where T : IComparable<T>, IEquatable<T>
	{
		#region Converter

		/// <summary>
		/// 2つの値を比較します。
		/// </summary>
		/// <param name="x"><see cref="T"/> 型の比較対象1を指定します。</param>
		/// <param name="y"><see cref="T"/> 型の比較対象2を指定します。</param>
		/// <returns>比較結果を返します。詳細は、<see cref="IComparable&lt;T&gt;.CompareTo"/> を参照します。</returns>
		public override int Compare(T x, T y)
		{
			// Replaces the string-based order of OperationInfo<T> with OperationInfo.ValueCompare;
			// ToStringCore uses it to find the sign of a value against ConstInt(0).
			return OperationInfo.ValueCompare(x, y);
		}
		/// <summary>
		/// Removes group separators and spaces, strips one leading positive or negative sign
		/// (positive is tested first) and hands the rest to the given reader. For example, with ','
		/// as group separator and '-' as negative sign, " -1,234" becomes "1234" for the reader,
		/// and the parsed value is then negated.
		/// </summary>
		private bool TryParseWrap(string s, NumberFormat format, out T result, Parser<BigInteger> parser)
		{
			bool isNegative = false, isParsed = false;
			BigInteger exInt = BigInteger.Zero;
			string intAbs = s.Replace(format.Format.NumberGroupSeparator, "").Replace(" ", "").Trim();
			if (intAbs.StartsWith(format.Format.PositiveSign)) intAbs = intAbs.Substring(format.Format.PositiveSign.Length);
			else if (intAbs.StartsWith(format.Format.NegativeSign))
			{
				intAbs = intAbs.Substring(format.Format.NegativeSign.Length);
				isNegative = true;
			}
			isParsed = parser(intAbs, format, out exInt);
			// On failure result is ConstInvalid, and a leading negative sign still passes that
			// value through Negate; only the returned flag reports success.
			result = isParsed ? this.FromExInt(exInt) : this.ConstInvalid();
			if (isNegative) result = this.Negate(result);
			return isParsed;
		}
		/// <summary>
		/// Special styles take priority over hex. Hex is chosen either by the hex style or, when a
		/// hex prefix is allowed, by a "0x" anywhere in s.
		/// </summary>
		internal bool TryParseCore(string s, NumberFormat format, out T result)
		{
			Checker.ArgumentNotNull(s, 1, null);
			Checker.ArgumentNotNull(format, 1, null);
			if (format.Style.SpecialConvert())
			{
				// Bit, octal and five-character word styles are tested in that order; any other
				// special style falls to the plain word reader.
				if (format.Style.BitSpecifier())
					return this.TryParseWrap(s, format, out result, ExtendedInteger.TryParseBit);
				else if (format.Style.OctSpecifier())
					return this.TryParseWrap(s, format, out result, ExtendedInteger.TryParseOct);
				else if (format.Style.CharWordSpecifier5())
					return this.TryParseWrap(s, format, out result, ExtendedInteger.TryParseWord5);
				else
					return this.TryParseWrap(s, format, out result, ExtendedInteger.TryParseWord);
			}
			else if (format.Style.HexSpecifier() || (format.Style.AllowHexPrefix() && s.Contains("0x")))
				return this.TryParseWrap(s, format, out result, ExtendedInteger.TryParseHex);
			else
			{
				NumberStyles nativeStyle = format.Style.Original();
				bool done = TryParseBase(s, nativeStyle, format.Format, out result);
				if (done) return done;
				// The second attempt, with every space removed, runs only when removing them
				// changes s.
				string trimedS = s.Replace(" ", "").Trim();
				if (s != trimedS) done = TryParseBase(trimedS, nativeStyle, format.Format, out result);
				return done;
			}
		}

		/// <summary>
		/// Default hooks parse nothing and return default values, zero, NaN, no infinity and a null
		/// round trip, so ToStringCore goes on to its other writers.
		/// </summary>
		internal virtual bool TryParseBase(string s, NumberStyles style, IFormatProvider provider, out T result) { result = default(T); return false; }
		internal virtual T FromExInt(BigInteger integer) { return default(T); }
		internal virtual bool IsInteger { get { return false; } }
		internal virtual string ToStringBase(T value, string format, NumberFormatInfo formatInfo) { return ""; }
		internal virtual BigInteger ToExInt(T value) { return 0; }
		internal virtual double ToDouble(T value) { return double.NaN; }
		internal virtual bool IsInfinity(T value) { return false; }
		internal virtual string TryRoundTrip(T value, NumberFormat format) { return null; }
		internal string ToStringCore(T value, NumberFormat format)
		{
			Checker.ArgumentNotNull(format, 1, null);
			if (!this.IsValid(value)) return OperationInfoConverter.ToString(format.Format.NaNSymbol, format.Length, format.Style.Alignment(), "*");
			// The sign is taken before Abs is applied. With FormatAbs and SignStricted together, a
			// negative value therefore still gets a "-" prefix, while FormatAbs alone drops it.
			bool sign = this.Compare(value, ConstInt(0)) < 0;
			string result = null;
			if (this.IsInfinity(value))
				result = sign ? format.Format.NegativeInfinitySymbol : format.Format.PositiveInfinitySymbol;
			else
			{
				if (format.Style.FormatAbs()) value = this.Abs(value);
				// A non-null round-trip text skips every writer below; the whole nested if chain
				// runs only when it is null.
				result = this.TryRoundTrip(value, format);
				if(result==null)
				if (format.Style.SpecialConvert())
				{
					if (format.Style.BitSpecifier())
						result = ExtendedInteger.ToBitString(this.ToExInt(value), format);
					else if (format.Style.OctSpecifier())
						result = ExtendedInteger.ToOctString(this.ToExInt(value));
					else if (format.Style.CharWordSpecifier5())
						result = ExtendedInteger.ToWord5String(this.ToExInt(value));
					else
						result = ExtendedInteger.ToWordString(this.ToExInt(value));
				}
				else if (!this.IsInteger && format.Style.HexSpecifier())
					result = ExtendedInteger.ToHexString(this.ToExInt(value), "");
				else
				{
					// Integer types always get their text here, because the ExtendedInteger hex
					// branch above is limited to non-integer types.
					result = this.ToStringBase(value, format.FormatText(this.IsInteger), format.Format);
					if (!this.IsInteger && format.Style.AllowExponent() && format.Style.AllowCutExponentLeadingZero())
						result = OperationInfoDouble.RemodeExponentLeadingZero(result);
				}
				if (format.Style.InsertEachInterval()) result = result.InsertEachInterval(" ", 4);
				if (format.Style.SignStricted()) result = (sign ? "-" : "+") + result;
				if (this.IsInteger && result.Length > format.Length && format.Style.AllowExponent())
				{
					double db = this.ToDouble(value);
					if (!double.IsNaN(db)) return OperationInfoDouble.Info.ToString(db, format);
				}
			}
			return OperationInfoConverter.ToString(result, format.Length, format.Style.Alignment(), "*");
		}
		/// <summary>
		/// Prints the NaN symbol when format.MinimumIsNull is set and value compares equal to
		/// minNaN; otherwise formats as usual.
		/// </summary>
		internal string ToStringCore(T value, NumberFormat format, T minNaN)
		{
			Checker.ArgumentNotNull(format, 1, null);
			if (format.MinimumIsNull && this.Compare(value, minNaN) == 0)
				return OperationInfoConverter.ToString(format.Format.NaNSymbol, format.Length, format.Style.Alignment(), "*");
			return this.ToStringCore(value, format);
		}

		#endregion
	}
}
