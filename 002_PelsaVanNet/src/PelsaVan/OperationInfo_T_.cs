/*
 * Holds one replaceable instance per numeric type T, bundling constants, parsing, formatting,
 * comparison and operator delegates. Info returns the current instance and InformationItemSet
 * swaps in a new one. Text conversion goes through TryParse and ToString, with InputFormat and
 * OutputFormat as fallbacks, and the IValueConverter members route through them. Operators form
 * unary, trigonometric and binary sets. Each set is built on first access to any of its
 * properties: NumericCalculator creates the delegates, a SetFunc overload lets a subclass replace
 * them, and CheckDelegate requires each resulting method to be static. A flag then stops the work
 * from repeating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Linq.Expressions;

using PelsaVan.ComponentModel;
using PelsaVan.Reflection;
using PelsaVan.Text;

using System.Numerics;
using PelsaVan.Numerics;

namespace PelsaVan
{
	/// <summary>
	/// 四則演算操作の関数や値文字列変換などの情報を取得できる参照可能なシングルトンクラスです。
	/// </summary>
	/// <typeparam name="T">演算の型を指定します。</typeparam>
	public abstract class OperationInfo<T> : StaticInstance<OperationInfo<T>>, IValueConverter<string, T>, IComparer<T>, IEqualityComparer<T>
	{
		/// <summary>
		/// 取得可能な情報をメモリ上に取得し、最新に取得し直すための指標を取得します。
		/// </summary>
		new public static OperationInfo<T> Info { get { return ItemCore; } }

		/// <summary>
		/// この型と完全に一致するか、この型が継承もしくは実装している任意の型に値を設定します。
		/// </summary>
		/// <typeparam name="TInfo">この型が継承もしくは実装している任意の型を指定します。</typeparam>
		public static void InformationItemSet<TInfo>() where TInfo: OperationInfo<T>, new()
		{
			// Replaces the instance when none is set, or when TInfo passes the Inherits check
			// against the current instance's type; otherwise the current instance stays.
			if (ItemCoreIsNull || typeof(TInfo).Inherits(ItemCore.GetType())) ItemCore = new TInfo();
		}

		#region Converter

		/// <summary>
		/// 指定した<see cref="Int32"/>をこの<see cref="OperationInfo&lt;T&gt;"/> の型に変換します。
		/// </summary>
		/// <param name="value">変換する値を指定します。</param>
		/// <returns><paramref name="value"/>から変換した値を返します。変換できない<paramref name="value"/>の場合は、<see cref="ConstInvalid()"/>を返します。</returns>
		public virtual T ConstInt(int value) { return default(T); }
		/// <summary>
		/// 指定した<see cref="Double"/>をこの<see cref="OperationInfo&lt;T&gt;"/> の型に変換します。
		/// </summary>
		/// <param name="value">変換する値を指定します。</param>
		/// <returns><paramref name="value"/>から変換した値を返します。変換できない<paramref name="value"/>の場合は、<see cref="ConstInvalid()"/>を返します。</returns>
		public virtual T ConstReal(double value) { return default(T); }
		/// <summary>
		/// 円周率を意味する値を取得します。
		/// </summary>
		/// <returns>円周率の値を返します。円周率を表すことができない型には、<see cref="ConstInvalid()"/>を返します。</returns>
		public virtual T ConstPI() { return ConstReal(Math.PI); }
		/// <summary>
		/// ネイピア数を意味する値を取得します。
		/// </summary>
		/// <returns>ネイピア数の値を返します。ネイピア数を表すことができない型には、<see cref="ConstInvalid()"/>を返します。</returns>
		public virtual T ConstE() { return ConstReal(Math.E); }
		/// <summary>
		/// 無効な情報(<see cref="Nullable&lt;T&gt;"/>や<see cref="Nullable&lt;Struct&gt;"/>における<see cref="Nullable&lt;T&gt;.HasValue"/>フラグの<see cref="Boolean"/>値のようなもの)を返します。
		/// </summary>
		/// <returns>無効な値を返します。</returns>
		public virtual T ConstInvalid() { return default(T); }

		/// <summary>
		/// 指定した値が指定した<see cref="Int32"/>の値と等しいか判別します。
		/// </summary>
		/// <param name="value">判別する値を指定します。</param>
		/// <param name="compareValue">比較対象の値を指定します。</param>
		/// <returns>値が等しい場合は、<see cref="Boolean.True"/>を返します。</returns>
		public virtual bool IsSameValue(T value, int compareValue) { return false; }

		/// <summary>
		/// 指定した値が有効かを判別します。
		/// </summary>
		/// <param name="value">判別する値を指定します。</param>
		/// <returns>値が有効な場合は、<see cref="Boolean.True"/>を返します。</returns>
		public virtual bool IsValid(T value) { return !Equals(value, null); }

		#region Parse

		/// <summary>
		/// ユーザー定義の解析が適用されているかを取得します。
		/// </summary>
		public virtual bool IsParseDefined { get { return false; } }

		/// <summary>
		/// 値を表す指定した書式形式の文字列を解析し、それと等価な値に変換できるかどうかを判別し、可能な場合はその値を返します。
		/// </summary>
		/// <param name="s">解析する値を表す文字列を指定します。</param>
		/// <param name="format">解析する値の書式形式を表す<see cref="NumberFormat"/>を指定します。</param>
		/// <param name="result">ユーザー定義による解析で、<see cref="Object"/>型から変換できたときはその値へ、そうでないときは<see cref="ConstInvalid()"/>が返ります。</param>
		/// <returns>解析結果の<see cref="Boolean" />。</returns>
		public virtual bool TryParse(string s, NumberFormat format, out T result) { result = ConstInvalid(); return false; }

		#endregion

		/// <summary>
		/// ユーザー定義による文字列出力の書式を設定します。
		/// </summary>
		/// <param name="value">文字列化する<see cref="T"/>型の値を指定します。</param>
		/// <param name="format">出力書式を指定してください。</param>
		/// <returns>任意の最適化を行い、必要に応じて書式形式を保った指定の<see cref="T"/>型の値の<see cref="string"/>型化を返します。</returns>
		public virtual string ToString(T value, NumberFormat format)
		{
			Checker.ArgumentNotNull(format, 1, null);
			// A null value returns the bare NaN symbol without padding. Any other value uses its
			// own ToString, padded and aligned to format.Length with "*" passed to
			// OperationInfoConverter.
			return value == null ? format.Format.NaNSymbol : OperationInfoConverter.ToString(value.ToString(), format.Length, format.Style.Alignment(), "*");
		}

		/// <summary>
		/// <see cref="String"/>型から<see cref="T"/>型へ文字列を解析する際に不足情報を自動補完する初期値を取得します。
		/// </summary>
		public virtual NumberFormat InputFormat { get { return NumberFormats.DefaultReadAny; } }
		/// <summary>
		/// <see cref="T"/>型から<see cref="String"/>型へ文字列を変換する際に不足情報を自動補完する初期値を取得します。
		/// </summary>
		public virtual NumberFormat OutputFormat { get { return NumberFormats.DefaultInt; } }
		#endregion

		#region EqualityComparer

		/// <summary>
		/// 2つの値を文字列表現により比較します。
		/// </summary>
		/// <param name="x"><see cref="T"/> 型の比較対象1を指定します。</param>
		/// <param name="y"><see cref="T"/> 型の比較対象2を指定します。</param>
		/// <returns>比較結果を表す<see cref="Int32"/>を返します。</returns>
		public virtual int Compare(T x, T y)
		{
			// Default IComparer<T> order through OperationInfo.CompareByString;
			// OperationInfoComparable<T> replaces it with a value comparison.
			return OperationInfo.CompareByString(x, y);
		}

		/// <summary>
		/// Implements IEqualityComparer&lt;T&gt; together with GetHashCode;
		/// OperationInfoEquatable&lt;T&gt; overrides only Equals, so hashing still uses the value's
		/// own GetHashCode.
		/// </summary>
		public virtual bool Equals(T x, T y)
		{
			// Uses plain object.Equals, so two nulls are equal and a null never equals a non-null
			// value.
			return object.Equals(x, y);
		}
		public virtual int GetHashCode(T obj)
		{
			// Null hashes to 0, which agrees with Equals treating two nulls as equal.
			return obj == null ? 0 : obj.GetHashCode();
		}

		#endregion

		#region Static Converter
		/// <summary>
		/// Converting from text never signals failure: an unparsable string yields ConstInvalid,
		/// and InputFormat applies because no format is passed.
		/// </summary>
		T IValueConverter<string, T>.Convert(string value) { return ToValue(value, ConstInvalid()); }
		/// <summary>
		/// Text is always produced with OutputFormat.
		/// </summary>
		string IValueConverter<string, T>.Convert(T value) { return ToString(value, OutputFormat); }
		#endregion

		#region Converter Shortcut

		/// <summary>
		/// <see cref="String"/>型から<see cref="T"/>型へ値を解析を試し、できない場合は<see cref="ConstInvalid()"/>が返ります。
		/// </summary>
		/// <param name="text">文字列化されたこの<see cref="T"/>型の値を指定します。</param>
		/// <param name="format">不足情報を補完する書式を指定できます。<see cref="Nullable"/>の場合は<see cref="InputFormat"/>を適応します。</param>
		/// <returns><paramref name="text"/>から変換した<see cref="T"/>型の値を返します。</returns>
		public T ToValue(string text, NumberFormat format = null)
		{
			T result;
			// The parse result goes to Checker.ArgumentTrue, so a failed parse ends in that check
			// instead of returning the invalid value; a null format falls back to InputFormat.
			Checker.ArgumentTrue(TryParse(text, format ?? InputFormat, out result), 1, null);
			return result;
		}

		/// <summary>
		/// <see cref="String"/>型から<see cref="T"/>型へ値を解析を試し、できない場合は指定の<see cref="T"/>型の値を返します。
		/// </summary>
		/// <param name="text">文字列化されたこの<see cref="T"/>型の値を指定します。</param>
		/// <param name="errorValue">解析ができない場合に使用する既定値を指定します。</param>
		/// <param name="format">不足情報を補完する書式を指定できます。<see cref="Nullable"/>の場合は<see cref="InputFormat"/>を適応します。</param>
		/// <returns><paramref name="text"/>から変換した<see cref="T"/>型の値を返します。</returns>
		public T ToValue(string text, T errorValue, NumberFormat format = null)
		{
			T result;
			// Unlike the overload above, failure returns errorValue, and whatever the failed
			// TryParse wrote to result is dropped.
			if (TryParse(text, format ?? InputFormat, out result)) return result;
			return errorValue;
		}
		#endregion

		#region Function

		/// <summary>
		/// 指定した関数に対し規制がないかどうか検証します。
		/// </summary>
		/// <param name="delegates">検証する関数群を指定してください。</param>
		private static void CheckDelegate(params Delegate[] delegates)
		{
			// Each delegate is mapped to its method with GetPublicMethod, and the results pass
			// through Enumerable2.Where before the check.
			foreach (MethodInfo info in Enumerable2.Where(delegates.Select(d => d.GetPublicMethod())))
			{
				// Each method left after that must be static, or Checker.StateTrue rejects it
				// while the set's checked flag is still false.
				Checker.StateTrue(info.IsStatic, 1, null);
			}
		}

		#region Unary

		/// <summary>
		/// Unary delegates, filled by __UnaryF on first access to any unary property and then kept
		/// for the life of this instance.
		/// </summary>
		private Func<T, T> _UnaryPlus;
		private Func<T, T> _Negate;
		private Func<T, T> _Not;
		private Func<T, T> _OnesComplement;
		private Func<T, T> _Reciprocal;
		private Func<T, T> _Abs;
		private Func<T, T> _Sqrt;
		private Func<T, T> _Exp;
		private Func<T, T> _Ln;
		private Func<T, T> _Increment;
		private Func<T, T> _Decrement;
		/// <summary>
		/// Set only after CheckDelegate passes, so a failed check lets the next property access
		/// rebuild the unary set from the start.
		/// </summary>
		private bool __UnaryF_checked;

		/// <summary>
		/// 演算時に呼び出される四則演算構造を含む内部メソッドを取得します。
		/// </summary>
		private void __UnaryF()
		{
			// Returns at once when the set is already built, so later property reads only return
			// the stored field.
			if (__UnaryF_checked) return;
			// Each delegate is first built by NumericCalculator from this instance and a
			// FundamentalFunction; the SetFunc call below may overwrite it.
			_UnaryPlus = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.UnaryPlus);
			_Negate = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.Negate);
			_Not = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.Not);
			_OnesComplement = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.OnesComplement);
			_Reciprocal = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.Reciprocal);
			_Abs = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.Abs);
			_Sqrt = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.Sqrt);
			_Exp = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.Exp);
			_Ln = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.Ln);
			_Increment = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.Increment);
			_Decrement = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.Decrement);
			// Only eight of the eleven delegates go through this SetFunc overload, so UnaryPlus,
			// Increment and Decrement always keep the NumericCalculator version. The default
			// overload is empty, so without an override nothing changes.
			SetFunc(ref _Negate, ref _Not, ref _OnesComplement, ref _Reciprocal, ref _Abs, ref _Sqrt, ref _Exp, ref _Ln);
			// The check runs after SetFunc, so delegates supplied by a subclass are checked too.
			CheckDelegate(_UnaryPlus, _Negate, _Not, _OnesComplement, _Reciprocal, _Abs,_Sqrt, _Exp, _Ln, _Increment, _Decrement);
			__UnaryF_checked = true;
		}

		/// <summary>
		/// 演算時に呼び出される四則演算構造を含む内部メソッドを指定します。
		/// </summary>
		/// <param name="negate">関数NEGATEを作成します。</param>
		/// <param name="not">関数BIT_NOTを作成します。</param>
		/// <param name="onesComplement">関数ONES_COMPを作成します。</param>
		/// <param name="reciprocal">関数RECIPROCALを作成します。</param>
		/// <param name="abs">関数ABSを作成します。</param>
		/// <param name="sqrt">関数SQRTを作成します。</param>
		/// <param name="exp">関数EXPを作成します。</param>
		/// <param name="ln">関数LNを作成します。</param>
		protected virtual void SetFunc(ref Func<T, T> negate, ref Func<T, T> not, ref Func<T, T> onesComplement, ref Func<T, T> reciprocal, ref Func<T, T> abs, ref Func<T, T> sqrt, ref Func<T, T> exp, ref Func<T, T> ln)
		{
		}

		#endregion

		/// <summary>
		/// 値の正符号側の単項演算を行うメソッドの呼出しをカプセル化します。
		/// </summary>
		public Func<T, T> UnaryPlus { get { __UnaryF(); return _UnaryPlus; } }
		/// <summary>
		/// 値の否定(符号の逆と同じ)の単項演算を行うメソッドの呼出しをカプセル化します。
		/// </summary>
		public Func<T, T> Negate { get { __UnaryF(); return _Negate; } }
		/// <summary>
		/// 値のビットの論理否定の単項演算を行うメソッドの呼出しをカプセル化します。
		/// </summary>
		public Func<T, T> Not { get { __UnaryF(); return _Not; } }
		/// <summary>
		/// 値の1の補数の単項演算を行うメソッドの呼出しをカプセル化します。
		/// </summary>
		public Func<T, T> OnesComplement { get { __UnaryF(); return _OnesComplement; } }
		/// <summary>
		/// 値の逆数の単項演算を行うメソッドの呼出しをカプセル化します。
		/// </summary>
		public Func<T, T> Reciprocal { get { __UnaryF(); return _Reciprocal; } }
		/// <summary>
		/// 値の絶対値の単項演算を行うメソッドの呼出しをカプセル化します。
		/// </summary>
		public Func<T, T> Abs { get { __UnaryF(); return _Abs; } }
		/// <summary>
		/// 値の平方根の単項演算を行うメソッドの呼出しをカプセル化します。
		/// </summary>
		public Func<T, T> Sqrt { get { __UnaryF(); return _Sqrt; } }
		/// <summary>
		/// ネイピア数のべき乗(e^値)の単項演算を行うメソッドの呼出しをカプセル化します。
		/// </summary>
		public Func<T, T> Exp { get { __UnaryF(); return _Exp; } }
		/// <summary>
		/// 値の自然対数の単項演算を行うメソッドの呼出しをカプセル化します。
		/// </summary>
		public Func<T, T> Ln { get { __UnaryF(); return _Ln; } }

		/// <summary>
		/// インクリメント(++値)の単項演算を行うメソッドの呼出しをカプセル化します。
		/// </summary>
		public Func<T, T> Increment { get { __UnaryF(); return _Increment; } }
		/// <summary>
		/// デクリメント(--値)の単項演算を行うメソッドの呼出しをカプセル化します。
		/// </summary>
		public Func<T, T> Decrement { get { __UnaryF(); return _Decrement; } }
		#endregion

		#region Trigonometric

		/// <summary>
		/// Trigonometric and hyperbolic delegates, filled by __UnaryT independently of the other
		/// sets, so reading Sin does not build Negate or Add.
		/// </summary>
		private Func<T, T> _Sin;
		private Func<T, T> _Cos;
		private Func<T, T> _Tan;
		private Func<T, T> _Asin;
		private Func<T, T> _Acos;
		private Func<T, T> _Atan;
		private Func<T, T> _Sinh;
		private Func<T, T> _Cosh;
		private Func<T, T> _Tanh;
		private bool __UnaryT_checked;

		/// <summary>
		/// 演算時に呼び出される三角関数構造を含む内部メソッドを取得します。
		/// </summary>
		private void __UnaryT()
		{
			if (__UnaryT_checked) return;
			_Sin = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.Sin);
			_Cos = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.Cos);
			_Tan = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.Tan);
			_Asin = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.Asin);
			_Acos = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.Acos);
			_Atan = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.Atan);
			_Sinh = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.Sinh);
			_Cosh = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.Cosh);
			_Tanh = NumericCalculator.ToUnaryFunc<T>(this, FundamentalFunction.Tanh);
			// All nine trigonometric delegates are passed, so a subclass can replace any of them.
			// This SetFunc takes nine Func<T, T> arguments and the unary one takes eight, which is
			// how the two overloads are told apart.
			SetFunc(ref _Sin, ref _Cos, ref _Tan, ref _Asin, ref _Acos, ref _Atan,ref _Sinh,ref _Cosh,ref _Tanh);
			CheckDelegate(_Sin, _Cos, _Tan, _Asin, _Acos, _Atan, _Sinh, _Cosh, _Tanh);
			// As with the unary set, the flag is raised only after the check succeeds.
			__UnaryT_checked = true;
		}

		/// <summary>
		/// 演算時に呼び出される三角関数構造を含む内部メソッドを指定します。
		/// </summary>
		/// <param name="sin">関数SINを作成します。</param>
		/// <param name="cos">関数COSを作成します。</param>
		/// <param name="tan">関数TANを作成します。</param>
		/// <param name="asin">関数ARCSINを作成します。</param>
		/// <param name="acos">関数ARCCOSを作成します。</param>
		/// <param name="atan">関数ARCTANを作成します。</param>
		/// <param name="sinh">関数SINHを作成します。</param>
		/// <param name="cosh">関数COSHを作成します。</param>
		/// <param name="tanh">関数TANHを作成します。</param>
		protected virtual void SetFunc(ref Func<T, T> sin, ref Func<T, T> cos, ref Func<T, T> tan, ref Func<T, T> asin, ref Func<T, T> acos, ref Func<T, T> atan, ref Func<T, T> sinh, ref Func<T, T> cosh, ref Func<T, T> tanh)
		{
		}

		/// <summary>
		/// Each getter builds the whole trigonometric set on first use, then returns the stored
		/// delegate.
		/// </summary>
		public Func<T, T> Sin { get { __UnaryT(); return _Sin; } }
		public Func<T, T> Cos { get { __UnaryT(); return _Cos; } }
		public Func<T, T> Tan { get { __UnaryT(); return _Tan; } }
		public Func<T, T> Asin { get { __UnaryT(); return _Asin; } }
		public Func<T, T> Acos { get { __UnaryT(); return _Acos; } }
		public Func<T, T> Atan { get { __UnaryT(); return _Atan; } }
		public Func<T, T> Sinh { get { __UnaryT(); return _Sinh; } }
		public Func<T, T> Cosh { get { __UnaryT(); return _Cosh; } }
		public Func<T, T> Tanh { get { __UnaryT(); return _Tanh; } }
		#endregion

		#region Binary

		/// <summary>
		/// Binary operators taking two T operands and returning T.
		/// </summary>
		private Func<T, T, T> _Add;
		private Func<T, T, T> _Subtract;
		private Func<T, T, T> _Multiply;
		private Func<T, T, T> _Divide;
		private Func<T, T, T> _Modulo;
		private Func<T, T, T> _Power;
		private Func<T, T, T> _Log;
		private Func<T, T, T> _And;
		private Func<T, T, T> _Or;
		private Func<T, T, T> _ExclusiveOr;
		/// <summary>
		/// Logical forms returning bool, built with ToBinaryBooleanFunc.
		/// </summary>
		private Func<T, T, bool> _AndAlso;
		private Func<T, T, bool> _OrElse;
		/// <summary>
		/// Shifts and Pow take an int as second operand and are built with ToBinaryIntegerFunc;
		/// Power, by contrast, takes a T exponent.
		/// </summary>
		private Func<T, int, T> _LeftShift;
		private Func<T, int, T> _RightShift;
		private Func<T, int, T> _Pow;
		/// <summary>
		/// Guards __Binary the same way as the other two flags.
		/// </summary>
		private bool __Binary_checked;

		/// <summary>
		/// 演算時に呼び出される任意の演算構造を含む内部メソッドを取得します。
		/// </summary>
		private void __Binary()
		{
			// Builds once per instance, like __UnaryF. These fields are private and assigned only
			// here, so the ref parameters of SetFunc are the only way a subclass can change them.
			if (__Binary_checked) return;
			_Add = NumericCalculator.ToBinaryFunc<T>(this, FundamentalFunction.Add);
			_Subtract = NumericCalculator.ToBinaryFunc<T>(this, FundamentalFunction.Subtract);
			_Multiply = NumericCalculator.ToBinaryFunc<T>(this, FundamentalFunction.Multiply);
			_Divide = NumericCalculator.ToBinaryFunc<T>(this, FundamentalFunction.Divide);
			_Modulo = NumericCalculator.ToBinaryFunc<T>(this, FundamentalFunction.Modulo);
			_Power = NumericCalculator.ToBinaryFunc<T>(this, FundamentalFunction.Power);
			_Log = NumericCalculator.ToBinaryFunc<T>(this, FundamentalFunction.Log);
			_And = NumericCalculator.ToBinaryFunc<T>(this, FundamentalFunction.And);
			_Or = NumericCalculator.ToBinaryFunc<T>(this, FundamentalFunction.Or);
			_ExclusiveOr = NumericCalculator.ToBinaryFunc<T>(this, FundamentalFunction.ExclusiveOr);
			_AndAlso = NumericCalculator.ToBinaryBooleanFunc<T>(this, FundamentalFunction.AndAlso);
			_OrElse = NumericCalculator.ToBinaryBooleanFunc<T>(this, FundamentalFunction.OrElse);
			_LeftShift = NumericCalculator.ToBinaryIntegerFunc<T>(this, FundamentalFunction.LeftShift);
			_RightShift = NumericCalculator.ToBinaryIntegerFunc<T>(this, FundamentalFunction.RightShift);
			_Pow = NumericCalculator.ToBinaryIntegerFunc<T>(this, FundamentalFunction.Pow);
			// All fifteen binary delegates reach the fifteen-argument SetFunc overload; its
			// default does nothing.
			SetFunc(ref _Add, ref _Subtract, ref _Multiply, ref _Divide, ref _Modulo, ref _Power, ref _Log, ref _And, ref _Or, ref _ExclusiveOr, ref _AndAlso, ref _OrElse, ref _LeftShift, ref  _RightShift, ref  _Pow);
			// Static-method check after any overrides, as in the other sets.
			CheckDelegate(_Add, _Subtract, _Multiply, _Divide, _Modulo, _Power, _Log, _And, _Or, _ExclusiveOr, _AndAlso, _OrElse, _LeftShift, _RightShift, _Pow);
			__Binary_checked = true;
		}

		/// <summary>
		/// 演算時に呼び出される任意の演算構造を含む内部メソッドを指定します。
		/// </summary>
		/// <param name="add">関数ADDを作成します。</param>
		/// <param name="subtract">関数SUBTRACTを作成します。</param>
		/// <param name="multiply">関数MULTIPLYを作成します。</param>
		/// <param name="divide">関数DIVIDEを作成します。</param>
		/// <param name="modulo">関数MODULOを作成します。</param>
		/// <param name="power">関数POWERを作成します。</param>
		/// <param name="log">関数LOGを作成します。</param>
		/// <param name="and">関数BIT_ANDを作成します。</param>
		/// <param name="or">関数BIT_ORを作成します。</param>
		/// <param name="exclusiveOr">関数BIT_XORを作成します。</param>
		/// <param name="andAlso">関数ANDを作成します。</param>
		/// <param name="orElse">関数ORを作成します。</param>
		/// <param name="leftShift">関数LEFT_SHIFTを作成します。</param>
		/// <param name="rightShift">関数RIGHT_SHIFTを作成します。</param>
		/// <param name="pow">関数POWを作成します。</param>
		protected virtual void SetFunc(ref Func<T, T, T> add, ref Func<T, T, T> subtract, ref Func<T, T, T> multiply, ref Func<T, T, T> divide, ref Func<T, T, T> modulo, ref Func<T, T, T> power, ref Func<T, T, T> log, ref Func<T, T, T> and, ref Func<T, T, T> or, ref Func<T, T, T> exclusiveOr, ref Func<T, T, bool> andAlso, ref Func<T, T, bool> orElse, ref Func<T, int, T> leftShift, ref Func<T, int, T> rightShift, ref Func<T, int, T> pow)
		{
		}

		/// <summary>
		/// Each binary getter builds all fifteen delegates on first use; Log here takes two
		/// operands, unlike the one-operand Ln.
		/// </summary>
		public Func<T, T, T> Add { get { __Binary(); return _Add; } }
		public Func<T, T, T> Subtract { get { __Binary(); return _Subtract; } }
		public Func<T, T, T> Multiply { get { __Binary(); return _Multiply; } }
		public Func<T, T, T> Divide { get { __Binary(); return _Divide; } }
		public Func<T, T, T> Modulo { get { __Binary(); return _Modulo; } }
		public Func<T, T, T> Power { get { __Binary(); return _Power; } }
		public Func<T, T, T> Log { get { __Binary(); return _Log; } }
		public Func<T, T, T> And { get { __Binary(); return _And; } }
		public Func<T, T, T> Or { get { __Binary(); return _Or; } }
		public Func<T, T, T> ExclusiveOr { get { __Binary(); return _ExclusiveOr; } }
		public Func<T, T, bool> AndAlso { get { __Binary(); return _AndAlso; } }
		public Func<T, T, bool> OrElse { get { __Binary(); return _OrElse; } }
		public Func<T, int, T> LeftShift { get { __Binary(); return _LeftShift; } }
		public Func<T, int, T> RightShift { get { __Binary(); return _RightShift; } }
		public Func<T, int, T> Pow { get { __Binary(); return _Pow; } }
		#endregion
	}
}
