using System;
using System.Drawing;

namespace PelsaVan.Numerics
{
    /// <summary>
    /// 以字符位置表示二維下標 [i,j]，下標不大於 0 時 <see cref="IsValid"/> 不成立，代表著空白、不適用。
    /// </summary>
    public struct Indexes2 : IEquatable<Indexes2>, IComparable<Indexes2>, IComparable
    {
        /// <summary>
        /// Stores i + 1 so that default(Indexes2) reads back as I = -1, J = -1, which fails
        /// IsValid.
        /// </summary>
        int _i_inc;
        int _j_inc;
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

        /// <summary>
        /// Unchecked wrap makes int.MaxValue round-trip: MaxValue + 1 becomes MinValue, then
        /// MinValue - 1 gives MaxValue again.
        /// </summary>
        public int I { get { return _i_inc - 1; } }
        public int J { get { return _j_inc - 1; } }

        public Indexes2(int i, int j)
        {
            _i_inc = i + 1;
            _j_inc = j + 1;
        }//eof constructor
        public Indexes2(Point point)
            : this(point.X, point.Y)
        { }//eof constructor
        /// <summary>
        /// Zero counts as invalid too, so [0,3] and the default value are both blank.
        /// </summary>
        public bool IsValid { get { return this.I > 0 && this.J > 0; } }

        /// <summary>
        /// 以 [i,j] 的方式轉型爲 <see cref="System.Drawing.Point"/>(i,j)。
        /// </summary>
        /// <returns></returns>
        public Point ToPoint()
        {
            return new Point(this.I, this.J);
        }//eof method

        /// <summary>
        /// dj 正值代表往右字符操作(ie Next char)，負值代表往左字符操作(ie Previous char)。
        /// </summary>
        /// <param name="di"></param>
        /// <param name="dj"></param>
        /// <returns></returns>
        public Indexes2 Offset(int di, int dj)
        {
            // Not clamped, so moving left from J = 1 gives J = 0, which is invalid.
            return new Indexes2(this.I + di, this.J + dj);
        }//eof method

        /// <summary>
        /// 【群運算】
        /// </summary>
        public static bool operator ==(Indexes2 left, Indexes2 right)
        {
            return left.Equals(right);
        }//eof method
        /// <summary>
        /// 【群運算】
        /// </summary>
        public static bool operator !=(Indexes2 left, Indexes2 right)
        {
            return !left.Equals(right);
        }//eof method

        /// <summary>
        /// 【偶】轉型到 <see cref="Indexes2"/> （隱式）
        /// </summary>
        public static implicit operator Indexes2(Point point)
        {
            return new Indexes2(point.X, point.Y);
        }//eof method
        /// <summary>
        /// 【偶】轉型到 <see cref="Indexes2"/> （隱式）
        /// </summary>
        public static implicit operator Indexes2(Tuple<int, int> pair)
        {
            // A null pair throws NullReferenceException on Item1.
            return new Indexes2(pair.Item1, pair.Item2);
        }//eof method
        /// <summary>
        /// 【偶】不是真的轉型，而是轉換成 <see cref="System.Drawing.Point"/> （顯示）
        /// </summary>
        public static explicit operator Point(Indexes2 value)
        {
            return value.ToPoint();
        }//eof method


        /// <summary>
        /// 實作 IComparable{Indexes2}，先比較 I 再比較 J。
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(Indexes2 other)
        {
            if (this.I != other.I)
                return this.I - other.I;
            return this.J - other.J;
        }//eof method

        /// <summary>
        /// 已實作 IComparable 的對象類型爲 <see cref="Indexes2"/>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // A null or non-Indexes2 argument returns 1, so this value sorts after it.
            if (obj == null || obj.GetType() != typeof(Indexes2))
                return 1;

            int ans = this.CompareTo((Indexes2)obj);
            return ans;
        }//eof method

        /// <summary>
        /// 判定象同不同。
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(Indexes2 other)
        {
            bool ans = this.I == other.I && this.J == other.J;
            return ans;
        }//eof method
        public override bool Equals(object other)
        {
            // Exact type check, so a boxed Point with the same coordinates is not equal.
            if (other == null || other.GetType() != typeof(Indexes2))
                return false;

            bool ans = this.Equals((Indexes2)other);
            return ans;
        }//eof method

        public override int GetHashCode()
        {
            int ans;
            ans = this.I.GetHashCode() + this.J.GetHashCode() * 3;
            return ans;
        }//eof method

        public override string ToString()
        {
            // For example, new Indexes2(3, 4) prints "[3, 4]".
            return "[" + this.I + ", " + this.J + "]";
        }//eof method
    }//eof struct
}//PelsaVan.Numerics
