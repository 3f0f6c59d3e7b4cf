/*
 * Validation and assertion helpers that check a condition and, on failure, build and throw one of
 * the Trace*Exception types. Every throwing helper forwards skipTrace + 1 into the exception
 * constructor, so the recorded stack leaves out the helper's own frame and starts nearer the
 * caller. Range helpers that take a container first call ArgumentNotNull with the same skipTrace
 * and message, then test the index. ExistsReferenceLoop walks a chain of references with two
 * cursors to detect a cycle without allocating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

using PelsaVan.Reflection;

namespace PelsaVan
{
    public static class Checker
    {
        /// <summary>
        /// Hides the inherited static object.Equals and ReferenceEquals from editor completion on
        /// this static class while still forwarding to Object, so calls behave exactly as before.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool Equals(object objA, object objB)
        {
            return Object.Equals(objA, objB);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool ReferenceEquals(object objA, object objB)
        {
            return Object.ReferenceEquals(objA, objB);
        }

        /// <summary>
        /// Writes the exception's full ToString text to errorInformer, falling back to
        /// Console.Error when no writer is given.
        /// </summary>
        public static void Inform(this Exception e, TextWriter errorInformer = null)
        {
            (errorInformer ?? Console.Error).WriteLine(e);
        }

        /// <summary>
        /// __参照をめぐる循環がないかチェックする。__
        ///  - true : 循環参照を検出。/ false : そうでない。
        /// </summary>
        public static bool ExistsReferenceLoop<T>(T obj) where T : class
        {
            // Follows the chain through the lambda given to IfIs, which reads Base from an
            // IComposite<T> view of each object and passes default(T) as the other argument, so a
            // null result ends the walk.
            bool result = ExistsReferenceLoop(obj, base_obj =>
            {
                var cached = TypeInference.Cash(base_obj);
                var i_base = cached.IfIs<PelsaVan.ComponentModel.IComposite<T>, T>(cast => cast.Base, default(T));
                
                return i_base;
            });
            return result;
        }

        /// <summary>
        /// __参照をめぐる循環がないかチェックする。__
        ///  - getNextObj : 参照をたどるためのデリゲート。
        ///  - true : 循環参照を検出。/ false : そうでない。
        /// </summary>
        public static bool ExistsReferenceLoop<T>(T obj, Func<T, T> getNextObj) where T : class
        {
            {
                ArgumentNotNull(getNextObj);
            }
            if (obj == null) return false;
            
            // Floyd's two-cursor walk: step moves one link per pass, while test moves two (once in
            // the body, once in the for increment), so in a cycle test catches up with step.
            // Example a→b→a: step=a, test=b, no match; step=b, test=a, then the increment makes
            // test=b; the next check finds step == test and returns true.
            T step = obj;
            for (T test = getNextObj(obj); test != null; test = getNextObj(test))
            {
                if (object.ReferenceEquals(step, test)) return true;

                step = getNextObj(step);
                test = getNextObj(test);
                // Reaching a null on either cursor means the chain has an end, so there is no
                // loop. Example a→b→null: step becomes b and test becomes null, so the walk stops
                // and returns false.
                if (step == null || test == null) break;
            }
            return false;
        }

        /// <summary>
        /// __自身がNullでないことをAssert。__
        ///  - skipTrace : 不正であった場合に報告されるスタックの深さの調整。
        ///  - message : 不正であった場合に報告する情報文字列。省略、または、nullで汎用メッセージ。
        /// </summary>
        public static T ShouldNotBeNull<T>(this T obj, int skipTrace = 1, string message = null) where T : class
        {
            // skipTrace grows by one at each layer. With the default 1, StateTrue receives 2 and
            // passes 3 to the exception constructor, which passes 4 to GetStackFrames.
            StateTrue(obj != null, skipTrace + 1, message);
            return obj;
        }


        /// <summary>
        /// 例外「‐ サポートされていないメソッド ‐」を返す。
        ///  - skipTrace : 例外が報告する StackFrame の数の調整。
        ///  - message : この関数を呼び出した場所における追加情報。
        /// </summary>
        public static Exception NotSupported(int skipTrace = 1, string message = null)
        {
            // Returns the exception without throwing it, so the caller writes "throw
            // Checker.NotSupported()" and the compiler sees that the branch ends.
            Exception ret =
                message == null ?
                new TraceNotSupportedException(skipTrace + 1) :
                new TraceNotSupportedException(skipTrace + 1, message);

            return ret;
        }


        /// <summary>
        /// objが状態として望むTrueであるかをAssert。状態が不正 ならば例外を投げる。
        ///  - skipTrace : 不正であった場合に報告されるスタックの深さの調整。
        ///  - message : 不正であった場合に報告する情報文字列をメソッドとして受け取る。
        /// </summary>
        public static void StateTrue(bool objState, Func<string> message, int skipTrace = 0)
        {
            // This overload takes the message as a delegate, so the string is built only when the
            // check fails. Its skipTrace defaults to 0, where the other overloads default to 1.
            if (!objState)
            {
                throw message == null ? new TraceInvalidOperationException(skipTrace + 1) : new TraceInvalidOperationException(skipTrace + 1, message());
            }
        }

        /// <summary>
        /// _objStateが状態として望むTrueであるかをAssert。状態が不正 ならば例外を投げる。
        /// </summary>
        public static void StateTrue(bool objState, int skipTrace = 1, string message = null)
        {
            if (!objState)
            {
                throw message == null ? new TraceInvalidOperationException(skipTrace + 1) : new TraceInvalidOperationException(skipTrace + 1, message);
            }
        }

        /// <summary>
        /// _obj が参照 Null の場合、例外を投げる。_
        /// </summary>
        public static void NotNull<T>(this T obj, int skipTrace = 1, string message = null) where T : class
        {
            if (obj == null)
            {
                throw message == null ? new TraceNullReferenceException(skipTrace + 1) : new TraceNullReferenceException(skipTrace + 1, message);
            }
        }


        /// <summary>
        /// obj_arg が参照 Null なら例外。
        ///  - skipTrace : 不正であった場合に報告されるスタックの深さの調整。
        ///  - message : 不正であった場合に報告する情報文字列。省略、または、nullで汎用メッセージ。
        /// </summary>
        public static void ArgumentNotNull<T>(this T arg, int skipTrace = 1, string message = null) where T : class
        {
            if (arg == null)
            {
                var ret =
                    message == null ?
                    new TraceArgumentNullException(skipTrace + 1) :
                    new TraceArgumentNullException(skipTrace + 1, message);
                throw ret;
            }
        }


        /// <summary>
        /// argValue が適切な値でないならば(_すなわち、引数として正当性が失われているならば)、例外を投げる。
        ///  - message : この関数を呼び出した場所における追加情報。
        ///  - skipTrace : 不正であった場合に報告されるスタックの深さの調整。
        /// </summary>
        public static void ArgumentTrue(this bool argValue, int skipTrace = 1, string message = null)
        {
            if (!argValue)
            {
                Exception ret =
                    message == null ?
                    new TraceArgumentException(skipTrace + 1) :
                    new TraceArgumentException(skipTrace + 1, message);
                throw ret;
            }
        }


        /// <summary>
        /// argKey が dict にキー登録されていなければ、例外を投げる。
        /// </summary>
        public static void ArgumentInnerRange<TKey, TValue>(IDictionary<TKey, TValue> dict, TKey argKey, int skipTrace = 1, string message = null)
        {
            ArgumentNotNull(dict, skipTrace + 1, message);
            
            if (dict.ContainsKey(argKey)) return;

            Exception ret =
                message == null ?
                new TraceArgumentOutOfRangeException(skipTrace + 1) :
                new TraceArgumentOutOfRangeException(skipTrace + 1, message);
            throw ret;
        }

        /// <summary>
        /// argIndex が列/配列 array に index 登録されていなければ、例外を投げる。
        /// </summary>
        public static void ArgumentInnerRange<T>(IList<T> array, int argIndex, int skipTrace = 1, string message = null)
        {
            ArgumentNotNull(array,          skipTrace + 1, message);
            
            // A list that also implements IDictionary<int, T> is checked by key membership. Any
            // other list needs 0 <= argIndex < Count; for example, with Count 3, index 3 throws.
            IDictionary<int, T> dict = array as IDictionary<int, T>;
            if (dict != null ? dict.ContainsKey(argIndex) : 0 <= argIndex && argIndex < array.Count) return;

            Exception ret =
                message == null ?
                new TraceArgumentOutOfRangeException(skipTrace + 1) :
                new TraceArgumentOutOfRangeException(skipTrace + 1, message);
            throw ret;
        }

        /// <summary>
        /// argRange の全範囲が 長さ(length) に含まれていなければ、例外を投げる。
        /// </summary>
        public static void ArgumentInnerRange(int length, IndexRange argRange, int skipTrace = 1, string message = null)
        {
            // Throws when argRange is not wholly contained in the range that IndexRange.FromLength
            // builds from length.
            if (!IndexRange.FromLength(length).Contains(argRange))
            {
                Exception ret =
                    message == null ?
                    new TraceArgumentOutOfRangeException(skipTrace + 1) :
                    new TraceArgumentOutOfRangeException(skipTrace + 1, message);
                throw ret;
            }
        }

        /// <summary>
        /// argIndex が リストの長さ(listLength) に含まれていなければ、例外を投げる。
        /// </summary>
        public static void ArgumentInnerRange(int listLength, int argIndex, int skipTrace = 1, string message = null)
        {
            // Valid indexes are 0 through listLength - 1. With listLength 0, every index throws.
            if (argIndex < 0 || listLength <= argIndex)
            {
                Exception ret =
                    message == null ?
                    new TraceArgumentOutOfRangeException(skipTrace + 1) :
                    new TraceArgumentOutOfRangeException(skipTrace + 1, message);
                throw ret;
            }
        }

        /// <summary>
        /// argIndex が text の長さ(Length) に含まれていなければ、例外を投げる。
        /// </summary>
        public static void ArgumentInnerRange(string text, int argIndex, int skipTrace = 1, string message = null)
        {
            // A null text throws ArgumentNullException before Length is read, so the range check
            // never sees a null.
            ArgumentNotNull(text,            skipTrace + 1, message);
            ArgumentInnerRange(text.Length, argIndex, skipTrace + 1, message);
        }

        /// <summary>
        /// argIndexL, argIndexR が 行列 matrix配列 の [L, R] に含まれていなければ、例外を投げる。
        /// </summary>
        public static void ArgumentInnerRange<T>(T[,] matrix, int argIndexL, int argIndexR, int skipTrace = 1, string message = null)
        {
            ArgumentNotNull(matrix,                    skipTrace + 1, message);
            // argIndexL is checked against dimension 0 (rows) and argIndexR against dimension 1
            // (columns). Each check throws on its own, so the row index is reported first.
            ArgumentInnerRange(matrix.GetLength(0), argIndexL, skipTrace + 1, message);
            ArgumentInnerRange(matrix.GetLength(1), argIndexR, skipTrace + 1, message);
        }
    }
}
