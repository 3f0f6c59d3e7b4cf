/*
 * Wraps a reflected property with delegates already bound to one target, so its getter and setter
 * take no instance argument. SetObject builds them: for a static getter it binds no target,
 * otherwise it binds the given object, and the typed and object-valued forms are rebuilt together.
 * Property<TClass, T> keeps the bound instance and rebinds every delegate whenever a non-null
 * instance is assigned.
 */
using System;
using System.Reflection;
using System.Linq.Expressions;



namespace PelsaVan.Reflection {
    internal class Property<T> : PelsaVan.ComponentModel.PelsaVanCore.NonElement, IProperty<T>, IProperty {
        private PropertyInfo _info;
        private Func<T> _getter;
        private Action<T> _setter;
        private Func<object> _getter_o;
        private Action<object> _setter_o;

        public PropertyInfo Info { get { return _info; } }

        public bool HasSetter { get { return _setter != null; } }



        Func<T> IProperty<T>.Get { get { return _getter; } }
        Action<T> IProperty<T>.Set { get { return _setter; } }
        Func<object> IProperty.Get { get { return _getter_o; } }
        Action<object> IProperty.Set { get { return _setter_o; } }


        internal Property(PropertyInfo info) : this(info, null) { }

        /// <summary>
        /// SetObject runs from this constructor before the derived class stores _obj, which works
        /// because it reads only its parameter and Info.
        /// </summary>
        protected Property(PropertyInfo info, object obj) {
            _info = info;
            SetObject(obj);
        }

        protected void SetObject(object obj) {
            var getter = Info.GetGetMethod();
            var setter = Info.GetSetMethod();

            // Whether the property is static is decided from the getter alone; a static property
            // needs no target, so obj is ignored in this branch.
            if (getter.IsStatic) {
                _getter = getter.ToDelegate<Func<T>>();
                _getter_o = getter.ToDelegate<Func<object>>();
                if (setter != null) {
                    _setter = setter.ToDelegate<Action<T>>();
                    _setter_o = setter.ToDelegate<Action<object>>();
                }
            } else {
                _getter = getter.ToDelegate<Func<T>>(obj);
                _getter_o = getter.ToDelegate<Func<object>>(obj);
                if (setter != null) {
                    _setter = setter.ToDelegate<Action<T>>(obj);
                    _setter_o = setter.ToDelegate<Action<object>>(obj);
                }
            }
        }

        public override string ToString() {
            var value = _info.GetDescription() + " "
                      + _info.PropertyType.ToTypeString() + " "
                      + _info.Name;
            return value;
        }
    }


    internal class Property<TClass, T> : Property<T>, IProperty<TClass, T>, IPropertyClass<TClass> {
        internal TClass _obj;

        public TClass Instance {
            get { return _obj; }
            set {
                // A null value is ignored: the previous instance and the delegates bound to it
                // stay in place.
                if (value != null) {
                    _obj = value;
                    SetObject(_obj);
                }
            }
        }

        internal Property(PropertyInfo info, TClass obj) : base(info, obj) { _obj = obj; }

    }
}
