/*
 * Pairs a value of type T with an Indexes2 position in an immutable struct. Values come from the
 * constructors or from implicit conversions from a KeyValuePair, a Tuple or a bare element, which
 * gets the index (-1, -1). They go back out through ToKeyValue. Equality compares both the index
 * and the element, while the hash uses only the index.
 */
namespace PelsaVan.Numerics
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using PelsaVan;

	/// <summary>indexer付き要素</summary>
	/// <typeparam name="T">要素の型</typeparam>
	public struct Indexed2<T> : IEquatable<Indexed2<T>>
	{
		private readonly Indexes2 _index;
		private readonly T _element;

		/// <summary>
		/// Hides the inherited static object.Equals from IntelliSense and forwards to it, so a call
		/// through this type boxes both structs and ends in the instance Equals(object) below.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		/// <summary>静的 Equals (2 つのインスタンスが等しいかどうかを判断します)</summary>
		public static new bool Equals(object objA, object objB) { return object.Equals(objA, objB); }

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		/// <summary>静的 ReferenceEquals (指定された Object インスタンスが同一のインスタンスであるかどうかを判断します)</summary>
		public static new bool ReferenceEquals(object objA, object objB) { return object.ReferenceEquals(objA, objB); }


		/// <summary>(読取専用プロパティ) index</summary>
		public Indexes2 Index { get { return this._index; } }


		/// <summary>(読取専用プロパティ) element</summary>
		public T Element { get { return this._element; } }


		/// <summary>インスタンスを初期化します</summary>
		public Indexed2(Indexes2 index, T element) { this._index = index; this._element = element; }

		/// <summary>インスタンスを初期化します</summary>
		public Indexed2(int i, int j, T element) : this(new Indexes2(i, j), element) { }


		/// <summary>読み込み専用プロパティ。有効であるかどうかを示す値を取得します。</summary>
		public bool IsValid { get { return this.Index.IsValid; } }


		/// <summary>pair に変換します</summary>
		public KeyValuePair<Indexes2, T> ToKeyValue()
		{
			var p = TypeInference.KeyValuePair(this.Index, this.Element);
			return p;
		}

		/// <summary>暗黙的な変換</summary>
		public static implicit operator Indexed2<T>(T element) { return new Indexed2<T>(new Indexes2(-1, -1), element); }

		/// <summary>暗黙的な変換</summary>
		public static implicit operator Indexed2<T>(KeyValuePair<Indexes2, T> pair) { return new Indexed2<T>(pair.Key, pair.Value); }

		/// <summary>暗黙的な変換</summary>
		public static implicit operator Indexed2<T>(Tuple<Indexes2, T> pair) { return new Indexed2<T>(pair.Item1, pair.Item2); }

		/// <summary>明示的な変換</summary>
		public static explicit operator KeyValuePair<Indexes2, T>(Indexed2<T> value) { return value.ToKeyValue(); }


		/// <summary>静的演算子 既定の比較</summary>
		public static bool operator==(Indexed2<T> left, Indexed2<T> right) { return left.Equals(right); }

		/// <summary>静的演算子 既定の比較</summary>
		public static bool operator!=(Indexed2<T> left, Indexed2<T> right) { return !left.Equals(right); }

		/// <summary>IEquatable(Of {0}) productから既定の比較が定義されています。</summary>
		public bool Equals(Indexed2<T> other)
		{
			// Elements are compared with EqualityComparer<T>.Default, which accepts null elements
			// and uses IEquatable<T> when T implements it, so two null elements at equal indexes
			// count as equal.
			var b = this.Index == other.Index && EqualityComparer<T>.Default.Equals(this.Element, other.Element);
			return b;
		}

		/// <summary>Object から 既定の比較 が定義されています。</summary>
		public override bool Equals(object other)
		{
			// The exact-type check means a boxed Indexed2 of another T, or a bare T, is never
			// equal here, even though an implicit conversion from T exists.
			var b = other != null && other.GetType() == typeof(Indexed2<T>) && this.Equals((Indexed2<T>)other);

			return b;
		}


		/// <summary>Object からハッシュ化が定義されています。</summary>
		public override int GetHashCode()
		{
			// Only the index feeds the hash, so values that differ only in Element collide. This
			// still agrees with Equals, because equal values always share an index.
			var hash = this.Index.GetHashCode();
			return hash;
		}


		/// <summary>この string の定義に従った string を生成し返す。</summary>
		public override string ToString()
		{
			// The index text and the element are joined by a colon, and a null element is written
			// as the word null instead of calling ToString on it.
			var s = this.Index + ":" + (this.Element == null ? "null" : this.Element.ToString());
			return s;
		}
	}
}
