using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using PelsaVan.Linq;
using PelsaVan.Linq.Expressions;

namespace PelsaVan.Reflection
{
    /// <summary>Provides C# lambda expression to delegates.</summary>
    public static class ExpressionForDelegates
    {
        /// <summary>Equals check with Object.Equals(objA, objB).</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool Equals(object objA, object objB)
        {
            return object.Equals(objA, objB);
        }
        /// <summary>Equals check with Object.ReferenceEquals(objA, objB).</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool ReferenceEquals(object objA, object objB)
        {
            return object.ReferenceEquals(objA, objB);
        }
        #region ToDynamicDelegate (TFunc version)

        /// <summary>Make delegate that is constructed method instance delegate from current instance.<para></para>
        /// Instance delegate method is have more one parameters that are first instance, and others are parameters.<para></para>
        /// Dynamic method return value to object type.<para></para>
        /// If method return void delegate is return null.</summary>
        /// <typeparam name="TFunc">Type of delegate.</typeparam>
        /// <param name="method">Method.</param>
        /// <param name="assignValues">If parameter is less than your method parameter, calls method call that assign this parameter.</param>
        /// <returns>A delegate that method call.</returns>
        public static TFunc ToDynamicDelegate<TFunc>(this MethodInfo method, params object[] assignValues) where TFunc : class
        {
            Checker.ArgumentNotNull(method, 1);
            // Only instance methods are accepted, because the first delegate parameter always
            // becomes the call target.
            Checker.ArgumentTrue(method.IsStatic == false, 1);
            try
            {
                DelegateInfo delegateInfo = DelegateInfo.FromDelegateType(typeof(TFunc));
                Checker.ArgumentTrue(delegateInfo != null, 1);
                // The delegate needs at least one parameter to carry the instance.
                Checker.ArgumentTrue(delegateInfo.Parameters.Count > 0, 1);

                // The first delegate parameter is taken as the instance, and the rest map in order
                // onto the method parameters.
                ParameterExpression first = Expression.Parameter(delegateInfo.Parameters[0]);
                ParameterExpression[] funcParamsList = delegateInfo.Parameters.Skip(1).Select(Expression.Parameter).ToArray();
                Expression instance = first;
                // The instance is cast to the declaring type when the delegate's first parameter
                // is a wider type such as object, so Expression.Call finds the method on it.
                if (method.DeclaringType != null && method.DeclaringType != first.Type)
                {
                    instance = Expression.Convert(instance, method.DeclaringType);
                }
                var methodParamsList = MethodParameterList(method, funcParamsList, assignValues);
                Expression call = Expression.Call(instance, method, methodParamsList);

                // A void method gives a block ending in the default of the delegate's return type,
                // which is null for object. A non-void method whose return type differs is
                // converted to the delegate's type.
                if (ReturnType(method) != delegateInfo.Return)
                {
                    call = ReturnType(method) == typeof(void) ? Expression.Block(call, Expression.Default(delegateInfo.Return)) : Expression.Convert(call, delegateInfo.Return);
                }

                // The lambda's parameters must come in the delegate's order, with the instance
                // ahead of the other parameters.
                return Expression.Lambda<TFunc>(call, funcParamsList.ConcatInFirst(first)).Compile();
            }
            catch (Exception error)
            {
                Checker.ArgumentTrue(false, 1, error.Message);
                throw error;
            }
        }

        /// <summary>Make delegate that is constructed method from current instance.<para></para>
        /// Dynamic method return value to object type.<para></para>
        /// If method return void delegate is return null.</summary>
        /// <typeparam name="TFunc">Type of delegate.</typeparam>
        /// <param name="method">Method.</param>
        /// <param name="obj">An object that method call. If method is static value is ignoring.</param>
        /// <param name="assignValues">If parameter is less than your method parameter, calls method call that assign this parameter.</param>
        /// <returns>A delegate that method call.</returns>
        public static TFunc ToDelegate<TFunc>(this MethodInfo method, object obj = null, params object[] assignValues) where TFunc : class
        {
            Checker.ArgumentNotNull(method, 1);
            try
            {
                // With throwOnBindFailure false this returns null rather than throwing when the
                // signatures don't bind exactly, and that null starts the expression-tree path
                // below.
                var dele = Delegate.CreateDelegate(typeof(TFunc), obj, method, false) as TFunc;
                if (dele != null)
                {
                    return dele;
                }

                DelegateInfo delegateInfo = DelegateInfo.FromDelegateType(typeof(TFunc));

                ParameterExpression[] funcParamsList = delegateInfo.Parameters.Select(Expression.Parameter).ToArray();
                var methodParamsList = MethodParameterList(method, funcParamsList, assignValues).ToArrayCast<Expression>();

                Expression call;
                if (method.IsStatic)
                {
                    // A static method ignores obj, as the parameter description states.
                    call = Expression.Call(method, methodParamsList);
                }
                else
                {
                    // The target object is stored as a constant, so the delegate always calls the
                    // object passed here, not one supplied at call time.
                    ConstantExpression instance = Expression.Constant(obj);
                    call = Expression.Call(instance, method, methodParamsList);
                }

                if (ReturnType(method) != delegateInfo.Return)
                {
                    call = ReturnType(method) == typeof(void) ? Expression.Block(call, Expression.Default(delegateInfo.Return)) : Expression.Convert(call, delegateInfo.Return);
                }

                return Expression.Lambda<TFunc>(call, funcParamsList).Compile();
            }
            catch (Exception error)
            {
                Checker.ArgumentTrue(false, 1, error.Message);
                throw error;
            }
        }

        private static IEnumerable<Expression> MethodParameterList(MethodInfo method, ParameterExpression[] funcParamsList, object[] assignValues)
        {
            // This Select is lazy, so the conversions are built only when Expression.Call
            // enumerates the sequence.
            var methodParamsList = method.GetParameters().Select((arg, index) =>
            {
                if (index < funcParamsList.Length)
                {
                    // A delegate parameter whose type differs from the method parameter gets a
                    // Convert node, so a delegate taking object can call a method taking a
                    // concrete type.
                    if (funcParamsList[index].Type != arg.ParameterType)
                    {
                        return Expression.Convert(funcParamsList[index], arg.ParameterType);
                    }
                    else
                    {
                        return funcParamsList[index].ReturnAs<Expression>();
                    }
                }

                // Method parameters beyond the delegate's own are filled from assignValues in
                // order, then from each parameter's DefaultValue. For example, a method with 4
                // parameters, a delegate with 2 and one assigned value gives delegate, delegate,
                // assignValues[0], default.
                return index - funcParamsList.Length < assignValues.Length ?
                    Expression.Constant(assignValues[index - funcParamsList.Length], arg.ParameterType) : Expression.Constant(arg.DefaultValue, arg.ParameterType);
            });
            return methodParamsList;
        }

        /// <summary>Change to DelegateInfo from method base.</summary>
        public static DelegateInfo ToDelegateInfo(this MethodBase method)
        {
            var info = DelegateInfo.FromType(ReturnType(method), method.GetParameters().Select(param => param.ParameterType));
            return info;
        }

        private static Type ReturnType(this MethodBase method)
        {
            // A constructor counts as returning its declaring type. Any other MethodBase counts as
            // void.
            return TypeInference.TypeSwitch(method.Cash(), typeof(void))
                .Case<MethodInfo>(m => m.ReturnType)
                .Case<ConstructorInfo>(m => m.DeclaringType)
                .Result;
        }

        private static bool HasReturnValue(this MethodBase method)
        {
            var type = ReturnType(method);
            bool has = type != null && type != typeof(void);
            return has;
        }

        #endregion

        /// <summary>Change to property delegate from property info.</summary>
        /// <typeparam name="T">Type of getter and setter.</typeparam>
        /// <param name="info">Property info.</param>
        /// <param name="obj">Instance of property.</param>
        /// <returns>Property class that can get or set property value.</returns>
        public static IProperty<T> ToDelegate<T>(this PropertyInfo info, object obj)
        {
            Checker.NotNull(info, 1);
            // The lambda names the overload to call, and the type array gives its type arguments
            // in order, here the declaring type and T.
            return ModuleInfo.InvokeStaticMethod<IProperty<T>>(() => ToDelegate<object, T>(info, obj), new[] { info.DeclaringType, typeof(T) }, info, obj);
        }

        /// <summary>Change to property delegate from property info.<para></para>
        /// Type of getter and setter is object.</summary>
        /// <typeparam name="TClass">Class type of property parent class.</typeparam>
        /// <param name="info">Property info.</param>
        /// <param name="obj">Instance of property.</param>
        /// <returns>Property class that can get or set property value.</returns>
        public static IPropertyClass<TClass> ToDelegate<TClass>(this PropertyInfo info, TClass obj)
        {
            Checker.NotNull(info, 1);
            return ModuleInfo.InvokeStaticMethod<IPropertyClass<TClass>>(() => ToDelegate<TClass, object>(info, obj), new Type[] { typeof(TClass), info.PropertyType }, info, obj);
        }

        /// <summary>Change to property delegate from property info.<para></para>
        /// Type fo getter and setter is object.</summary>
        /// <param name="info">Property info.</param>
        /// <param name="obj">Instance of property.</param>
        /// <returns>Property class that can get or set property value.</returns>
        public static IProperty ToDelegate(this PropertyInfo info, object obj = null)
        {
            Checker.NotNull(info, 1);
            if (info.IsStatic() == true)
            {
                // Static properties take no instance, so they go through the single-type-argument
                // overload, closed over the property type.
                return ModuleInfo.InvokeStaticMethod<IProperty>(() => ToDelegate<object>(info), info.PropertyType, info);
            }
            else
            {
                return ModuleInfo.InvokeStaticMethod<IProperty>(() => ToDelegate<object, object>(info, obj), new[] { info.DeclaringType, info.PropertyType }, info, obj);
            }
        }

        /// <summary>Change to property delegate from property info.</summary>
        /// <typeparam name="TClass">Class type of property parent class.</typeparam>
        /// <typeparam name="T">Non class type of setter and getter.</typeparam>
        /// <param name="info">Property info.</param>
        /// <param name="obj">Instance of property. If <paramref name="info"/> is static, throw error. If obj is null, throw error.</param>
        /// <returns>Property class that can get or set property value.</returns>
        public static IProperty<TClass, T> ToDelegate<TClass, T>(this PropertyInfo info, TClass obj)
        {
            // The checks run in order. A property with no public getter or with index parameters
            // is rejected first, then a static property, then a null instance, then type
            // mismatches.
            Checker.ArgumentTrue(info.IsDelegateMakable(), 1);
            Checker.ArgumentTrue(info.IsStatic() == false, 1);
            Checker.ArgumentTrue(obj != null, 1);
            // T must be a base of the property type, so a property of type string can be read as
            // object but not the reverse.
            Checker.ArgumentTrue(info.PropertyType.Inherits(typeof(T)), 1);
            // TClass must derive from the declaring type so the getter can be invoked on it.
            Checker.ArgumentTrue(typeof(TClass).Inherits(info.DeclaringType), 1);

            var property = new Property<TClass, T>(info, obj);
            return property;
        }

        /// <summary>Change to property delegate from property info.</summary>
        /// <typeparam name="T">Class type of setter and getter.</typeparam>
        /// <param name="info">Property info.</param>
        /// <returns>Property class that can get or set property value.</returns>
        public static IProperty<T> ToDelegate<T>(this PropertyInfo info)
        {
            Checker.ArgumentTrue(info.IsDelegateMakable(), 1);
            Checker.ArgumentTrue(info.IsStatic() == true, 1);
            Checker.ArgumentTrue(info.PropertyType.Inherits(typeof(T)), 1);

            return new Property<T>(info);
        }

        /// <summary>Change to dynamic property delegate from property info.</summary>
        /// <typeparam name="T">Any dynamic types of getter and setter.</typeparam>
        /// <param name="info">Property info.</param>
        /// <returns>Dynamic property class that can get or set property value.</returns>
        public static IDynamicProperty<T> ToDynamicDelegate<T>(this PropertyInfo info)
        {
            Checker.NotNull(info, 1);
            var property = ModuleInfo.InvokeStaticMethod<IDynamicProperty<T>>(() => ToDynamicDelegate<object, T>(info), new[] { info.DeclaringType, info.PropertyType }, info);
            return property;
        }

        /// <summary>Change to dynamic property delegate from property info.</summary>
        /// <typeparam name="TClass">Class type of property parent class.</typeparam>
        /// <param name="info">Property info.</param>
        /// <returns>Dynamic property class that can get or set property value.</returns>
        public static IDynamicPropertyClass<TClass> ToDynamicDelegateClass<TClass>(this PropertyInfo info)
        {
            Checker.NotNull(info, 1);

            var property = ModuleInfo.InvokeStaticMethod<IDynamicPropertyClass<TClass>>(() =>
                ToDynamicDelegate<TClass, object>(info), new[] { typeof(TClass), info.PropertyType }, info);
            return property;
        }

        /// <summary>Change to dynamic property delegate from property info.</summary>
        /// <param name="info">Property info.</param>
        /// <returns>Dynamic property class that can get or set property value.</returns>
        public static IDynamicProperty ToDynamicDelegate(this PropertyInfo info)
        {
            Checker.NotNull(info, 1);

            var property = ModuleInfo.InvokeStaticMethod<IDynamicProperty>(() => ToDynamicDelegate<object, object>(info), new[] { info.DeclaringType, info.PropertyType }, info);
            return property;
        }

        /// <summary>Change to dynamic property delegate from property info.</summary>
        /// <typeparam name="TClass">Class type of property parent class.</typeparam>
        /// <typeparam name="T">Type of setter and getter.</typeparam>
        /// <param name="info">Property info.</param>
        /// <returns>Dynamic property class that can get or set property value.</returns>
        public static IDynamicProperty<TClass, T> ToDynamicDelegate<TClass, T>(this PropertyInfo info)
        {
            Checker.ArgumentTrue(info.IsDelegateMakable(), 1);
            Checker.ArgumentTrue(info.IsStatic() == false, 1);
            Checker.ArgumentTrue(info.PropertyType.Inherits(typeof(T)), 1);
            Checker.ArgumentTrue(typeof(TClass).Inherits(info.DeclaringType), 1);

            var property = new DynamicProperty<TClass, T>(info);
            return property;
        }

        private static bool IsDelegateMakable(this PropertyInfo info)
        {
            Checker.NotNull(info, 2);
            // GetGetMethod returns only a public getter. A property without one makes the check
            // throw instead of returning false.
            var getter = info.GetGetMethod();
            Checker.ArgumentTrue(getter != null, 2);
            // Indexers are excluded because the property wrappers pass no index arguments.
            bool is_makable = info.GetIndexParameters().Length == 0;
            return is_makable;
        }

        #region Operator

        /// <summary>Make Func that calculate operator of ExpressionType.</summary>
        public static Func<T, T> ToFunc<T>(this ExpressionType operation)
        {
            try
            {
                ParameterExpression operand = Expression.Parameter(typeof(T));
                // MakeUnary throws for an operator that T doesn't support, and the catch turns
                // that into null. A null result therefore means the operation isn't available for
                // T.
                UnaryExpression uexp = Expression.MakeUnary(operation, operand, typeof(T));
                if (uexp == null) return null;

                // The compiled lambda is named after the operation, which shows up in stack
                // traces.
                var dele = Expression.Lambda<Func<T, T>>(uexp, operation.ToString(), operand.Cash().Repeat(1)).Compile();
                return dele;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Make Func that calculate operator of ExpressionType.</summary>
        public static Func<T, T, TResult> ToFunc<T, TResult>(this ExpressionType operation)
        {
            var dele = operation.ToFunc<T, T, TResult>();
            return dele;
        }

        /// <summary>Make Func that calculate operator of ExpressionType.</summary>
        public static Func<TX, TY, TResult> ToFunc<TX, TY, TResult>(this ExpressionType operation)
        {
            try
            {
                ParameterExpression x = Expression.Parameter(typeof(TX));
                ParameterExpression y = Expression.Parameter(typeof(TY));
                // The body's type must match TResult, or Lambda throws and the result is null.
                // Equal on int and int with TResult bool compiles, but Add on int and int with
                // TResult long does not.
                BinaryExpression bexp = Expression.MakeBinary(operation, x, y);
                if (bexp == null) return null;

                var dele = Expression.Lambda<Func<TX, TY, TResult>>(bexp, operation.ToString(), new[] { x, y }).Compile();
                return dele;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        /// <summary>Change EqualityComparison to Func.EqualityComparison is not sealed.</summary>
        public static Func<T, T, bool> ToFunc<T>(this EqualityComparison<T> @delegate)
        {
            return @delegate.ChangeDelegate<Func<T, T, bool>>();
        }

        /// <summary>Change Comparison to Func.Comparison is not sealed.</summary> 
        public static Func<T, T, int> ToFunc<T>(this Comparison<T> @delegate)
        {
            return @delegate.ChangeDelegate<Func<T, T, int>>();
        }

        /// <summary>Change Func to EqualityComparison.Func is not sealed.</summary> 
        public static EqualityComparison<T> ToComparison<T>(this Func<T, T, bool> @delegate)
        {
            return @delegate.ChangeDelegate<EqualityComparison<T>>();
        }

        /// <summary>Change Func to Comparison.Func is not sealed.</summary> 
        public static Comparison<T> ToComparison<T>(this Func<T, T, int> @delegate)
        {
            return @delegate.ChangeDelegate<Comparison<T>>();
        }

        /// <summary>Change Predicate to Func. Predicate is not sealed.</summary> 
        public static Func<bool> ToFunc(this Predicate @delegate)
        {
            return @delegate.ChangeDelegate<Func<bool>>();
        }

        /// <summary>Change System.Predicate to Func. System.Predicate is not sealed.</summary> 
        public static Func<T, bool> ToFunc<T>(this System.Predicate<T> @delegate)
        {
            return @delegate.ChangeDelegate<Func<T, bool>>();
        }

        /// <summary>Change Predicate to Func. Predicate is not sealed.</summary> 
        public static Func<T1, T2, bool> ToFunc<T1, T2>(this Predicate<T1, T2> @delegate)
        {
            return @delegate.ChangeDelegate<Func<T1, T2, bool>>();
        }

        /// <summary>Change Converter to Func. Converter is not sealed.</summary>
        public static Func<T1, T2> ToFunc<T1, T2>(this Converter<T1, T2> @delegate)
        {
            return @delegate.ChangeDelegate<Func<T1, T2>>();
        }

        /// <summary>
        /// Only delegates whose method is in a non-dynamic assembly are rebuilt. Others give null.
        /// The new delegate keeps the same method and target.
        /// </summary>
        private static TDelegate ChangeDelegate<TDelegate>(this Delegate @delegate) where TDelegate : class
        {
            var method = @delegate.Method;
            var func = method != null && method.DeclaringType != null && method.DeclaringType.Assembly != null &&
                method.DeclaringType.Assembly.IsDynamic == false ?
                method.ToDelegate<TDelegate>(@delegate.Target) : null;
            return func;
        }

        #region Reflection Extensions

        /// <summary>Returns MemberInfo from specified <see cref="Expression"/>.</summary>
        public static MemberInfo GetMember(this Expression ex)
        {
            // Node types not listed give null. BinaryExpression and UnaryExpression also give null
            // when they use a built-in operator with no method.
            var member = TypeInference.TypeSwitch<Expression, MemberInfo>(ex.Cash(), null)
                .Case<MemberExpression>(node => node.Member)
                .Case<MethodCallExpression>(node => node.Method)
                .Case<IndexExpression>(node => node.Indexer)
                .Case<NewExpression>(node => node.Constructor)
                .Case<BinaryExpression>(node => node.Method)
                .Case<UnaryExpression>(node => node.Method)
                .Case<SwitchExpression>(node => node.Comparison)
                .Result;
            return member;
        }

        /// <summary>Get instance of <see cref="Expression"/> that <see cref="MemberInfo"/> of specified <see cref="Expression"/>.</summary>
        /// <exception cref="InvalidOperationException">Specified <paramref name="ex"/> is not member selection expression.</exception>
        /// <exception cref="InvalidOperationException">
        /// The expression tree does not exist in .NET Framework runtime memory.
        /// -or- The expression is serialized from other runtime memory or remote machine. .NET Framework runtime does not have an expression tree.
        /// </exception>
        /// <exception cref="InvalidOperationException">An error has occurred while compiling the expression tree representing.</exception>
        /// <exception cref="MemberAccessException">Target has not the specified member.</exception>
        public static object GetMemberInstance(this Expression ex)
        {
            // A static member or static call has no instance expression, which gives null here.
            var instance = TypeInference.TypeSwitch<Expression>(ex.Cash())
                .Case<MemberExpression, Expression>(node => node.Expression)
                .Case<MethodCallExpression>(node => node.Object)
                .Case<IndexExpression>(node => node.Object)
                .Result;

            // The instance expression is evaluated to get the actual object. This is where the
            // compile and access exceptions listed above can come from.
            var instanceValue = instance.Cash().IfNotNull(obj => obj.ToValue(), (object)null);
            return instanceValue;
        }

        /// <summary>Get static func delegate from static method.</summary>
        /// <typeparam name="T">Func type value of method. If TFunc is not Func, error is occored.</typeparam>
        /// <param name="type">Type.</param>
        /// <param name="name">Static method name.</param>
        public static Func<T> GetFunc<T>(this Type type, string name)
        {
            var func = GetFuncDelegate<Func<T>>(type, name);
            return func;
        }

        /// <summary>Get static func delegate from static method with return value.</summary>
        /// <typeparam name="T">Param value of method. If <typeparamref name="T"/> is not matched, error is occored.</typeparam>
        /// <param name="type">Type.</param>
        /// <param name="name">Static method name.</param>
        public static Func<T, TResult> GetFunc<T, TResult>(this Type type, string name)
        {
            var func = GetFuncDelegate<Func<T, TResult>>(type, name);
            return func;
        }

        /// <summary>Get static func delegate from static method with return value.<para></para>
        /// If paramTypes elements has null, matcher regard as invalid.</summary>
        /// <typeparam name="T1">Param value of method. If <typeparamref name="T1"/> is not matched, error is occored.</typeparam>
        /// <typeparam name="T2">Param value of method. If <typeparamref name="T2"/> is not matched, error is occored.</typeparam>
        /// <param name="type">Type.</param>
        /// <param name="name">Static method name.</param>
        public static Func<T1, T2, TResult> GetFunc<T1, T2, TResult>(this Type type, string name)
        {
            var func = GetFuncDelegate<Func<T1, T2, TResult>>(type, name);
            return func;
        }

        private static TFunc GetFuncDelegate<TFunc>(this Type type, string name) where TFunc : class
        {
            Checker.NotNull(type, 1);
            Checker.ArgumentNotNull(name, 1);
            // TFunc must be a delegate type. Its generic arguments are read as parameter types
            // followed by a return type.
            Checker.ArgumentTrue(typeof(TFunc).IsSubclassOf(typeof(Delegate)), 1);

            // The last generic argument of a Func is its return type. That slot is set to null so
            // it isn't taken as a parameter type. For example, Func<int, string, bool> gives [int,
            // string, null] and returns bool.
            var tTypes = typeof(TFunc).GetGenericArguments();
            var returnType = tTypes[tTypes.Length - 1];
            tTypes[tTypes.Length - 1] = null;

            var func = type.GetFuncDelegate<TFunc>(name, tTypes, returnType);

            return func;
        }

        private static TFunc GetFuncDelegate<TFunc>(this Type type, string name, Type[] paramTypes, Type returnType = null) where TFunc : class
        {
            // A null parameter list is treated as an empty one, which looks up a parameterless
            // method.
            paramTypes = paramTypes ?? new Type[0];
            paramTypes = paramTypes.Where().ToArray();
            // A null return type means void.
            returnType = returnType ?? typeof(void);

            // An exact non-generic match is tried first. When it fails, the search falls back to a
            // generic method with the same name and signature.
            MethodInfo method = type.GetMethod(name, paramTypes);
            bool isMatch = method != null && method.IsStatic == true && method.ReturnType == returnType &&
                method.GetParameters().Select(p => p.ParameterType).SequenceEqual(paramTypes);
            if (isMatch == false)
            {
                method = type.GetGenericMethod(name, returnType, paramTypes);
            }
            // If the method found is still unsuitable, including an open generic one, the search
            // moves up to the base type. It stops at the root type, whose BaseType is null, and
            // there the null check below throws.
            if (type.BaseType != null)
            {
                bool isMatch2 = method != null && method.IsStatic == true && method.ContainsGenericParameters == false && method.ReturnType == returnType &&
                    method.GetParameters().Select(p => p.ParameterType).SequenceEqual(paramTypes);
                if (isMatch2 == false)
                {
                    var delegate2 = GetFuncDelegate<TFunc>(type.BaseType, name, paramTypes, returnType);
                    return delegate2;
                }
            }

            Checker.ArgumentTrue(method != null, 3, "there is no method.");
            var @delegate = method.ToDelegate<TFunc>(method);
            return @delegate;
        }

        #endregion
    }
}
