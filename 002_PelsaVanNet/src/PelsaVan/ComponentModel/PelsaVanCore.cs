using System;
using System.ComponentModel;

namespace PelsaVan.ComponentModel
{
    /// <summary>
    /// <c>PelsaVan</c> 各クラスの基底抽象クラスを表します。
    /// </summary>
    [Serializable]
    public abstract class PelsaVanCore
    {

        /// <summary>
        /// オブジェクトの文字列表現を返します。
        /// </summary>
        /// <returns>オブジェクトの文字列表現を格納した、<see cref="System.String"/>。</returns>
        public abstract override string ToString();
        /// <summary>
        /// オブジェクトが等しいかどうかを比較します。
        /// 既定では、<see cref="System.Object.Equals(System.Object, System.Object)"/> メソッドが使われます。
        /// </summary>
        /// <param name="objA">比較をする最初のオブジェクト。</param>
        /// <param name="objB"><paramref name="objA"/>と比較をする2番目のオブジェクト。</param>
        /// <returns>等しいならば<see langword="true"/>；そうでなければ<see langword="false"/>。</returns>
        /// <seealso cref="System.Object.Equals(System.Object, System.Object)"/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static new bool Equals(object objA, object objB) { return object.Equals(objA, objB); }
        /// <summary>
        /// オブジェクトの参照が等しいかどうかを比較します。
        /// 既定では、<see cref="System.Object.ReferenceEquals(System.Object, System.Object)"/> メソッドが使われます。
        /// </summary>
        /// <param name="objA">比較をする最初のオブジェクト。</param>
        /// <param name="objB"><paramref name="objA"/>と比較をする2番目のオブジェクト。</param>
        /// <returns>参照が等しいならば<see langword="true"/>；そうでなければ<see langword="false"/>。</returns>
        /// <seealso cref="System.Object.ReferenceEquals(System.Object, System.Object)"/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool ReferenceEquals(object objA, object objB) { return object.ReferenceEquals(objA, objB); }
        /// <summary>
        /// The constructor is private, so only the nested ElementValue and NonElement classes can
        /// call it. Every other type must derive through one of them and so gets either value
        /// equality or reference equality.
        /// </summary>
        private PelsaVanCore() { }
        /// <summary>
        /// 派生クラスがこのクラスの型名を文字列形式で返すときに使用します。
        /// <see cref="PelsaVan.Reflection.TypeStringFormats.None"/> が指定されたメソッドが使われます。
        /// </summary>
        /// <returns>型名の文字列表現を格納した、<see cref="System.String"/>。</returns>
        /// <seealso cref="PelsaVan.Reflection.ModuleInfoExtensions.ToTypeString"/>
        protected string ToTypeString() { return PelsaVan.Reflection.ModuleInfoExtensions.ToTypeString(this.GetType(), PelsaVan.Reflection.TypeStringFormats.None, null); }
        /// <summary>
        /// 値の格納に使われる、<c>PelsaVan</c> クラスの基底抽象クラスを表します。
        /// </summary>
        /// <typeparam name="T">値の格納に使われる、<see cref="System.IEquatable{T}"/> を実装する型を指定します。</typeparam>
        [Serializable]
        public abstract class ElementValue<T> : PelsaVanCore, IEquatable<T> where T : IEquatable<T>
        {

            /// <summary>
            /// 現在のオブジェクトが、同じ型の他のオブジェクトと等しいかどうかを示す値を返します。
            /// </summary>
            /// <param name="other">このオブジェクトと比較するオブジェクト。</param>
            /// <returns>現在のオブジェクトが <paramref name="other"/> パラメーターと等しい場合は <see langword="true"></see>。それ以外の場合は<see langword="false"/>。</returns>
            public abstract bool Equals(T other);
            /// <summary>
            /// 特定の型のハッシュ関数として機能します。
            /// </summary>
            /// <returns>オブジェクトのハッシュ コードを格納した、<see cref="System.Int32"/>。</returns>
            public abstract override int GetHashCode();
            /// <summary>
            /// 指定したオブジェクトが、現在のオブジェクトと等しいかどうかを比較します。
            /// </summary>
            /// <param name="obj">現在のオブジェクトと比較するオブジェクト。</param>
            /// <returns>等しいならば<see langword="true"/>；そうでなければ<see langword="false"/>。</returns>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public sealed override bool Equals(object obj)
            {
                // The is test fails for null, so Equals(null) returns false without reaching the
                // derived comparison. An argument that is not a T also returns false, even another
                // ElementValue instance, unless its type is T itself.
                if (!(obj is T))
                    return false;
                // This cast cannot fail after the check above. When T is a value type, it unboxes
                // a copy, so the derived comparison never sees the boxed instance.
                var another = (T)obj;
                // Equals(object) is sealed, so equality always comes from the derived Equals(T).
                // The derived GetHashCode must give equal codes whenever Equals(T) returns true,
                // or hash-based collections will miss matches.
                return this.Equals(another);
            }

        }
        /// <summary>
        /// 参照等価性による比較を派生型に実装します。
        /// </summary>
        /// <remarks>
        /// <para>このクラスの設計目的は以下のとおりです。</para>
        /// <list type="number">
        /// <item>比較の等値性の判定を参照等価性で定義するため。</item>
        /// </list>
        /// </remarks>
        [Serializable]
        public abstract class NonElement : PelsaVanCore
        {

            /// <summary>
            /// 指定したオブジェクトが、現在のオブジェクトと等しいかどうかを比較します。
            /// </summary>
            /// <param name="obj">現在のオブジェクトと比較するオブジェクト。</param>
            /// <returns>等しいならば<see langword="true"/>；そうでなければ<see langword="false"/>。</returns>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public sealed override bool Equals(object obj) { return ReferenceEquals(this, obj); }
            /// <summary>
            /// 特定の型のハッシュ関数として機能します。
            /// </summary>
            /// <returns>オブジェクトのハッシュ コードを格納した、<see cref="System.Int32"/>。</returns>
            /// <seealso cref="object.GetHashCode"/>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public sealed override int GetHashCode() { return base.GetHashCode(); }
        }
    }
}
