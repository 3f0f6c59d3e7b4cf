using System;
using System.Collections.Generic;
using System.Linq;

namespace PelsaVan.Numerics
{
    /// <summary>
    /// 以 index 作爲 <see cref="Indexed{T}"/> 主要識別鍵,作為比較、等式(equality),與雜湊碼(hash code)的依據(object),內部以 Index + 1 儲存。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public struct Indexed<T> : IEquatable<Indexed<T>>, IComparable<Indexed<T>>, IComparable
    {
        /// <summary>
        /// Index is stored plus one so that default(Indexed&lt;T&gt;), whose field is 0, reads as
        /// Index -1 and counts as invalid. For example, new Indexed&lt;T&gt;(3, e) stores 4.
        /// </summary>
        readonly int _index_inc;
        readonly T _element;
        /// <summary>
        /// The new modifier hides the inherited static from completion lists, while calls still
        /// forward to the object statics unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static new bool Equals(object objA, object objB)
        {
            return object.Equals(objA, objB);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static new bool ReferenceEquals(object objA, object objB)
        {
            return object.ReferenceEquals(objA, objB);
        }

        public int Index { get { return _index_inc - 1; } }
        public T Element { get { return _element; } }

        public Indexed(int index, T element)
        {
            _index_inc = index + 1;
            _element = element;
        }//eof constructor

        /// <summary>
        /// 判定 <see cref="Indexed{T}"/> 的 <see cref="Indexed{T}.Index"/> 是否爲非負整數。
        /// </summary>
        public bool IsValid { get { return this.Index >= 0; } }

        /// <summary>
        /// 轉換：<see cref="Indexed{T}"/> =&gt; <see cref="KeyValuePair{TKey,TValue}"/>&lt;<see cref="int"/>,T&gt;
        /// </summary>
        /// <returns></returns>
        public KeyValuePair<int, T> ToKeyValue()
        {
            KeyValuePair<int, T> ans = new KeyValuePair<int, T>(this.Index, this.Element);
            return ans;
        }//eof method

        /// <summary>
        /// 【單】隱式轉型
        /// </summary>
        public static implicit operator Indexed<T>(T element)
        {
            // Index -1 marks an element with no position. Its stored field is 0, the same as
            // default, so IsValid is false.
            return new Indexed<T>(-1, element);
        }//eof method

        /// <summary>
        /// 【偶】轉型到 <see cref="Indexed{T}"/> （隱式）
        /// </summary>
        public static implicit operator Indexed<T>(KeyValuePair<int /*Index*/, T> pair)
        {
            return new Indexed<T>(pair.Key, pair.Value);
        }//eof method
        /// <summary>
        /// 【偶】轉型到 <see cref="Indexed{T}"/> （隱式）
        /// </summary>
        public static implicit operator Indexed<T>(Tuple<int /*Index*/, T> pair)
        {
            return new Indexed<T>(pair.Item1, pair.Item2);
        }//eof method
        /// <summary>
        /// 【偶】不是真的轉型，而是轉換成 <see cref="KeyValuePair{TKey,TValue}"/>&lt;<see cref="int"/>,T&gt; （顯示）
        /// </summary>
        public static explicit operator KeyValuePair<int /*Index*/, T>(Indexed<T> value)
        {
            return value.ToKeyValue();
        }//eof method


        /// <summary>
        /// 以 <see cref="Index"/> 來識別及比較，Index 相同時再比較 Element。
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(Indexed<T> other)
        {
            // Order is decided by Index first. Elements are compared only when the indices match.
            if (this.Index != other.Index)
                return this.Index - other.Index;

            IComparable ic0 = this.Element as IComparable, ic1 = other.Element as IComparable;
            // Whichever element is IComparable does the comparing. When only the other element is,
            // its result is negated so the sign still means this against other. When neither is,
            // the result is 0, so CompareTo can return 0 for two values that Equals reports as
            // different.
            return ic0 != null ? ic0.CompareTo(other.Element) : (ic1 != null ? -ic1.CompareTo(this.Element) : 0);
        }//eof method

        /// <summary>
        /// 實作 <see cref="IComparable"/> 的對象類型為 <see cref="Indexed{T}"/>。
        /// </summary>
        public int CompareTo(object obj)
        {
            // A null, or any other type including an Indexed of another T, returns 1, so it sorts
            // before this.
            if (obj == null || obj.GetType() != typeof(Indexed<T>))
                return 1;

            int ans = this.CompareTo((Indexed<T>)obj);
            return ans;
        }//eof method

        public static bool operator <=(Indexed<T> left, Indexed<T> right)
        {
            bool ans = left.CompareTo(right) <= 0;
            return ans;
        }//eof method
        public static bool operator <(Indexed<T> left, Indexed<T> right)
        {
            bool ans = left.CompareTo(right) < 0;
            return ans;
        }//eof method
        public static bool operator >=(Indexed<T> left, Indexed<T> right)
        {
            bool ans = left.CompareTo(right) >= 0;
            return ans;
        }//eof method
        public static bool operator >(Indexed<T> left, Indexed<T> right)
        {
            bool ans = left.CompareTo(right) > 0;
            return ans;
        }//eof method

        public static bool operator ==(Indexed<T> left, Indexed<T> right)
        {
            return left.Equals(right);
        }//eof method
        public static bool operator !=(Indexed<T> left, Indexed<T> right)
        {
            return !left.Equals(right);
        }//eof method
        public bool Equals(Indexed<T> other)
        {
            bool ans = this.Index == other.Index && object.Equals(this.Element, other.Element);
            return ans;
        }//eof method
        public override bool Equals(object other)
        {
            // The exact type check means a boxed Indexed of a different T is never equal, even
            // with the same index and element.
            if (other == null || other.GetType() != typeof(Indexed<T>))
                return false;

            bool ans = this.Equals((Indexed<T>)other);
            return ans;
        }//eof method

        /// <summary>
        /// Only Index is hashed. Values equal under Equals always share an Index, so they also
        /// share a hash. Different elements at the same index collide.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Index.GetHashCode();
        }//eof method

        public override string ToString()
        {
            string ans = this.Index.ToString() + ":" + (this.Element == null ? "null" : this.Element.ToString());
            return ans;
        }//eof method
    }//eof struct
}//PelsaVan.Numerics
