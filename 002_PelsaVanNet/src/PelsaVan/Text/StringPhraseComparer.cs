using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PelsaVan.Text
{
	/// <summary>
	/// 表示一个进行语句比较的比较器。
	/// </summary>
	public class StringPhraseComparer : StringComparer
	{
		/// <summary>
		/// Set by the constructor and changed only through the protected setter.
		/// </summary>
		StringCompareOptions _option;

		/// <summary>
		/// 比较两个字符串是否语义相等。
		/// </summary>
		/// <param name="objA">第一个字符串。</param>
		/// <param name="objB">第二个字符串。</param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new static bool Equals(object objA, object objB)
		{
			return Object.Equals(objA, objB);
		}

		/// <summary>
		/// 比较两个字符串引用是否相等。
		/// </summary>
		/// <param name="objA">第一个字符串。</param>
		/// <param name="objB">第二个字符串。</param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new static bool ReferenceEquals(object objA, object objB)
		{
			return Object.ReferenceEquals(objA, objB);
		}

		/// <summary>
		/// 当重写了 <see cref="M:System.Collections.Generic.EqualityComparer`1.GetHashCode(`0)"/> 方法之后，若未重写 <see cref="M:System.Collections.Generic.EqualityComparer`1.Equals(`0,`0)"/> 方法将导致异常(发现于 System.Core.dll)，但是该重写并非任何时候均需要，故宣布为密封方法。
		/// </summary>
		/// <param name="obj">一个对象。</param>
		/// <returns>是否相等。</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public sealed override bool Equals(object obj)
		{
			return base.Equals(obj);
		}

		/// <summary>
		/// 当 <see cref="M:System.Collections.Generic.EqualityComparer`1.Equals(`0,`0)"/> 方法必要时隐式调用该方法，因此宣布为密封方法。
		/// </summary>
		/// <returns>当前实例的散列码。</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public sealed override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// 用于配置是否进行语句比较，若为精确比较（<see cref="StringCompareOptions.CompletelyEquals"/>），则与 <see cref="StringComparer.Ordinal"/> 等效。
		/// </summary>
		/// <param name="option">指示所使用的使用语句比较条件。</param>
		public StringPhraseComparer(StringCompareOptions option = StringCompareOptions.CompoundDefaultLabelSearch)
		{
			_option = option;
		}

		/// <summary>
		/// 使用语句比较条件。
		/// </summary>
		public StringCompareOptions Option
		{
			get
			{
				return _option;
			}
			protected set
			{
				_option = value;
			}
		}

		/// <summary>
		/// 比较两个字符串语句关系。
		/// </summary>
		/// <param name="x">第一个。</param>
		/// <param name="y">第二个。</param>
		/// <returns>指示语句关系的逻辑值，若所指定条件为完全相等则为 <see cref="StringCompareOptions.CompletelyEquals "/>，否则返回的值与忽略设定条件有关。第一项为比较时，若左边比右边长返回 <c><value>true</value></c>，<c><value>false</value></c> 的情况则相反；第二项为比较时，忽略为 <c>-1</c>，保留为 <c>1</c>；第三项为未忽略的比较项目。</returns>
		public sealed override int Compare(string x, string y)
		{
			// Not a plain -1/0/1 result. Null sorts first with magnitude int.MinValue / 2;
			// otherwise the value is nonzero only when the match needed option bits this comparer
			// does not allow.
			return StringPhraseComparers.StringCompare(_option, x, y);
		}

		/// <summary>
		/// 确定两个字符串在该实例的比较类型中是否相等。
		/// </summary>
		/// <param name="x">第一个字符串。</param>
		/// <param name="y">第二个字符串。</param>
		/// <returns>是否相等。</returns>
		public sealed override bool Equals(string x, string y)
		{
			// True unless the comparison comes out Different or InvalidString, so two empty
			// strings are unequal.
			return StringPhraseComparers.StringEquals(_option, x, y);
		}

		/// <summary>
		/// 返回由该实例的比较类型指定的指定对象的哈希代码。
		/// </summary>
		/// <param name="obj">要计算其哈希代码的字符串。</param>
		/// <returns>指示性的值。</returns>
		public sealed override int GetHashCode(string obj)
		{
			// Word and phrase modes let strings with different letters compare equal, so every
			// string hashes to 0 then, keeping equal strings together at the cost of one bucket.
			// Otherwise ignored characters are removed and case is folded. The folding happens
			// even without IgnoreCase, which only adds collisions.
			return obj == null || (_option.PhraseCompareMode() | _option.WordCompareMode()) != 0 ? 0 : _option.Remove(obj).ToUpper().GetHashCode();
		}
	}
}
