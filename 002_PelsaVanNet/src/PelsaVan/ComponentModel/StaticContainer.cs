/*
 * Keeps at most one spare collection instance per thread for reuse. Take hands out the cached
 * instance and empties the slot, or creates a new instance when the slot is empty. Return puts an
 * instance back, replacing any instance already cached. Instances are not cleared here, so a taken
 * collection still holds whatever contents it had when it was returned.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Collections;
using System.ComponentModel;

namespace PelsaVan.ComponentModel
{
    public static class StaticContainer<T>
        where T : class, ICollection, new()
    {
        /// <summary>
        /// <see cref="#ReferenceEquals(Object,Object)" />
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool Equals(Object objA, Object objB)
        {
            return Object.Equals(objA, objB);
        }

        /// <summary>
        /// <see cref="#Equals(Object,Object)" />
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new static bool ReferenceEquals(Object objA, Object objB)
        {
            return Object.ReferenceEquals(objA, objB);
        }

        [ThreadStatic]
        private static T __container = default(T);

        private static readonly object lock_key = new object();

        public static T Take()
        {
            T result;
            lock (lock_key)
            {
                if (__container != null)
                {
                    result = __container;
                    // Clearing the slot stops a second Take on the same thread from receiving the
                    // same instance while the first is still in use.
                    __container = default(T);
                    return result;
                }
            }

            // The new instance is created outside the lock.
            return new T();
        }

        public static void Return(T container)
        {
            if (container != null)
            {
                lock (lock_key)
                {
                    // An instance already in the slot is overwritten and dropped, so after two
                    // Return calls only the last instance is kept.
                    __container = container;
                }
            }
        }
    }
}
