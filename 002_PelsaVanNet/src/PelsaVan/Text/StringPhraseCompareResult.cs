/*
 * Packs the outcome of a phrase comparison into an immutable value made of StringCompareOptions
 * flags plus a flag saying whether the first string was longer. Instances come from the implicit
 * conversions from an option value or a bool, or from FirstIsLong, SecondIsLong and Combine, which
 * each build a new struct rather than change one. Ordering, equality and hashing look only at the
 * integer value of the options, so the length flag matters only to ToInt, Combine and ToString.
 * ToString reads option lists from StringPhraseComparers to name the set bits.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace PelsaVan.Text
{
	/// <summary>
	/// 表示一个字符串语句比较结果。
	/// </summary>
	public struct StringPhraseCompareResult : IEquatable<StringPhraseCompareResult>, IComparable<StringPhraseCompareResult>, IComparable
	{
		/// <summary>
		/// The conditions this result carries, and the only input to ordering, equality and
		/// hashing.
		/// </summary>
		readonly StringCompareOptions _option;
		/// <summary>
		/// Read by FirstIsLonger, ToInt, Combine and ToString, and never by equality.
		/// </summary>
		readonly bool _first_longer;

		/// <summary>
		/// 比较两个对象是否相等。
		/// </summary>
		/// <param name="objA">第一个对象。</param>
		/// <param name="objB">第二个对象。</param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new static bool Equals(object objA, object objB)
		{
			// Hides the inherited static member, marked never-browsable, and only forwards to
			// Object.Equals.
			return Object.Equals(objA, objB);
		}

		/// <summary>
		/// 比较两个对象引用是否相等。
		/// </summary>
		/// <param name="objA">第一个对象。</param>
		/// <param name="objB">第二个对象。</param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new static bool ReferenceEquals(object objA, object objB)
		{
			return Object.ReferenceEquals(objA, objB);
		}

		/// <summary>
		/// 语句比较条件。
		/// </summary>
		public StringCompareOptions Options
		{
			get { return _option; }
		}

		/// <summary>
		/// 值为 <see cref="bool"/> 类型，若进行比较而得到的是左边长于右边则返回 <c><value>true</value></c>，否则返回 <c><value>false</value></c>。当被比较的两个语句完全一致时，该值无参考意义。
		/// </summary>
		public bool FirstIsLonger
		{
			get { return _first_longer; }
		}

		/// <summary>
		/// 确定两个字符串语句与语义是否绝对不相符。
		/// </summary>
		public bool IsAbsolutelyDifferent
		{
			// True when either extension check on the options reports it.
			get { return _option.CompareResultDifferent() || _option.InvalidString(); }
		}

		/// <summary>
		/// 指定比较结果中，被比较的第一个字符串的字符长度大于第二个。
		/// </summary>
		/// <param name="firstIsLonger"></param>
		/// <returns>一个负责语句比较的结构。</returns>
		public StringPhraseCompareResult FirstIsLong(bool firstIsLonger = true)
		{
			// Keeps the current options and replaces only the length flag; calling it with no
			// argument sets the flag to true.
			return new StringPhraseCompareResult(Options, firstIsLonger);
		}

		/// <summary>
		/// 指定比较结果中，被比较的第二个字符串的字符长度大于第一个。
		/// </summary>
		/// <returns>一个负责语句比较的结构。</returns>
		public StringPhraseCompareResult SecondIsLong()
		{
			// Gives the same result as FirstIsLong(false).
			return new StringPhraseCompareResult(Options, false);
		}

		/// <summary>
		/// 根据语句比较条件与缺省配置转换为一个正负整数。
		/// </summary>
		/// <param name="mask"></param>
		/// <returns></returns>
		public int ToInt(StringCompareOptions mask)
		{
			// Masks the option bits, then takes the sign from the length flag. For example,
			// options of value 6 with mask 2 give 2 when the first is longer and -2 otherwise; a
			// mask that shares no bits gives 0 whatever the flag.
			return (_first_longer ? 1 : -1) * ((int)_option & (int)mask);
		}

		/// <summary>
		/// 将两个语句比较结果逻辑或运算。
		/// </summary>
		/// <param name="left">第一个结果。</param>
		/// <param name="right">第二个结果。</param>
		/// <returns>二进制或运算的结果。</returns>
		public static StringPhraseCompareResult operator |(StringPhraseCompareResult left, StringPhraseCompareResult right)
		{
			// Operator form of Combine, so a | b is the same as Combine(a, b).
			var result = Combine(left, right);
			return result;
		}

		/// <summary>
		/// 返回显示相似程度更小的一个实例。
		/// </summary>
		/// <param name="a">第一个。</param>
		/// <param name="b">第二个。</param>
		public static StringPhraseCompareResult Equaler(StringPhraseCompareResult a, StringPhraseCompareResult b)
		{
			// Orders by the option value through CompareTo; on a tie a is returned, even if its
			// length flag differs from b's.
			if (a <= b)
				return a;
			return b;
		}

		/// <summary>
		/// 返回显示相似程度更大的一个实例。
		/// </summary>
		/// <param name="a">第一个。</param>
		/// <param name="b">第二个。</param>
		public static StringPhraseCompareResult Differ(StringPhraseCompareResult a, StringPhraseCompareResult b)
		{
			// On a tie a is returned, as in Equaler.
			if (a >= b)
				return a;
			return b;
		}

		/// <summary>
		/// 将某个语句其他属性合并到另一个结果中。
		/// </summary>
		/// <param name="a">另一个结果。</param>
		/// <param name="b">被合并的结果。</param>
		/// <returns>添加该条件后的新结果。</returns>
		public static StringPhraseCompareResult Combine(StringPhraseCompareResult a, StringPhraseCompareResult b)
		{
			// Merges both parts with OR: the option bits are united, and the length flag is true
			// if either input has it set.
			StringPhraseCompareResult result = new StringPhraseCompareResult(a.Options | b.Options, a.FirstIsLonger | b.FirstIsLonger);
			return result;
		}

		/// <summary>
		/// Private, so callers get instances only through the conversions and factory members
		/// above.
		/// </summary>
		StringPhraseCompareResult(StringCompareOptions option, bool firstIsLonger)
		{
			_option = option;
			_first_longer = firstIsLonger;
		}

		/// <summary>
		/// 根据语句比较条件创建一个新的比较结构。
		/// </summary>
		/// <param name="option">所设定条件。</param>
		/// <returns>相应的比较结构。</returns>
		public static implicit operator StringPhraseCompareResult(StringCompareOptions option)
		{
			// The length flag starts as false; call FirstIsLong afterwards to set it.
			return new StringPhraseCompareResult(option, false);
		}

		/// <summary>
		/// 根据语句大小比较创建一个新的比较结构。
		/// </summary>
		/// <param name="firstIsLonger">第一个的长度是否大于第二个。</param>
		/// <returns>相应的比较结构。</returns>
		public static implicit operator StringPhraseCompareResult(bool firstIsLonger)
		{
			// A bare bool becomes a CompletelyEquals result, so it equals any other
			// CompletelyEquals result whatever its flag.
			return new StringPhraseCompareResult(StringCompareOptions.CompletelyEquals, firstIsLonger);
		}

		/// <summary>
		/// 比较另外一个结构实例，确定该实例是否在当前实例的语句比较条件之前、之后或者两者相等。
		/// </summary>
		/// <param name="other">需要比较的另一个实例。</param>
		/// <returns>该实例在当前实例的语句比较条件的位置。</returns>
		public int CompareTo(StringPhraseCompareResult other)
		{
			// Plain difference of the option integers: values 4 and 1 give 3, so only the sign
			// carries meaning.
			var result = (int)_option - (int)other.Options;
			return result;
		}

		/// <summary>
		/// 比较另外一个对象，确定该实例是否在当前实例的语句比较条件之前、之后或者两者相等。
		/// </summary>
		/// <param name="obj">需要比较的另一个对象。</param>
		/// <returns>该实例在当前实例的语句比较条件的位置。</returns>
		public int CompareTo(object obj)
		{
			// Null, or any other type including a boxed StringCompareOptions, makes this instance
			// count as the greater one.
			if (obj == null || obj.GetType() != typeof(StringPhraseCompareResult))
				return 1;
			var result = CompareTo((StringPhraseCompareResult)obj);
			return result;
		}

		/// <summary>
		/// 检查一个字符串语句比较结果是否小于或等于另一个。<c>==</c> 仍然是严格的比较。
		/// </summary>
		public static bool operator <=(StringPhraseCompareResult left, StringPhraseCompareResult right)
		{
			// All relational operators reduce to the sign of CompareTo, so two results that differ
			// only in FirstIsLonger satisfy both <= and >=.
			var result = left.CompareTo(right) <= 0;
			return result;
		}

		/// <summary>
		/// 检查一个字符串语句比较结果是否小于另一个。
		/// </summary>
		public static bool operator <(StringPhraseCompareResult left, StringPhraseCompareResult right)
		{
			var result = left.CompareTo(right) < 0;
			return result;
		}

		/// <summary>
		/// 检查一个字符串语句比较结果是否大于或等于另一个。<c>==</c> 仍然是严格的比较。
		/// </summary>
		public static bool operator >=(StringPhraseCompareResult left, StringPhraseCompareResult right)
		{
			var result = left.CompareTo(right) >= 0;
			return result;
		}

		/// <summary>
		/// 检查一个字符串语句比较结果是否大于另一个。
		/// </summary>
		public static bool operator >(StringPhraseCompareResult left, StringPhraseCompareResult right)
		{
			var result = left.CompareTo(right) > 0;
			return result;
		}

		/// <summary>
		/// 检查一个字符串语句比较结果是否与另一个严格地相等。
		/// </summary>
		public static bool operator ==(StringPhraseCompareResult left, StringPhraseCompareResult right)
		{
			// Uses the same options-only test as Equals; the length flag is not checked.
			return left.Equals(right);
		}

		/// <summary>
		/// 检查一个字符串语句比较结果是否与另一个绝不相等。
		/// </summary>
		public static bool operator !=(StringPhraseCompareResult left, StringPhraseCompareResult right)
		{
			return !left.Equals(right);
		}

		/// <summary>
		/// 检查一个语句比较结构是否等于另一个。
		/// </summary>
		/// <param name="other">被比较的另一个实例。</param>
		/// <returns>是否相等。</returns>
		public bool Equals(StringPhraseCompareResult other)
		{
			// The length flag is left out so that equality agrees with CompareTo returning 0 and
			// with GetHashCode.
			return _option == other.Options;
		}

		/// <summary>
		/// 检查一个对象是否等于当前语句比较结构的条件。若被检查的对象不是 <see cref="StringPhraseCompareResult"/> 类型，则永远返回假。
		/// </summary>
		/// <param name="obj">被比较的另一个对象。</param>
		/// <returns>是否相等。</returns>
		public override bool Equals(object obj)
		{
			// An exact type check, so a boxed option value returns false; the implicit conversion
			// is not applied here.
			if (obj == null || obj.GetType() != typeof(StringPhraseCompareResult))
				return false;
			var result = Equals((StringPhraseCompareResult)obj);
			return result;
		}

		/// <summary>
		/// 检索此对象实例的哈希代码。
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Hashes only the options, which keeps it consistent with Equals.
			return _option.GetHashCode();
		}

		/// <summary>
		/// 返回描述当前结构实例的且用语句比较具体类型的字符串。
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			var opt = _option;
			// Returns early for CompletelyEquals, so the length flag is not shown in this case.
			if (opt == StringCompareOptions.CompletelyEquals)
				return "CompletelyEquals";

			// A deferred query that keeps each listed option sharing a bit with the current
			// options and strips fixed words from its name. Any and Concat below each enumerate it
			// again.
			var ignoreNames = StringPhraseComparers.LetterIgnoreOptions
				.Concat(StringPhraseComparers.WordCompareOptions)
				.Concat(StringPhraseComparers.PhraseCompareOptions)
				.Where(opt2 =>
						(opt2 & opt) != 0)
				.Select(opt2 =>
						opt2.ToString()
						  .Replace("Ignore", "")
						  .Replace("CompletelyEquals", "")
						  .Replace("None", "")
						  .Replace(", ", ""));

			// Filters the divide options the same way, stripping "Divide" instead of "Ignore".
			var divideNames = StringPhraseComparers.DivideOptions
				.Where(
					opt2 =>
					(opt2 & opt) != 0)
				.Select(opt2 =>
						opt2.ToString()
							.Replace("Divide", "")
							.Replace("CompletelyEquals", "")
							.Replace("None", "")
							.Replace(", ", ""));

			// Parts are assembled in a fixed order: an optional "-" when the first string is
			// longer, then the bracketed Ignore group, then the bracketed Divide group.
			var parts = Enumerable.Empty<string>();
			if (_first_longer)
				parts = parts.ConcatItem("-");
			if (ignoreNames.Any())
				parts = parts.ConcatItem("Ignore[").Concat(ignoreNames).ConcatItem("]");
			if (divideNames.Any())
				parts = parts.ConcatItem("Divide[").Concat(divideNames).ConcatItem("]");
			// If no listed option matches and the flag is false, parts is still empty here.
			var result = parts.ToSingleString(" ");
			return result;
		}
	}
}
