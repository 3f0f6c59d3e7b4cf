/*
 * Keeps one shared instance of T for each closed generic type. It is built on the first read of
 * ItemCore while the pending-creation flag is set, and it can be replaced by assignment.
 */
using System;

namespace PelsaVan.ComponentModel
{
    /// <summary>
    /// オブジェクトのスタティックインスタンスを独自に生成する基本クラスを表すクラスのための基底クラスを表します。
    /// </summary>
    /// <typeparam name="T">このクラスへのインスタンスのアクセスのための、プロパティを定義する型を指定します。</typeparam>
    [Serializable]
    public abstract class StaticInstance<T> : PelsaVanCore.NonElement where T : class
    {
        /// <summary>
        /// インスタンス本体
        /// </summary>
        private static T __item;
        /// <summary>
        /// スタティックインスタンスを取得する<see cref="StaticInstance{T}"/>
        /// </summary>
        protected static T ItemCore
        {
            get
            {
                var __try_new_on_this_ = false;
                // The lock lets only one getter take the pending flag, so concurrent first reads
                // create the instance once.
                lock (typeof(T))
                {
                    if (__try_new)
                    {
                        __try_new_on_this_ = __try_new;
                        // Clearing the flag here means later reads return the stored instance
                        // without creating it again.
                        __try_new = false;
                    }
                    if (__try_new_on_this_)
                    {
                        __item = (T)PelsaVan.Reflection.ModuleInfoExtensions.CreateInstance(typeof(T));
                    }
                }
                // Returns whatever is stored, which is the created instance, an assigned one, or
                // null if creation was cancelled before any was stored.
                return __item;
            }
            set
            {
                // Assigning cancels any pending creation, and a null value keeps the current
                // instance, so assigning null before the first read leaves ItemCore returning
                // null.
                __try_new = false;
                __item = value ?? __item;
            }
        }
        /// <summary>
        /// スタティックインスタンスが生成される、または生成されるように設定されていることを示す値。
        /// </summary>
        protected static bool TryMakeNewInstance
        { get { return __try_new; } }
        /// <summary>
        /// スタティックインスタンスが<see langword="null"/>なのかどうかを示す値。
        /// </summary>
        protected static bool ItemCoreIsNull
        { get { return __item == null; } }
        /// <summary>
        /// 既定の実装では型名の文字列表現を返します。
        /// </summary>
        /// <returns>このインスタンスを表している<see cref="System.String"/>インスタンスを格納した、<see cref="System.String"/>。</returns>
        public override string ToString() { return this.ToTypeString(); }
        /// <summary>
        /// 次回の取得時にスタティックインスタンスを生成するかどうかを示す値。
        /// </summary>
        private static bool __try_new = true;
    }
}
