/*
 * Treats two-part values as a key and a value: KeyValuePair, Indexed, Indexes2, and the
 * System.Drawing points, sizes and rectangles. Each operation is delegated to
 * OperationInfo<TKey>.Info and OperationInfo<TValue>.Info for the parts. Subclasses only say how
 * to split a value (GetKey, GetValue) and how to rebuild it (Create). Constants, validity,
 * parsing, formatting, equality, ordering and hashing are all composed from the parts. The text
 * form is key, then a run of '|' or ',' characters, then value. ToString picks a separator longer
 * than any run inside either part, so TryParse, which splits at the longest run, finds the same
 * boundary again.
 */
using PelsaVan.Linq.Expressions;
using PelsaVan.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using PelsaVan.Numerics;
using System.Drawing;

namespace PelsaVan.ComponentModel
{
	public abstract class OperationInfoPair<T, TKey, TValue> : OperationInfo<T>
	{
		#region IsCheck

		protected abstract TKey GetKey(T value);

		protected abstract TValue GetValue(T value);

		#endregion

		#region Const

		protected abstract T Create(TKey key, TValue value);

		public override T ConstInt(int value)
		{
			// Numeric constants go into the value part and are paired with an invalid key.
			// Example: ConstInt(3) becomes Create(invalid key, 3).
			var k = OperationInfo.ConstInvalid<TKey>();
			var v = OperationInfo.ConstInt<TValue>(value);
			return Create(k, v);
		}

		public override T ConstReal(double value)
		{
			var k = OperationInfo.ConstInvalid<TKey>();
			var v = OperationInfo.ConstReal<TValue>(value);
			return Create(k, v);
		}

		public override T ConstInvalid()
		{
			var k = OperationInfo.ConstInvalid<TKey>();
			var v = OperationInfo.ConstInvalid<TValue>();
			return Create(k, v);
		}

		#endregion

		public override bool IsValid(T value)
		{
			// Valid only when both parts are valid.
			return OperationInfo.IsValid(GetKey(value))
				&& OperationInfo.IsValid(GetValue(value));
		}

		public override bool IsSameValue(T value, int compareValue)
		{
			// Only the value part is compared; the key is ignored.
			return OperationInfo.IsSameValue(GetValue(value), compareValue);
		}

		#region Parse

		public override bool IsParseDefined
		{
			get
			{
				var keyInfo = OperationInfo<TKey>.Info;
				var valueInfo = OperationInfo<TValue>.Info;
				// Parsing needs info objects for both parts, and each must be able to parse.
				return keyInfo != null
					&& valueInfo != null
					&& keyInfo.IsParseDefined
					&& valueInfo.IsParseDefined;
			}
		}

		public override bool TryParse(string s, NumberFormat format, out T result)
		{
			TKey key;
			TValue value;
			if (TryParse(s, format, out key, out value))
			{
				result = Create(key, value);
				return true;
			}

			// On failure the result is ConstInvalid() rather than default(T).
			result = ConstInvalid();
			return false;
		}
		protected static bool TryParse(string s, NumberFormat format, out TKey key, out TValue value)
		{
			Checker.ArgumentNotNull(s, 1, null);
			key = default(TKey);
			value = default(TValue);

			// Finds the runs of '|' and ','. MaxBy keeps those of greatest length, and the first
			// of them is taken. Example: "1,2||3,4" has runs ",", "||" and ",", so the text splits
			// at "||" into key "1,2" and value "3,4".
			var match = StringExtensions.Regex("[|,]+", RegexOptions.Compiled)
				.Matches(s)
				.Cast<Match>()
				.MaxBy(m => m.Length)
				.FirstOrDefault();

			// Text with no separator cannot be parsed.
			if (match == null || !match.Success)
				return false;

			var keyText = s.Substring(0, match.Index);
			var valueText = s.Substring(match.Index + match.Length);

			var keyInfo = OperationInfo<TKey>.Info;
			var valueInfo = OperationInfo<TValue>.Info;

			// Because && short-circuits, the value part is parsed only after the key part
			// succeeds.
			return keyInfo != null
				&& valueInfo != null
				&& keyInfo.TryParse(keyText, format, out key)
				&& valueInfo.TryParse(valueText, format, out value);
		}
		public override string ToString(T v, NumberFormat format)
		{
			Checker.ArgumentNotNull(format, 1, null);

			TKey key = GetKey(v);
			TValue value = GetValue(v);
			var keyText = OperationInfoConverter.ToString(key, format);
			var valueText = OperationInfoConverter.ToString(value, format);

			// Takes the longest separator run inside each part's own text, or null when there is
			// none.
			var keySplitter = StringExtensions.Regex("[|,]+", RegexOptions.Compiled)
							.Matches(keyText)
							.Cast<Match>()
							.MaxBy(m => m.Length)
							.Select(m => m.Value).FirstOrDefault();
			var valueSplitter = StringExtensions.Regex("[|,]+", RegexOptions.Compiled)
							.Matches(valueText)
							.Cast<Match>()
							.MaxBy(m => m.Length)
							.Select(m => m.Value).FirstOrDefault();

			// Example: key "1,2" and value "3,4" each contain ","; the longer run is chosen, and
			// on a tie the value's run wins. Its last character is then repeated to give ",,", so
			// the output is "1,2,,3,4", and TryParse splits at ",," again. When neither part
			// contains a separator, "|" is used, as in "5|7".
			if (keySplitter == null && valueSplitter == null)
				keySplitter = "|";
			else if (keySplitter == null || valueSplitter == null)
			{
				keySplitter = keySplitter ?? valueSplitter;
				keySplitter = keySplitter + keySplitter[keySplitter.Length - 1];
			}
			else
			{
				keySplitter = keySplitter.Length > valueSplitter.Length ? keySplitter : valueSplitter;
				keySplitter = keySplitter + keySplitter[keySplitter.Length - 1];
			}

			// An empty part is written as a single space.
			if (keyText.Length == 0)
				keyText = " ";
			if (valueText.Length == 0)
				valueText = " ";
			return keyText + keySplitter + valueText;
		}
		#endregion

		public override NumberFormat InputFormat
		{
			get
			{
				var keyCache = OperationInfo<TKey>.Info.Cash();
				// Uses the key part's format first, then the value part's, then the base default.
				return keyCache.IfNotNull(info => info.InputFormat) ?? (OperationInfo<TValue>.Info.Cash().IfNotNull(info => info.InputFormat) ?? base.InputFormat);
			}
		}

		public override NumberFormat OutputFormat
		{
			get
			{
				var keyCache = OperationInfo<TKey>.Info.Cash();
				return keyCache.IfNotNull(info => info.OutputFormat) ?? (OperationInfo<TValue>.Info.Cash().IfNotNull(info => info.OutputFormat) ?? base.OutputFormat);
			}
		}

		#region Basic

		public override bool Equals(T x, T y)
		{
			return Equals(GetKey(x), GetKey(y), GetValue(x), GetValue(y));
		}

		public override int Compare(T x, T y)
		{
			return Compare(GetKey(x), GetKey(y), GetValue(x), GetValue(y));
		}

		public override int GetHashCode(T obj)
		{
			return GetHashCode(GetKey(obj), GetValue(obj));
		}

		protected static bool Equals(TKey xKey, TKey yKey, TValue xValue, TValue yValue)
		{
			bool ret;

			// When a part has no info object, Object.Equals is used for it.
			var keyInfo = OperationInfo<TKey>.Info;
			if (keyInfo == null)
				ret = Object.Equals(xKey, yKey);
			else
				ret = keyInfo.Equals(xKey, yKey);

			var valueInfo = OperationInfo<TValue>.Info;
			if (valueInfo == null)
				ret = ret && Object.Equals(xValue, yValue);
			else
				ret = ret && valueInfo.Equals(xValue, yValue);

			return ret;
		}

		/// <summary>
		/// Orders by key first, and compares values only when the keys compare equal. A part
		/// without an info object yields only 0 or 1. Example: with no key info and unequal keys,
		/// ret is 1; the value branch then either skips the comparison or ORs into 1, so the result
		/// is 1.
		/// </summary>
		protected static int Compare(TKey xKey, TKey yKey, TValue xValue, TValue yValue)
		{
			int ret;

			var keyInfo = OperationInfo<TKey>.Info;
			if (keyInfo == null)
				ret = Object.Equals(xKey, yKey) ? 0 : 1;
			else
			{
				ret = keyInfo.Compare(xKey, yKey);
				if (ret != 0)
					return ret;
			}

			var valueInfo = OperationInfo<TValue>.Info;

			if (valueInfo == null)
				ret |= Object.Equals(xValue, yValue) ? 0 : 1;
			else
				ret = ret != 0 ? ret : valueInfo.Compare(xValue, yValue);

			return ret;
		}

		protected static int GetHashCode(TKey key, TValue value)
		{
			var keyInfo = OperationInfo<TKey>.Info;
			var valueInfo = OperationInfo<TValue>.Info;

			// The two part hashes are combined with XOR. When a part has no info object and is
			// null, it contributes 0.
			return (keyInfo == null ? (key == null ? 0 : key.GetHashCode()) : keyInfo.GetHashCode(key))
				 ^ (valueInfo == null ? (value == null ? 0 : value.GetHashCode()) : valueInfo.GetHashCode(value));
		}

		#endregion
	}

	/// <summary>
	/// T must implement IComparable&lt;T&gt; and IEquatable&lt;T&gt;. Equality and ordering use
	/// OperationInfo.ValueEquals and ValueCompare on whole values instead of the part-wise
	/// versions, while hashing stays part-wise.
	/// </summary>
	public abstract class OperationInfoPairComparable<T, TKey, TValue> : OperationInfoPair<T, TKey, TValue>
		where T : IComparable<T>, IEquatable<T>
	{
		public sealed override bool Equals(T x, T y)
		{
			return OperationInfo.ValueEquals(x, y);
		}
		public sealed override int Compare(T x, T y)
		{
			return OperationInfo.ValueCompare(x, y);
		}
	}

	/// <summary>
	/// The Key is the key part and the Value is the value part.
	/// </summary>
	public class OperationInfoKeyValuePair<TKey, TValue> : OperationInfoPair<KeyValuePair<TKey, TValue>, TKey, TValue>
	{
		protected sealed override TKey GetKey(KeyValuePair<TKey, TValue> value)
		{
			return value.Key;
		}

		protected sealed override TValue GetValue(KeyValuePair<TKey, TValue> value)
		{
			return value.Value;
		}

		protected sealed override KeyValuePair<TKey, TValue> Create(TKey key, TValue value)
		{
			return new KeyValuePair<TKey, TValue>(key, value);
		}
	}

	/// <summary>
	/// Index is the key and Element is the value.
	/// </summary>
	public class OperationInfoIndexed<T> : OperationInfoPairComparable<Indexed<T>, int, T>
	{
		protected override int GetKey(Indexed<T> value)
		{
			return value.Index;
		}

		protected override T GetValue(Indexed<T> value)
		{
			return value.Element;
		}

		protected override Indexed<T> Create(int key, T value)
		{
			return new Indexed<T>(key, value);
		}
	}

	public class OperationInfoIndexes2 : OperationInfoPairComparable<Indexes2, int, int>
	{
		protected override int GetKey(Indexes2 value)
		{
			return value.I;
		}

		protected override int GetValue(Indexes2 value)
		{
			return value.J;
		}

		protected override Indexes2 Create(int key, int value)
		{
			return new Indexes2(key, value);
		}
	}

	/// <summary>
	/// X is the key and Y is the value; the size classes below map Width and Height the same way.
	/// </summary>
	public class OperationInfoPoint : OperationInfoPair<Point, int, int>
	{
		protected override int GetKey(Point value)
		{
			return value.X;
		}

		protected override int GetValue(Point value)
		{
			return value.Y;
		}

		protected override Point Create(int key, int value)
		{
			return new Point(key, value);
		}
	}

	public class OperationInfoPointF : OperationInfoPair<PointF, float, float>
	{
		protected override float GetKey(PointF value)
		{
			return value.X;
		}

		protected override float GetValue(PointF value)
		{
			return value.Y;
		}

		protected override PointF Create(float key, float value)
		{
			return new PointF(key, value);
		}
	}

	public class OperationInfoSize : OperationInfoPair<Size, int, int>
	{
		protected override int GetKey(Size value)
		{
			return value.Width;
		}

		protected override int GetValue(Size value)
		{
			return value.Height;
		}

		protected override Size Create(int key, int value)
		{
			return new Size(key, value);
		}
	}

	public class OperationInfoSizeF : OperationInfoPair<SizeF, float, float>
	{
		protected override float GetKey(SizeF value)
		{
			return value.Width;
		}

		protected override float GetValue(SizeF value)
		{
			return value.Height;
		}

		protected override SizeF Create(float key, float value)
		{
			return new SizeF(key, value);
		}
	}

	/// <summary>
	/// Location is the key and Size is the value, so the text nests. Example: if they format as
	/// "1|2" and "3|4", the chosen separator is "||", giving "1|2||3|4", which TryParse splits at
	/// "||".
	/// </summary>
	public class OperationInfoRectangle : OperationInfoPair<Rectangle, Point, Size>
	{
		protected override Point GetKey(Rectangle value)
		{
			return value.Location;
		}

		protected override Size GetValue(Rectangle value)
		{
			return value.Size;
		}

		protected override Rectangle Create(Point key, Size value)
		{
			return new Rectangle(key, value);
		}
	}

	public class OperationInfoRectangleF : OperationInfoPair<RectangleF, PointF, SizeF>
	{
		protected override PointF GetKey(RectangleF value)
		{
			return value.Location;
		}

		protected override SizeF GetValue(RectangleF value)
		{
			return value.Size;
		}

		protected override RectangleF Create(PointF key, SizeF value)
		{
			return new RectangleF(key, value);
		}
	}
}
