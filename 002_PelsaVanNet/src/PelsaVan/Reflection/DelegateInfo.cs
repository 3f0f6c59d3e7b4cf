using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace PelsaVan.Reflection
{
    /// <summary>Signature of a delegate type: the delegate type, its return type and its parameter types.</summary>
    public class DelegateInfo
    {
        private readonly Type _delegate;
        private readonly Type _return;
        private readonly ReadOnlyCollection<Type> _parameters;

        private DelegateInfo(Type @delegate, Type @return, IEnumerable<Type> parameters)
        {
            this._delegate = @delegate;
            this._return = @return;
            this._parameters = new ReadOnlyCollection<Type>(parameters.ToArray());
        }

        /// <summary>Get DelegateInfo from the signature of Invoke method of delegate type.<para></para>
        /// If the type is not a delegate type, returns null.</summary>
        /// <param name="delegateType">Type of delegate.</param>
        public static DelegateInfo FromDelegateType(Type delegateType)
        {
            if (!typeof(MulticastDelegate).IsAssignableFrom(delegateType))
            {
                return null;
            }
            MethodInfo invoke = delegateType.GetMethod("Invoke");
            if (invoke == null)
            {
                return null;
            }
            return new DelegateInfo(delegateType, invoke.ReturnType, invoke.GetParameters().Select(param => param.ParameterType));
        }

        /// <summary>Get DelegateInfo of Func or Action type that has the return type and the parameter types.<para></para>
        /// If the return type is void, the delegate type is Action. If no such Func or Action type exists, returns null.</summary>
        /// <param name="returnType">Return type.</param>
        /// <param name="parameterTypes">Parameter types.</param>
        public static DelegateInfo FromType(Type returnType, IEnumerable<Type> parameterTypes)
        {
            Type[] parameters = parameterTypes.ToArray();
            Type delegateType;
            bool found = returnType == typeof(void) ?
                Expression.TryGetActionType(parameters, out delegateType) :
                Expression.TryGetFuncType(parameters.Concat(new[] { returnType }).ToArray(), out delegateType);
            return found ? new DelegateInfo(delegateType, returnType, parameters) : null;
        }

        /// <summary>Type of delegate.</summary>
        public Type Delegate
        {
            get { return this._delegate; }
        }

        /// <summary>Return type of delegate. Void if delegate returns nothing.</summary>
        public Type Return
        {
            get { return this._return; }
        }

        /// <summary>Parameter types of delegate.</summary>
        public ReadOnlyCollection<Type> Parameters
        {
            get { return this._parameters; }
        }
    }
}
