/*
 * Presents a read-only view of another CrossDictionary that converts each stored TBase into TValue
 * through a selector at the moment a value is read. Outer keys, inner keys, index pairs and
 * dimension all come straight from the wrapped dictionary, so changes made there show through this
 * view. Writes are refused, and the reported tensor type is the wrapped one with the read-only
 * edit mode flag added.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using PelsaVan.Numerics;
using PelsaVan.Reflection;

namespace PelsaVan.ComponentModel
{
    internal sealed class CrossDictionarySelected<TOuterKey, TInnerKey, TValue, TBase> : CrossDictionary<TOuterKey, TInnerKey, TValue>
    {
        private readonly CrossDictionary<TOuterKey, TInnerKey, TBase> _core;
        private readonly Func<TBase, TValue> _selector;

        internal CrossDictionarySelected(CrossDictionary<TOuterKey, TInnerKey, TBase> core, Func<TBase, TValue> selector, TValue @default)
            : base(@default)
        {
            Checker.ArgumentNotNull(core, 1);
            Checker.ArgumentNotNull(selector, 1);

            _core = core;
            _selector = selector;
        }

        public sealed override TOuterKey[] GetOuterKeys()
        {
            return _core.GetOuterKeys();
        }

        public sealed override TInnerKey[] GetInnerKeys()
        {
            return _core.GetInnerKeys();
        }

        public sealed override bool TryGetValue(TOuterKey outerKey, TInnerKey innerKey, out TValue value)
        {
            TBase valueBase;
            if (!_core.TryGetValue(outerKey, innerKey, out valueBase))
            {
                // When the wrapped dictionary has no entry, the selector is not called and the
                // caller gets _default together with false.
                value = _default;
                return false;
            }

            // The selector runs on every successful read and its result is not cached, so reading
            // the same pair twice calls it twice.
            value = _selector(valueBase);
            return true;
        }

        internal sealed override void TrySetValue(TOuterKey outerKey, TInnerKey innerKey, TValue value)
        {
            // TrySetValue always throws, whatever keys or value are passed.
            throw Checker.NotSupported(2);
        }

        public sealed override IEnumerable<Tuple<TOuterKey, TInnerKey>> Indexes
        {
            get { return _core.Indexes; }
        }

        public sealed override Int32 Dim
        {
            get { return _core.Dim; }
        }

        internal sealed override TensorTypes GetTensorType()
        {
            // The bitwise OR keeps every flag the wrapped dictionary reports and adds only
            // EditModeReadOnly.
            return _core.GetTensorType() | TensorTypes.EditModeReadOnly;
        }
    }
}
