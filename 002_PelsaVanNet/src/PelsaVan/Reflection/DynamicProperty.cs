/*
 * Wraps a reflected property with accessor delegates that take the target instance as an argument
 * on each call, so one wrapper serves any number of objects. The constructor builds four shapes
 * each for the get and set accessors, with typed or object on the instance side and on the value
 * side. The explicit interface members return whichever shape the caller's interface view asks
 * for. Setter fields stay null for a property without a public setter.
 */
using System;
using System.Reflection;
using System.Linq.Expressions;


namespace PelsaVan.Reflection {
    internal class DynamicProperty<TClass, T> : PelsaVan.ComponentModel.PelsaVanCore.NonElement, IDynamicProperty<TClass,T> {
        private PropertyInfo _info;
        private Func<object, object> _getter_oo;
        private Action<object, object> _setter_oo;
        private Func<object, T> _getter_o;
        private Action<object, T> _setter_o;
        private Func<TClass, object> _getter_c;
        private Action<TClass, object> _setter_c;
        private Func<TClass, T> _getter;
        private Action<TClass, T> _setter;

        public PropertyInfo Info { get { return _info; } }

        /// <summary>
        /// All four setter delegates are assigned together, so checking the strongly typed one
        /// stands for the rest.
        /// </summary>
        public bool HasSetter { get { return _setter != null; } }



        /// <summary>
        /// These return delegates built once in the constructor; every Set member returns null when
        /// the property has no public setter.
        /// </summary>
        Func<object, object> IDynamicProperty.Get { get { return _getter_oo; } }
        Action<object, object> IDynamicProperty.Set { get { return _setter_oo; } }
        Func<object, T> IDynamicProperty<T>.Get { get { return _getter_o; } }
        Action<object, T> IDynamicProperty<T>.Set { get { return _setter_o; } }
        Func<TClass, object> IDynamicPropertyClass<TClass>.Get { get { return _getter_c; } }
        Action<TClass, object> IDynamicPropertyClass<TClass>.Set { get { return _setter_c; } }
        Func<TClass, T> IDynamicProperty<TClass,T>.Get { get { return _getter; } }
        Action<TClass, T> IDynamicProperty<TClass, T>.Set { get { return _setter; } }

        internal DynamicProperty(PropertyInfo info) {
            _info = info;

            var getter = info.GetGetMethod();
            // GetSetMethod with no arguments returns only a public set accessor, so a private or
            // missing setter leaves every setter field null.
            var setter = info.GetSetMethod();
            _getter = getter.ToDynamicDelegate<Func<TClass, T>>();
            _getter_c = getter.ToDynamicDelegate<Func<TClass, object>>();
            _getter_o = getter.ToDynamicDelegate<Func<object, T>>();
            _getter_oo = getter.ToDynamicDelegate<Func<object, object>>();
            if (setter != null) {
                _setter = setter.ToDynamicDelegate<Action<TClass, T>>();
                _setter_c = setter.ToDynamicDelegate<Action<TClass, object>>();
                _setter_o = setter.ToDynamicDelegate<Action<object, T>>();
                _setter_oo = setter.ToDynamicDelegate<Action<object, object>>();
            }
        }

        public override string ToString() {
            // Joins the description, type string and name with single spaces, e.g. an int property
            // named Count ends in "int Count".
            var value = _info.GetDescription() + " "
                      + _info.PropertyType.ToTypeString() + " "
                      + _info.Name;
            return value;
        }
    }
}
