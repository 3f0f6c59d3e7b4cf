using System;
using System.Linq;
using System.Linq.Expressions;
using System.Diagnostics;
using System.Reflection;
using System.ComponentModel;
using System.Collections.Generic;

using PelsaVan.Linq.Expressions;



namespace PelsaVan.Reflection {
    /// <summary> This class contains modules like a module.
    /// <para> When using, 'using static PelsaVan.Reflection.ModuleInfo;' </para>
    /// </summary>
    public static class ModuleInfo {

        /// <summary> This method indicates whether the specified object instances are considered equal. 
        /// <para> If, the specified objects are references to the same object or both are null, it returns true.
        /// </para>
        /// Otherwise returns the value that the Object.Equals (Object) method returns. 
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool Equals(object objA, object objB) {
            return object.Equals(objA, objB);
        }


        /// <summary> This method determines whether the specified objects are the same instance. </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool ReferenceEquals(object objA, object objB) {
            return object.ReferenceEquals(objA, objB);
        }


        /// <summary> This method define a type.
        /// <para> Define a base type by specify the base type or a type of interface or generic parameter constraint.</para>
        /// <para> The specified interfaces will be added to implemented interface list.</para>
        /// </summary>
        /// <param name="namespace">The specified type namespace. </param>
        /// <param name="name">The specified type name. </param>
        /// <param name="owner">The owner of this type. If do not has any owner, set null. </param>
        /// <param name="base">The base type. </param>
        /// <param name="interface" type="IEnumerable{Type}">The interfaces this type impliments. </param>
        public static Type DefineType(string @namespace, string name, Type owner, TypeAttributes attributes,
                                                                IEnumerable<Type> generics, Type @base, IEnumerable<Type> @interface) {
            // A base type supplies the namespace when none is given. Without a base the type
            // derives from object.
            if (@base != null) { @namespace = @namespace ?? @base.Namespace; }
            Checker.ArgumentNotNull(@namespace, 1);  Checker.ArgumentNotNull(name, 1);
            return (new ClrCodeType(name, @namespace, attributes, @base?? typeof(object), @interface, generics, owner));
        }

        /// <summary> This method define a type.
        /// <para> Define a base type by specify the base type or a type of interface or generic parameter constraint.</para>
        /// <para> The specified interfaces will be added to implemented interface list.</para>
        /// </summary>
        /// <param name="namespace">The specified type namespace. </param>
        /// <param name="name">The specified type name. </param>
        /// <param name="owner">The owner of this type. If do not has any owner, set null. </param>
        /// <param name="params" name="base" type="Type"> The base type.</param>
        /// <param name="params" name="interface" type="Type">The implemented interface.</param>
        public static Type DefineType(string @namespace, string name, Type owner, TypeAttributes attributes, params Type[] genericsBaseInterfaces) {
            var constraints = (genericsBaseInterfaces?? Type.EmptyTypes).Where();
            // The base is the first non-sealed class that is not a generic parameter, e.g.
            // (Stream, IDisposable) gives Stream. The whole list is passed both as generics and as
            // interfaces.
            var result = DefineType(@namespace, name, owner,attributes, constraints, 
                                                   constraints.Where(type => type.IsClass && (!type.IsValueType) && (!type.IsSealed) && !type.IsGenericParameter).FirstOrDefault(), constraints);
            return result;
        }

        /// <summary> This method define a type.
        /// <para> Define a base type by specify the base type or a type of interface or generic parameter constraint.</para>
        /// <para> The specified interfaces will be added to implemented interface list.</para>
        /// </summary>
        /// <param name="namespace">The specified type namespace. </param>
        /// <param name="name">The specified type name. </param>
        /// <param name="params" name="base" type="Type"> The base type.</param>
        /// <param name="params" name="interface" type="Type">The implemented interface.</param>
        public static Type DefineType(string @namespace, string name, params Type[] genericsBaseInterfaces) {
            var type = DefineType(@namespace, name, null, TypeAttributes.Public, genericsBaseInterfaces);
            return type;
        }


        /// <summary> Define a generic parameter whitch can add constraint.
        /// <para> Define a base type by specify the base type or a type of interface or generic parameter constraint.</para>
        /// <para> The result logic type matches: where name : <param name="base">base</param>, <paramref name="interface" /></para>
        /// </summary>
        /// <param name="params" name="base"> The base type.</param>
        /// <param name="params" name="interface">The constraint interfaces.</param>
        public static Type DefineGenericParameter(string name, GenericParameterAttributes attributes, Type @base, IEnumerable<Type> @interface) {
            Checker.ArgumentNotNull(name, 1);
            return new ClrCodeGenericParameter(name, attributes, @base, @interface);
        }


        /// <summary> Define a generic parameter whitch can add constraint.
        /// <para> Define a constraint type by first specify the constraint base type or class or the interface. All constraints can be inferenced.</para>
        /// <para> The result logic type matches: where name : <param name="contracts">contracts</param></para>
        /// </summary>
        /// <param name="params" name="contracts">The contraint types.</param>
        public static Type DefineGenericParameter(string name, GenericParameterAttributes attributes, params Type[] contracts) {
            var constraints = (contracts?? Type.EmptyTypes).Where();
            // Uses the same base selection as DefineType. The full list still goes in as the
            // interface constraints.
            return DefineGenericParameter(name, attributes, constraints.Where(type => type.IsClass && (!type.IsValueType) && (!type.IsSealed) && !type.IsGenericParameter).FirstOrDefault(), constraints);
        }

        /// <summary> Define a generic parameter whitch can add constraint. compiler will inference the constraints by logic tips.
        /// <para> Define a constraint type by first specify the constraint base type or class or the interface. All constraints can be inferenced.</para>
        /// <para> The result logic type matches: where name : <param name="contracts">contracts</param></para>
        /// </summary>
        /// <param name="string" name="name">The name of generic parameter.</param>
        /// <param name="params" name="contracts">The contraint types.</param>
        public static Type DefineGenericParameter(string name = "T", params Type[] contracts) {
            // The attributes default to GenericParameterAttributes.None.
            var parameter = DefineGenericParameter(name, default(GenericParameterAttributes), contracts);
            return parameter;
        }


        public static Type DefineEnum<T>(string @namespace, string name, Type owner = null, IEnumerable<KeyValuePair<T, string>> values = null, bool isFlag = false,
                                                                                   TypeAttributes attributes = TypeAttributes.Public) where T : struct {
            Checker.ArgumentNotNull(@namespace, 1); Checker.ArgumentNotNull(name, 1);
            return new ClrCodeEnumType<T>(name, @namespace,  attributes, isFlag,values, owner);
        }



        /// <summary>
        /// Returns null instead of throwing. GetConverter&lt;int, double&gt;() yields x =&gt;
        /// (double)x, but GetConverter&lt;string, int&gt;() yields null because Expression.Convert
        /// finds no conversion.
        /// </summary>
        public static Func<T, TResult> GetConverter<T, TResult>() {
            try {
                var parameter = Expression.Parameter(typeof(T));
                var convert = Expression.Convert(parameter, typeof(TResult));
                if (convert == null) { return null; }
                return Expression.Lambda<Func<T, TResult>>(convert, parameter).Compile();

            } catch (Exception) { return null; }
        }





        /// <summary> This method gets a method from select expression by the method lambda.
        /// <para> The method lambda only contains the calling of the target method and no argument.</para>
        /// <para> Supports method group and generic method. When get a generic method, use default or null to replace generic type, otherwise use type replace. </para>
        /// <para>
        /// <para> eg: var method = GetMethod(() => "".GetString(default(Encoding), default(bool))); </para>
        /// <para> eg: var method = GetMethod(() => PelsaVanCore.Parse(default(object), default(Type), default(IFormatProvider))); </para>
        /// <para> eg: var method = GetMethod(() => PelsaVanCore.Parse(default(object), typeof(float), null)); </para>
        /// <para>  </para>
        /// <para> The argument IFormatProvider is default method group position.:  PelsaVanCore.Parse(value,typeof(X));</para>
        /// <para> eg: var method = GetMethod(() => PelsaVanCore.Parse("jjj", typeof(X))); </para>
        /// <para> eg: var method = GetMethod(() => "jjj".Replace('a', default(char))); </para>
        /// <para>
        /// <para> The argument default could be any null value, it is no useful for find. For example: 'GetMethod(() => "".Repeat(default(int)))' equals to 'GetMethod(() => "".Repeat(default(uint)))'.</para>
        /// <para> Search function has made the method group position processing. Do not need ensure there is any default value except the method group and generic position.</para>
        /// <para> See also <seealso cref="TypeInference.Array{T}(T[])"/>, to use generic argument for searching. But, strongly recommand using default(Type) instead of typeof(type).</para>
        /// </para>
        /// </summary>
        public static MethodInfo GetMethod(Expression<Func<object>> methodLambda) {
            var result = GetMember(methodLambda, member => member as MethodInfo);
            return result;
        }

        public static MethodInfo GetMethod(Expression<Action> methodLambda) {
            var result = GetMember(methodLambda, member => member as MethodInfo);
            return result;
        }


        public static ConstructorInfo GetConstructor(Expression<Func<object>> constructorLambda) {
            var result = GetMember(constructorLambda, member => member as ConstructorInfo);
            return result;
        }

        public static PropertyInfo GetProperty(Expression<Func<object>> propertyLambda) {
            var result = GetMember(propertyLambda, member => member as PropertyInfo);
            return result;
        }





        public static T InvokeStaticMethod<T>(Expression<Func<T>> methodLambda, Type changeGenerics, params object[] args) {
            var result = InvokeStaticMethod(methodLambda, TypeInference.Array(changeGenerics), args);
            return result;
        }

        public static T InvokeStaticMethod<T>(Expression<Func<T>> methodLambda, Type[] changeGenerics, params object[] args) {
            // The checker rejects instance members, so only a static call in the lambda matches.
            // ChangeGenerics replaces the generic arguments before the call.
            var method = GetMember(methodLambda, member => member.IsStatic() ? member as MethodInfo : null);
            var result = (T) method.ChangeGenerics(changeGenerics).Invoke(null, args);
            return result;
        }


        public static T InvokeInstanceMethod<T>(Expression<Func<T>> methodLambda, Type changeGenerics, params object[] args) {
            var result = InvokeInstanceMethod(methodLambda, TypeInference.Array(changeGenerics), args);
            return result;
        }

        /// <summary>Invoke an instance method in methodLambda. </summary>
        /// <para> This method could does not supports the unbind closure methods.  </para>
        /// <para> Method argument format (variant): object instance, *[args] </para>
        public static T InvokeInstanceMethod<T>(Expression<Func<T>> methodLambda, Type[] changeGenerics, params object[] args) {
            // Pairs the method with the instance it was called on in the lambda. Static calls are
            // rejected, and that instance must not be null.
            var method = GetMember(methodLambda, (member, ex) => member.IsStatic() ? null
                                                                                        : Tuple.Create(member as MethodInfo, ex.GetMemberInstance()));
            Checker.ArgumentTrue(method != null);
            Checker.ArgumentNotNull(method.Item2);
            var result = (T) method.Item1.ChangeGenerics(changeGenerics).Invoke(method.Item2, args);
            return result;
        }
       


        public static T TryInvokeMethod<T>(T errorValue, Expression<Action> methodLambda, Type changeGenerics, params object[] args) {
            var result = TryInvokeMethod(errorValue, methodLambda, TypeInference.Array(changeGenerics), args);
            return result;
        }
        public static T TryInvokeMethod<T>(T errorValue, Expression<Action> methodLambda, Type[] changeGenerics, params object[] args) {
            MethodInfo method; new ExpressionVisitMemberSearcherWithKey<MethodInfo>((member, ex) => member as MethodInfo).VisitContains(methodLambda, out method);
            if(method == null) { return errorValue; }
            var realMethod = method.ChangeGenerics(changeGenerics);
            if (realMethod == null) { return errorValue; }
            // errorValue comes back unchanged when the method is not found, the generic arguments
            // do not fit, the call throws, or an instance method gets no arguments. For instance
            // methods args[0] is the target: {obj, 1, 2} calls obj.M(1, 2).
            try {
                if (realMethod.IsStatic) {
                    errorValue = (T) realMethod.Invoke(null, args);
                } else {
                    if (args.Length > 0) {
                        errorValue = (T) realMethod.Invoke(args[0], args.Skip(1).ToArray());
                    }
                }
            } catch (Exception) { }
            return errorValue;
        }


        /// <summary>
        /// Fails through Checker.ArgumentTrue when the searcher finds no member the checker
        /// accepts.
        /// </summary>
        private static T GetMember<T>(Expression memberLambda, Func<MemberInfo, T> checker) where T : class {
            Checker.ArgumentNotNull(memberLambda);
            T result; Checker.ArgumentTrue(new ExpressionVisitMemberSearcher<T>(checker).VisitContains(memberLambda, out result));
            return result;
        }


        private static T GetMember<T>(Expression memberLambda, Func<MemberInfo, Expression, T> checker) where T : class {
            Checker.ArgumentNotNull(memberLambda);
            T result; Checker.ArgumentTrue(new ExpressionVisitMemberSearcherWithKey<T>(checker).VisitContains(memberLambda, out result));
            return result;
        }

        /// <summary> Check whether the entry point method of application is a STA thread-mode. </summary>
        public static bool IsSTAThread {
            get {
                // GetEntryAssembly is null under an unmanaged host, and then the result is false.
                // Only the entry method's attributes are checked, not the current thread's
                // apartment.
                var entry = Assembly.GetEntryAssembly();
                return entry != null && TypeInference.Cash(entry.EntryPoint)
                                             .IfNotNull(ep => ep.GetCustomAttributes(false).Select(obj => obj.GetType()).Contains(typeof(STAThreadAttribute)), false);
            }
        }


        /// <summary> Gets the range of stack frame. Including the entry method of application. </summary>
        public static StackFrame[] GetStackFrames(int skipFrames) {
            bool take = true;
            // The +1 skips this method's own frame.
            return new StackTrace(skipFrames.LimitMin(0) + 1, true).GetFrames().TakeWhile(frame => {
                var method = frame.GetMethod();
                // Frames run innermost first. The frame of Main or Assert.DebugEntry is kept, and
                // every frame beyond it is dropped.
                if ((method.Name == "Main") || (method == Assert.DebugEntry)) { take = false; return true; }
                return take;
            }).ToArray();
        }


        /// <summary> Gets the calling flow method. </summary>
        /// <param name="callingLevel">The level of stack.</param>
        public static MethodBase CallingMethod(int callingLevel = 1) {
            // Skips callingLevel + 1 frames. With the default of 1, this method and its caller are
            // skipped, so the result is the caller's caller.
            return new StackTrace(callingLevel.LimitMin(0) + 1, false).GetFrames().Select(frame => frame.GetMethod()).FirstOrDefault();
        }

    }
}
