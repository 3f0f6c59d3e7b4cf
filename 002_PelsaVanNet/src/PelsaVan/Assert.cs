/*
 * Debug-time checks that show a Windows Forms dialog when a condition fails, and count the checks
 * as they run. Most checks increase a shared counter, test their condition and, on failure, pass a
 * message to Fault. Fault adds stack-frame lines and the check number and lets the user abort,
 * retry or ignore; abort and retry throw TraceAssertionException, and ignore lets execution
 * continue. Because DEBUG is defined here, the Conditional members still run when called from
 * inside this file, while calls from other code exist only where that code defines DEBUG.
 * Reflection helpers exercise static getter/setter pairs over Flags enums, and a per-thread marker
 * checks that an expected call happened between a start point and an end point.
 */
#define DEBUG
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using System.Linq.Expressions;

namespace PelsaVan
{
    using
        Reflection;

    /// <summary>
    /// The check counter and entry point are shared process-wide, while the expected-call marker is
    /// kept per thread.
    /// </summary>
    public static class Assert
    {
        /// <summary>
        /// Conditional uses this symbol: calls to marked members, including evaluation of their
        /// arguments, are removed from code compiled without DEBUG.
        /// </summary>
        public const string SymbolDebug = "DEBUG";

        /// <summary>
        /// Entry point of the running program, read once at type initialization; it stays null when
        /// it cannot be read.
        /// </summary>
        private static MethodInfo __entry;
        static Assert()
        {
            // GetEntryAssembly returns null under some hosts, and the resulting exception is
            // swallowed so type initialization does not fail here.
            try
            {
                __entry = Assembly.GetEntryAssembly().EntryPoint;
            }
            catch (Exception) { }
        }

        public static MethodInfo DebugEntry
        {
            get { return __entry; }
            set
            {
                // Assigning null keeps the current value, so the entry point can be replaced but
                // not cleared.
                __entry = value ?? __entry;
            }
        }

        #region Check Count

        /// <summary>
        /// Running total of checks, shown as "Check No." in fault dialogs so a failure can be
        /// matched to its position in the sequence; callers may reset it through CheckCount.
        /// </summary>
        private static int __check_count = 0;
        public static int CheckCount
        {
            get
            {
                return __check_count;
            }
            set
            {
                __check_count = value;
            }
        }

        #endregion

        /// <summary>
        /// When ToString gives back only the type's name, as the default object.ToString does, the
        /// label is the type text alone; otherwise it is the ToString text followed by the type
        /// text in parentheses. For example, 5 becomes "5(" plus the int type text plus ")", and
        /// null gives "null".
        /// </summary>
        private static string GetName<T>(this T obj)
        {
            if (obj == null) return "null";
            var name = obj.ToString();
            if (name == obj.GetType().ToString())
                name = obj.GetType().ToTypeString();
            else name = name + "(" + obj.GetType().ToTypeString() + ")";
            return name ?? "NULL";
        }
        private static void Fault(string message)
        {
            // Frames from depth 2 are requested from ModuleInfo, combined with the message, the
            // check number and an empty line, cut to 30 lines and joined into one dialog text.
            message = Enumerable2.ConcatInFirst(
                          ModuleInfo.GetStackFrames(2).ToInformationLines(),
                          message,
                          "Check No." + __check_count,
                          ""
                      ).Take(30).ToSingleStringLines();
            var dr = MessageBox.Show(message, "Assertion Error", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error);
            // Abort and Retry both throw and carry the chosen result in the exception; Ignore
            // falls through, so the failing check returns normally.
            switch (dr)
            {
                case DialogResult.Abort:
                case DialogResult.Retry:
                    throw new TraceAssertionException(2, message, dr);
            }
        }
        /// <summary>
        /// 異常系を検知したとき強制的に警告を発生させます
        /// </summary>
        /// <param name="e">異常系を含むException</param>
        public static void Fault(Exception e)
        {
            // The exception shown is the one TypeInference.GetBase reaches along InnerException
            // links; its message and stack trace lines are capped at 30.
            e = TypeInference.GetBase(e, ee => ee.InnerException);
            var dr = MessageBox.Show(e.StackTrace.SplitToLines().ConcatInFirst(e.Message).Take(30).ToSingleStringLines(), "Exception Error",
                MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Error);
            switch (dr)
            {
                case DialogResult.Abort:
                case DialogResult.Retry:
                    throw new TraceAssertionException(2, e, dr);
            }
        }

        /// <summary>
        /// 式がtrueであることをチェックします。失敗したときダイアログを表示します。
        /// </summary>
        /// <param name="isValid">検証する式</param>
        /// <param name="message">条件エラーの場合のメッセージ</param>
        [Conditional(SymbolDebug)]
        public static void True(bool isValid, string message = null)
        {
            // Counted before the test, so passing checks advance the number too.
            ++__check_count;
            if (isValid) return;
            // With no message the dialog text reads "false".
            Fault(message ?? "false");
        }
        /// <summary>
        /// 参照がnullでないことをチェックします。失敗したときダイアログを表示します。
        /// </summary>
        /// <param name="obj">参照</param>
        [Conditional(SymbolDebug)]
        public static void NotNull<T>(T obj) where T : class
        {
            // The message names only the static type T, not a runtime type.
            ++__check_count;
            if (obj != null) return;
            Fault(typeof(T).ToString() + " is null !");
        }
        /// <summary>
        /// 参照がnullもしくはnotNullがtrueの時ではないことをチェックします。失敗したときダイアログを表示します。
        /// </summary>
        /// <param name="obj">参照</param>
        /// <param name="notNull">trueならばnot nullの条件を確認します</param>
        [Conditional(SymbolDebug)]
        public static void Null<T>(T obj, bool notNull = false) where T : class
        {
            ++__check_count;
            // XOR flips the expectation: with notNull false, null passes and anything else fails;
            // with notNull true, a non-null value passes. Example: obj null and notNull true gives
            // true ^ true = false, so the fault reports "is null".
            if ((obj == null) ^ notNull) return;
            Fault(typeof(T).ToString() + (notNull ? " is null !" : " is NOT null !"));
        }

        #region SpecifiedMethodContext

        /// <summary>
        /// Name of the call still expected on this thread; null means nothing is pending.
        /// </summary>
        [ThreadStatic]
        private static string __check_called = null;
        [Conditional(SymbolDebug)]
        public static void CheckCallStart(string checkString)
        {
            // A null name sets nothing, and a pending name is kept, so with nested start calls the
            // outermost expectation stays until it is cleared.
            if (checkString == null) return;
            if (__check_called != null) return;
            __check_called = checkString;
        }
        [Conditional(SymbolDebug)]
        public static void CheckCallEnd(bool doCheck = true)
        {
            // Counted even when doCheck is false. In that case the marker is left as it is, so a
            // pending name survives and later CheckCallStart calls are ignored until CheckCalled
            // or a checking CheckCallEnd clears it.
            ++__check_count;
            if (!doCheck) return;
            // No pending name means CheckCalled already cleared it, which is the passing case.
            if (__check_called == null) return;
            // The finally clears the marker even when Fault throws on Abort or Retry, so the next
            // start/end pair begins empty.
            try
            {
                Fault(__check_called + " is not called !");
            }
            finally
            {
                __check_called = null;
            }
        }
        [Conditional(SymbolDebug)]
        public static void CheckCalled(string checkString)
        {
            // Only an exact match with the pending name clears it; other names, and calls with
            // nothing pending, are ignored. The expected order is CheckCallStart, then code that
            // calls CheckCalled with the same string, then CheckCallEnd.
            if (__check_called != checkString) return;
            __check_called = null;
        }

        #endregion


        /// <summary>
        /// 渡したメソッドがExceptionをスローすることをテストします。スローしなかった場合・渡したタイプ以外のExceptionがスローされた場合はダイアログを表示します。
        /// </summary>
        /// <param name="method">テストするメソッド</param>
        /// <param name="type">Exceptionの型。またはそれを継承するExceptionの型</param>
        [Conditional(SymbolDebug)]
        public static void ThrowException(Action method, Type type = null)
        {
            // NotNull is the only counted check here; ThrowException itself does not advance the
            // counter.
            NotNull(method);
            try
            {
                method();
            }
            catch (Exception e)
            {
                // Without a type, any thrown exception passes.
                if (type == null) return;
                // Inherits decides the match, so subtypes of the requested type also pass.
                if (type != null && e.GetType().Inherits(type)) return;
                Fault("the method did NOT throw " + type.ToTypeString() + " but " + e.GetType().ToTypeString());
                // If the dialog is ignored, the unexpected exception is rethrown to the caller;
                // Abort and Retry throw from Fault first.
                throw e;
            }
            // Reached only when method returned without throwing.
            Fault("the method did NOT throw any exception");
        }

        /// <summary>
        /// 渡したすべてのmethodでのみ、指定したnonstaticメソッドが呼ばれていることをチェックします。
        /// または渡されたメソッドが、指定したプロパティもしくはオブジェクトの初期化中に呼ばれていることを確認します。
        /// チェックにパスしなかった場合はダイアログを表示します。
        /// </summary>
        /// <param name="callingMethods">callingMethodsのうちいずれかから呼ばれていることを確認するメソッド</param>
        [Conditional(SymbolDebug)]
        public static void CalledFrom(params Expression<Action>[] callingMethods)
        {
            callingMethods.ArgumentNotNull(2);
            (callingMethods.Where().Count() > 0).ArgumentTrue(2);
            // The method taken from stack depth 2 is compared against the list; the final message
            // uses depth 1 for its other side.
            var method = ModuleInfo.CallingMethod(2);

            // Each target method comes from its expression through ModuleInfo.GetMethod and is
            // matched by one of four rules, chosen by the shape of the found method; the first
            // match returns without a fault.
            foreach (var check in callingMethods.Where().Select(ModuleInfo.GetMethod).Where())
                if (method.Name.StartsWith("<"))
                {
                    // Names beginning with "<" carry an outer method name between "<" and ">", so
                    // a name such as "<Init>b__0" matches a check named Init.
                    if (!method.Name.Substring(1).StartsWith(check.Name + ">")) continue;
                    // Walks the declaring type and each enclosing type outward until null, so a
                    // match at any nesting level is accepted.
                    var declaringTypes = Arithmetic.Sequence.For(method.DeclaringType, t => t != null, t => t.DeclaringType);
                    if (declaringTypes.Where(type =>
                    {
                        // Generic types are compared by generic type definition, so different type
                        // arguments of the same generic class still match; non-generic types need
                        // plain equality.
                        if (type != null && type.IsGenericType)
                        {
                            if (check.DeclaringType == null || !check.DeclaringType.IsGenericType) return false;
                            if (!object.Equals(type.GetGenericTypeDefinition(), check.DeclaringType.GetGenericTypeDefinition())) return false;
                        }
                        else if (!object.Equals(type, check.DeclaringType))
                            return false;
                        return true;
                    }).Any())
                        return;
                }
                else if (method.IsGenericMethod)
                {
                    // A caller that is not a MethodInfo, such as a constructor, cannot match here
                    // and is skipped.
                    var method_generic = method as MethodInfo;
                    var check_generic = check;
                    if (method_generic == null || check_generic == null || !check_generic.IsGenericMethod) continue;
                    // Generic methods match by generic method definition, ignoring their type
                    // arguments.
                    if (object.Equals(method_generic.GetGenericMethodDefinition(), check_generic.GetGenericMethodDefinition()))
                        return;
                }
                else if (method.DeclaringType != null && method.DeclaringType.IsGenericType)
                {
                    // Inside a generic type, the name must match and both declaring types must
                    // share a generic definition; overloads with the same name are not told apart.
                    if (method.Name != check.Name || check.DeclaringType == null || !check.DeclaringType.IsGenericType) continue;
                    if (object.Equals(method.DeclaringType.GetGenericTypeDefinition(), check.DeclaringType.GetGenericTypeDefinition()))
                        return;
                }
                else
                {
                    // All other cases need the identical MethodInfo.
                    if (object.Equals(method, check)) return;
                }
            // Reached only when no candidate matched.
            Fault(ModuleInfo.CallingMethod(1).GetDifinition()
                + " is called from " + method.GetDifinition() + ".");
        }

        /// <summary>
        /// 二者の値・参照が等しいことをチェックします。失敗したときダイアログを表示します。
        /// </summary>
        /// <param name="objA">objBと比較する値または参照</param>
        /// <param name="objB">objAと比較する値または参照</param>
        [Conditional(SymbolDebug)]
        public static void Equals(object objA, object objB)
        {
            ++__check_count;
            // Object.Equals returns true for two nulls and otherwise uses objA's Equals.
            if (Object.Equals(objA, objB)) return;
            Fault(GetName(objA) + " is differ from " + GetName(objB) + " !");
        }
        /// <summary>
        /// 二者の参照が等しいことをチェックします。失敗したときダイアログを表示します。
        /// </summary>
        /// <param name="objA">objBと比較する値または参照</param>
        /// <param name="objB">objAと比較する値または参照</param>
        [Conditional(SymbolDebug)]
        public static void ReferenceEquals(object objA, object objB)
        {
            ++__check_count;
            // Value types passed here are boxed separately, so two copies of the same value have
            // different references and fail.
            if (Object.ReferenceEquals(objA, objB)) return;
            Fault(GetName(objA) + " reference is differ from " + GetName(objB) + " !");
        }
        /// <summary>
        /// 二者の値が一致することをチェックします。失敗したときダイアログを表示します。
        /// </summary>
        /// <param name="valueA">検証対象の左の値</param>
        /// <param name="valueB">検証対象の右の値</param>
        /// <param name="allowedError">一致を許容する値の上限誤差。デフォルトは10に-10乗</param>
        /// <param name="different">trueならば異なることを確認する</param>
        [Conditional(SymbolDebug)]
        public static void EqualsValue(double valueA, double valueB, double allowedError = 0.0000000001, bool different = false)
        {
            ++__check_count;
            // Values count as equal when their difference is strictly below allowedError, and
            // different inverts the result. Example: 1.0 and 1.00000000001 differ by about 1e-11,
            // which is under the 1e-10 default, so they are equal. A NaN on either side gives a
            // NaN difference that never compares below, so it counts as different.
            if ((System.Math.Abs(valueA - valueB) < allowedError) ^ different) return;
            Fault((different ? "equal" : "different") + " values ! [" +
                          valueA + " & " + valueB + " ]");
        }
        /// <summary>
        /// 二者の値が異なることをチェックします。失敗したときダイアログを表示します。
        /// </summary>
        /// <param name="valueA">検証対象の左の値</param>
        /// <param name="valueB">検証対象の右の値</param>
        /// <param name="allowedError">一致を許容する値の上限誤差。デフォルトは10に-10乗</param>
        [Conditional(SymbolDebug)]
        public static void DiffersValue(double valueA, double valueB, double allowedError = 0.0000000001)
        {
            ++__check_count;
            // Fails when the values fall within allowedError; the message shows only valueA.
            if (!(System.Math.Abs(valueA - valueB) < allowedError)) return;
            Fault("same " + GetName(valueA) + " values !");
        }
        /// <summary>
        /// 二者の値・参照が等しいことをチェックします。失敗したときダイアログを表示します。
        /// </summary>
        /// <param name="objA">objBと比較する値または参照</param>
        /// <param name="objB">objAと比較する値または参照</param>
        /// <param name="different">trueならば異なることを確認する</param>
        [Conditional(SymbolDebug)]
        public static void Equals<T>(T objA, T objB, bool different = false)
        {
            ++__check_count;
            // A null objA passes only when objB is also null, or is not null when different is
            // true; otherwise objA.Equals decides and different inverts it. Example: 3 and 4 with
            // different true gives false ^ true, which passes.
            if (objA == null ? objB == null ^ different : objA.Equals(objB) ^ different)
                return;
            Fault(GetName(objA) + " is " + (different ? "equal to " : "different from ") + GetName(objB) + " !");
        }


        /// <summary>
        /// 二者の配列オブジェクトをIEnumerable#SequenceEqual()で検証し、結果が異なるときダイアログを表示します。
        /// </summary>
        /// <typeparam name="T">オブジェクトの要素の型</typeparam>
        /// <param name="objA">検証対象の左の配列オブジェクト</param>
        /// <param name="objB">検証対象の右の配列オブジェクト</param>
        [Conditional(SymbolDebug)]
        public static void OrderEquals<T>(IEnumerable<T> objA, IEnumerable<T> objB)
        {
            ++__check_count;
            // Both sequences must be non-null, so two nulls fail; elements are compared in order
            // with the default equality comparer.
            if (objA != null && objB != null && objA.SequenceEqual(objB)) return;
            Fault(GetName(objA) + " is different from " + GetName(objB) + " !");
        }

        /// <summary>
        /// 二者のコレクションが同じ要素を持つことをチェックします。
        /// </summary>
        /// <typeparam name="T">オブジェクトの要素の型</typeparam>
        /// <param name="objA">検証対象の左の配列オブジェクト</param>
        /// <param name="objB">検証対象の右の配列オブジェクト</param>
        [Conditional(SymbolDebug)]
        public static void ValuesEquals<T>(IEnumerable<T> objA, IEnumerable<T> objB)
        {
            ++__check_count;
            // The set comparison ignores order and duplicates: {1, 1, 2} and {2, 1} pass. Two
            // nulls fail.
            if (objA != null && objB != null
                && new HashSet<T>(objA).SetEquals(objB))
                return;
            Fault(GetName(objA) + " is different from " + GetName(objB) + " !");
        }

        /// <summary>
        /// 二者の値・参照が異なることをチェックします。失敗したときダイアログを表示します。
        /// </summary>
        /// <typeparam name="T">オブジェクトの型</typeparam>
        /// <param name="objA">検証対象の左</param>
        /// <param name="objB">検証対象の右</param>
        [Conditional(SymbolDebug)]
        public static void Differs<T>(T objA, T objB)
        {
            ++__check_count;
            // Two nulls count as the same and fail.
            if (objA == null ? objB != null : !objA.Equals(objB))
                return;
            Fault("same " + GetName(objA) + " values !");
        }
        /// <summary>
        /// 二者の参照が等しいことをチェックします。失敗したときダイアログを表示します。
        /// </summary>
        /// <typeparam name="T">オブジェクトの型</typeparam>
        /// <param name="objA">検証対象の左</param>
        /// <param name="objB">検証対象の右</param>
        /// <param name="different">trueならば参照が等しくないことを確認する</param>
        [Conditional(SymbolDebug)]
        public static void ReferenceEquals<T>(T objA, T objB, bool different = false) where T : class
        {
            ++__check_count;
            // With different true, the check passes only for distinct references.
            if (Object.ReferenceEquals(objA, objB) ^ different) return;
            Fault(GetName(objA) + " and " + GetName(objB) + " has " + (different ? " same " : " different ") + "reference !");
        }
        [Conditional(SymbolDebug)]
        public static void ReferenceDiffers<T>(T objA, T objB) where T : class
        {
            ++__check_count;
            if (!Object.ReferenceEquals(objA, objB)) return;
            Fault("same " + GetName(objA) + " reference !");
        }


        /// <summary>
        /// 指定した配列の範囲内を読み取れることをテストします。範囲外の場合はダイアログを表示します。
        /// </summary>
        /// <typeparam name="T">配列の要素の型</typeparam>
        /// <param name="array">検証する配列オブジェクト</param>
        /// <param name="index">添え字</param>
        [Conditional(SymbolDebug)]
        public static void InnerRange<T>(IList<T> array, int index)
        {
            // A null array is reported and counted by NotNull, and the early return keeps it from
            // being counted again or indexed.
            NotNull(array);
            if (array == null) return;
            ++__check_count;
            try
            {
                // The element is read only to trigger a bounds exception: List-style IList
                // implementations throw ArgumentOutOfRangeException and arrays throw
                // IndexOutOfRangeException. Both lead to the fault, while any other exception
                // propagates.
                var item = array[index];
                return;
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (IndexOutOfRangeException)
            {
            }
            Fault(index + " is out of " + GetName(array));
        }

        /// <summary>
        /// 指定した配列の範囲内を読み取れることをテストします。範囲外の場合はダイアログを表示します。
        /// </summary>
        /// <typeparam name="T">配列の要素の型</typeparam>
        /// <param name="matrix">検証する2次元配列オブジェクト</param>
        /// <param name="indexL">左側の添え字</param>
        /// <param name="indexR">右側の添え字</param>
        [Conditional(SymbolDebug)]
        public static void InnerRange<T>(T[,] matrix, int indexL, int indexR)
        {
            NotNull(matrix);
            if (matrix == null) return;
            ++__check_count;
            try
            {
                // A negative or too-large index in either dimension throws
                // IndexOutOfRangeException and falls through to the fault.
                var item = matrix[indexL, indexR];
                return;
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (IndexOutOfRangeException)
            {
            }
            Fault("[" + indexL + ", " + indexR + "] is out of " + GetName(matrix));
        }

        /// <summary>
        /// 指定した文字列を添え字としたとき，範囲内を読み取れることをテストします。
        /// </summary>
        /// <param name="text">検証する文字列</param>
        /// <param name="index">検証する添え字</param>
        [Conditional(SymbolDebug)]
        public static void InnerRange(string text, int index)
        {
            NotNull(text);
            if (text == null) return;
            ++__check_count;
            try
            {
                // The string indexer throws IndexOutOfRangeException for an index below 0 or at or
                // past Length; the fault message includes the whole text.
                var item = text[index];
                return;
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (IndexOutOfRangeException)
            {
            }
            Fault(index + " is out of " + text);
        }


        /// <summary>
        /// 渡したメソッドがFlagsAttributeを持つenum値をペアラメータとしている場合に発生するであろう例外を網羅的に試験します
        /// </summary>
        [Conditional(SymbolDebug)]
        public static void TestFlag<TFlag>(TFlag defaultValue, Type methodType) where TFlag : struct
        {
            // Public static methods of methodType are paired by name with the Flags enum: a getter
            // taking TFlag and returning bool, and a setter taking TFlag and bool and returning
            // TFlag.
            methodType.ArgumentNotNull(1);

            var type = typeof(TFlag);
            True(type.IsEnum);
            True(type.GetCustomAttributes(false).Where(att => att is FlagsAttribute).Any());
            // Unboxing to int requires TFlag's underlying type to be int; any other underlying
            // type throws InvalidCastException here instead of failing the check.
            Equals<int>(0, (int)(object)defaultValue);

            // GetMethods returns public methods only, including inherited ones, so only those can
            // be found.
            var methods = methodType.GetMethods();
            var enumNames = type.GetEnumNames();
            var enumValues = type.GetEnumValues();
            var p = new object[1];

            // Get/Set
            foreach (var name in enumNames)
            {
                // Only member names that have both a getter and a setter are tested; the rest are
                // skipped without a message.
                var getset = FindGetterSetter(type, methods, name, typeof(bool));
                if (getset.Item1 == null) continue;
                if (getset.Item2 == null) continue;

                p[0] = Enum.Parse(type, name);
                // The member's own value must read true and the zero default must read false; each
                // getter call is made twice, so a getter whose result changes between calls also
                // fails.
                True((bool)getset.Item1.Invoke(null, p), getset.Item1.FlagMethodName());
                True((bool)getset.Item1.Invoke(null, p), getset.Item1.FlagMethodName());
                p[0] = defaultValue;
                True(!(bool)getset.Item1.Invoke(null, p), getset.Item1.FlagMethodName());
                True(!(bool)getset.Item1.Invoke(null, p), getset.Item1.FlagMethodName());
                // Every enum value is then set to true and to false through the setter and read
                // back.
                TestGetterSetter(enumValues, getset, new[] { true, false });
                WriteLine(getset.Item1.FlagMethodName());
            }

            // Set
            foreach (var name in methods.Select(m => m.Name).Except(enumNames))
            {
                var getset = FindGetterSetter(type, methods, name, typeof(bool));
                if (getset.Item1 == null) continue;
                if (getset.Item2 == null) continue;

                TestGetterSetter(enumValues, getset, new[] { true, false });
                WriteLine(getset.Item1.FlagMethodName() + " +");
            }
        }
        /// <summary>
        /// 渡したタイプのenumの属性Flagsが指定されていることを確認し、指定した getter/setで相互の値を網羅的に確認します。属性のチェックにパスしなかった場合はダイアログを表示します。
        /// </summary>
        /// <typeparam name="TFlag">FlagsAttributeを持つenum</typeparam>
        [Conditional(SymbolDebug)]
        public static void TestFlag<TFlag>(Func<TFlag, TFlag> getter, params TFlag[] enumValues) where TFlag : struct
        {
            // TValue is TFlag here, so the setter takes and returns the same enum, and the values
            // default to all its members when none are given.
            TestFlagCore<TFlag, TFlag>(getter, enumValues);
        }
        /// <summary>
        /// 渡したtype1のenumの属性Flagsが指定されていることを確認し、渡したtype2のenumで指定した getterの値を網羅的に確認します。属性のチェックにパスしなかった場合はダイアログを表示します。
        /// </summary>
        [Conditional(SymbolDebug)]
        public static void TestFlag<TFlag, TValue>(TFlag defaultValue, Func<TFlag, TValue> getter)
            where TFlag : struct
            where TValue : struct
        {
            var type1 = typeof(TFlag);
            True(type1.IsEnum);
            True(type1.GetCustomAttributes(false).Where(att => att is FlagsAttribute).Any());
            // The same int-underlying requirement applies; no values are passed on, so every
            // member of TValue is used.
            Equals<int>(0, (int)(object)defaultValue, false);
            TestFlagCore<TFlag, TValue>(getter);
        }
        private static void TestFlagCore<TFlag, TValue>(Func<TFlag, TValue> getter, params TValue[] enumValues)
            where TFlag : struct
            where TValue : struct
        {
            getter.ArgumentNotNull(1);
            enumValues.ArgumentNotNull(1);

            var type1 = typeof(TFlag);
            var type2 = typeof(TValue);
            True(type1.IsEnum);
            True(type2.IsEnum);

            // The delegate is not invoked; its method's name and declaring type select the static
            // getter/setter pair, and a missing half shows a NotNull fault.
            var methodName = getter.Method.Name;
            var methods = getter.Method.DeclaringType.GetMethods();
            var enumValues1 = type1.GetEnumValues();
            var getset = FindGetterSetter(type1, methods, methodName, type2);
            NotNull(getset.Item1);
            NotNull(getset.Item2);
            // An empty values array means every member of TValue is tried.
            TestGetterSetter(enumValues1, getset, enumValues.Length == 0 ? type2.GetEnumValues() : enumValues);
            WriteLine(getset.Item1.FlagMethodName() + " +");
        }
        /// <summary>
        /// For each enum value e and each value v, setter(e, v) is read back through the getter and
        /// must give v, and this is done twice; then the previous value is set on e again and must
        /// read back. With values true and false: set true and read true twice, set false and read
        /// false twice, then set true and read true. Each set starts from e, not from the previous
        /// result.
        /// </summary>
        private static void TestGetterSetter(IEnumerable enumValues, Tuple<MethodInfo, MethodInfo> getset, IEnumerable values)
        {
            // Argument arrays are reused across all invocations; Invoke gets a null target, so
            // both methods must be static.
            var p1 = new object[1];
            var p2 = new object[2];
            foreach (var e in enumValues)
            {
                object before = null;
                foreach (var v in values)
                {
                    p2[0] = e;
                    p2[1] = v;
                    p1[0] = getset.Item2.Invoke(null, p2);
                    // Compares through Equals(object, object), so boxed results compare by value.
                    Equals(v, getset.Item1.Invoke(null, p1));
                    p1[0] = getset.Item2.Invoke(null, p2);
                    Equals(v, getset.Item1.Invoke(null, p1));
                    // before is null only for the first value of each enum value, so the restore
                    // step starts with the second value.
                    if (before != null)
                    {
                        p2[0] = e;
                        p2[1] = before;
                        p1[0] = getset.Item2.Invoke(null, p2);
                        Equals(before, getset.Item1.Invoke(null, p1));
                    }
                    before = v;
                }
            }
        }
        private static Tuple<MethodInfo, MethodInfo> FindGetterSetter(Type enumType, MethodInfo[] methods, string name, Type returnType)
        {
            MethodInfo get = null;
            MethodInfo set = null;
            foreach (var m in methods)
            {
                if (m.Name != name) continue;
                var p = m.GetParameters();
                // When several methods qualify, the last one in the array wins for each role;
                // either element of the result may be null.
                if (p.Length == 1 && p[0].ParameterType == enumType && m.ReturnType == returnType) get = m;
                else if (p.Length == 2 && p[0].ParameterType == enumType && p[1].ParameterType == returnType && m.ReturnType == enumType) set = m;
            }
            return new Tuple<MethodInfo, MethodInfo>(get, set);
        }
        private static string FlagMethodName(this MethodInfo getter)
        {
            getter.ArgumentNotNull(1);
            (getter.GetParameters().Length == 1).ArgumentTrue(1);
            // Example: a getter IsSet taking an enum named Mode gives "Mode.IsSet".
            var name = getter.GetParameters()[0].ParameterType.Name + "." + getter.Name;
            return name;
        }

        /// <summary>
        /// methodで指定したデバッグ用の処理を実行します
        /// </summary>
        [Conditional(SymbolDebug)]
        public static void Do(Action method)
        {
            // A null action is ignored.
            if (method == null) return;
            method();
        }
        [Conditional(SymbolDebug)]
        /// <summary>
        /// 検証用のConsoleにテキストを出力します
        /// </summary>
        public static void WriteLine(object text = null)
        {
            // Null prints an empty line; a call with no arguments binds to this overload.
            if (text != null) Console.WriteLine(text);
            else Console.WriteLine();
        }
        /// <summary>
        /// 検証用のConsoleにテキストを出力します
        /// </summary>
        [Conditional(SymbolDebug)]
        public static void WriteLine(string text)
        {
            // A null literal binds to this string overload, which prints nothing, unlike the empty
            // line of the object overload.
            if (text != null) Console.WriteLine(text);
        }
        /// <summary>
        /// 検証用のConsoleにテキストを出力します
        /// </summary>
        [Conditional(SymbolDebug)]
        public static void Write(object text)
        {
            if (text != null) Console.Write(text);
        }
        /// <summary>
        /// 検証用のConsoleにテキストを出力します
        /// </summary>
        [Conditional(SymbolDebug)]
        public static void Write(string text)
        {
            if (text != null) Console.Write(text);
        }
        [Conditional(SymbolDebug)]
        /// <summary>
        /// 検証用の Consoleに指定したテキストを出力し、改行を入力するまで停止します
        /// </summary>
        public static void StopConsole(string text)
        {
            if (text != null)
                Console.Write(text);
            // Blocks until a line is entered or input ends.
            Console.ReadLine();
        }
    }
}
