/*
 * Models an enum type whose members are given as a map from underlying values of type T to member
 * names, rather than loaded from compiled metadata. The constructor marks the type sealed with
 * Enum as its base, drops entries with blank names, and keeps the rest in one dictionary. All of
 * the name, value and lookup methods read that same dictionary.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;


namespace PelsaVan.Reflection
{
    /// <summary>
    /// Generics Code枚举类型。
    /// </summary>
    internal class ClrCodeEnumType<T>: ClrCodeType
        where T: struct
    {
        /// <summary>
        /// 是否标志枚举。
        /// </summary>
        private readonly FlagsAttribute _flags_attribute;

        /// <summary>
        /// 枚举值映射。
        /// </summary>
        private readonly IDictionary<T, string> _values;


        /// <summary>
        /// 是否枚举类型。
        /// </summary>
        public sealed override bool IsEnum
        {
            get { return true; }
        }


        /// <summary>
        /// 用于指定名称，命名空间，属性，是否标志，枚举值列表和宿主类型，初始化 Generics Code 枚举类型的新实例。
        /// </summary>
        /// <param name="name">类型名称。</param>
        /// <param name="namespace">命名空间。</param>
        /// <param name="attributes">类型属性。</param>
        /// <param name="isFlag">是否标志枚举。</param>
        /// <param name="values">枚举值列表。</param>
        /// <param name="owner">宿主类型。</param>
        public ClrCodeEnumType(string name, string @namespace, TypeAttributes attributes,
            bool isFlag, IEnumerable<KeyValuePair<T, string>> values, Type owner)
            : base(name, @namespace, attributes | TypeAttributes.Sealed, typeof(Enum), null, null, owner)
        {
            // The flags attribute exists only when isFlag is true; otherwise the field stays null
            // and GetCustomAttributes reports no flags marker.
            this._flags_attribute = isFlag ? new FlagsAttribute() : null;
            // Pairs whose name is null, empty or whitespace are discarded, so they never show up
            // in GetEnumNames, GetEnumValues or name lookups.
            this._values = (values ?? values.ToEmpty()).Where(pair => !string.IsNullOrWhiteSpace(pair.Value)).ToDictionary();
        }


        /// <summary>
        /// 获取自定义属性。
        /// </summary>
        /// <param name="inherit">沿继承链查找。</param>
        /// <returns>属性对象数组。</returns>
        public override object[] GetCustomAttributes(bool inherit)
        {
            // The base attributes are joined with the flags field, which may be null, before the
            // array is built.
            var attributes = ((IEnumerable<object>)base.GetCustomAttributes(inherit)).ConcatItem((object)this._flags_attribute)
                .Where().ToArray();
            return attributes;
        }

        /// <summary>
        /// 获取枚举的基础数据类型。
        /// </summary>
        /// <returns>底层类型。</returns>
        public sealed override Type GetEnumUnderlyingType()
        {
            // T is the key type itself, so an enum built with T = int reports int as its
            // underlying type.
            return typeof(T);
        }

        /// <summary>
        /// 获取枚举定义的所有成员名。
        /// </summary>
        /// <returns>成员名数组。</returns>
        public sealed override string[] GetEnumNames()
        {
            return this._values.Values.ToArrayCast<string>();
        }

        /// <summary>
        /// 获取指定值的成员名。
        /// </summary>
        /// <param name="value">值。</param>
        /// <returns>成员名。</returns>
        public sealed override string GetEnumName(object value)
        {
            // This check must come first: a value that is not a T would make the cast throw, and a
            // missing key would make the dictionary indexer throw.
            if (this.IsEnumDefined(value))
            {
                var name = this._values[(T)value];
                return name;
            }
            return null;
        }

        /// <summary>
        /// 检查指定的值是否存在。
        /// </summary>
        /// <param name="value">值。</param>
        /// <returns>是否存在。</returns>
        public sealed override bool IsEnumDefined(object value)
        {
            // Only an exact T passes. A boxed int 1 fails when T is byte, and so does null.
            var is_def = value is T && this._values.ContainsKey((T)value);
            return is_def;
        }

        /// <summary>
        /// 获取枚举的所有值。
        /// </summary>
        /// <returns>值集合。</returns>
        public sealed override Array GetEnumValues()
        {
            return this._values.Keys.ToArrayCast<T>();
        }
    }
}
