using System;
using System.ComponentModel;
using System.Reflection;


namespace PelsaVan.Reflection
{
    /// <summary>
    /// Generics Code参数。
    /// </summary>
    internal class ClrCodeParameter: ParameterInfo
    {
        /// <summary>
        /// 参数名。
        /// </summary>
        private readonly string _name;
        
        /// <summary>
        /// 参数类型。
        /// </summary>
        private readonly Type _type;

        /// <summary>
        /// 默认值。
        /// </summary>
        private readonly object _default_value;

        /// <summary>
        /// 参数属性。
        /// </summary>
        private readonly ParameterAttributes _attributes;


        /// <summary>
        /// 判定指定对象实例是否相等。
        /// </summary>
        /// <param name="objA">对象实例一。</param>
        /// <param name="objB">对象实例二。</param>
        /// <returns>是否相等。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        new public static bool Equals(object objA, object objB)
        {
            var is_equals = object.Equals(objA, objB);
            return is_equals;
        }

        /// <summary>
        /// 判定指定对象实例是否相同。
        /// </summary>
        /// <param name="objA">对象实例一。</param>
        /// <param name="objB">对象实例二。</param>
        /// <returns>是否相同。</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        new public static bool ReferenceEquals(object objA, object objB)
        {
            var is_same = object.ReferenceEquals(objA, objB);
            return is_same;
        }

        /// <summary>
        /// 用类型，名称，默认值和是否具有默认值初始化 Generics Code 参数的新实例。
        /// </summary>
        /// <param name="type">参数类型。</param>
        /// <param name="name">参数名</param>
        /// <param name="defaultValue">默认值。</param>
        /// <param name="hasDefault">是否具有默认值。</param>
        private ClrCodeParameter(Type type, string name, object defaultValue, bool hasDefault)
        {
            Checker.ArgumentNotNull(type, 3);
            Checker.ArgumentNotNull(name, 3);
            this._type = type;
            this._name = name;
            this._default_value = defaultValue;
            // Only the three-argument constructor sets HasDefault. Passing null there means "the
            // default is null", while the two-argument constructor means "no default". Both leave
            // DefaultValue null.
            this._attributes = hasDefault ? ParameterAttributes.HasDefault : ParameterAttributes.None;
        }

        /// <summary>
        /// 用类型和名称初始化 Generics Code 参数的新实例。
        /// </summary>
        /// <param name="type">参数类型。</param>
        /// <param name="name">参数名</param>
        public ClrCodeParameter(Type type, string name)
            : this(type, name, null, false)
        {
        }

        /// <summary>
        /// 用类型，名称和默认值初始化 Generics Code 参数的新实例。
        /// </summary>
        /// <param name="type">参数类型。</param>
        /// <param name="name">参数名</param>
        /// <param name="defaultValue">默认值。</param>
        public ClrCodeParameter(Type type, string name, object defaultValue)
            : this(type, name, defaultValue, true)
        {
        }


        /// <summary>
        /// 获取参数的默认值。
        /// </summary>
        public override object DefaultValue
        {
            // DefaultValue is null both when there is no default and when the default is null. Use
            // Attributes to tell these apart.
            get { return this._default_value; }
        }

        /// <summary>
        /// 获取参数的默认值的原始数据。
        /// </summary>
        public override object RawDefaultValue
        {
            // No conversion is applied, so the raw value and the default value are the same
            // object.
            get { return this._default_value; }
        }

        /// <summary>
        /// 获取此参数的特性。这些特性中包括 IN、OUT 和 Retval 参数。
        /// </summary>
        public override ParameterAttributes Attributes
        {
            // This is only ever HasDefault or None. In, Out and Retval are never set.
            get { return this._attributes; }
        }

        /// <summary>
        /// 获取参数的名称。
        /// </summary>
        public override string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// 获取此参数为之成员的成员成员信息的对象类型。
        /// </summary>
        public override Type ParameterType
        {
            // The type is stored as given. No by-ref or element handling is applied.
            get { return this._type; }
        }
    }
}
