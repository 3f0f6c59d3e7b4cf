/*
 * Declares small contracts used across the library: dimension descriptors that pair a tensor kind
 * with a size, read-write value holders, two-way converters, codes naming how one index range lies
 * relative to another, and a callback shape for finding the next range in a string.
 */
using System;

namespace PelsaVan
{
    public interface IDimension
    {
        PelsaVan.Numerics.TensorTypes Type { get; }
        int Dim { get; }
    }

    public interface IIOValue<T>
    {
        T Value { get; set; }
    }

    public interface IValueConverter<T1, T2>
    {
        T2 Convert(T1 value);
        T1 Convert(T2 value);
    }

    public enum IndexRangeRelation
    {
        Undefined = 0,
        BaseIsInvalid = 1,
        IsInvalid = 2,
        Before = 3,
        After = 4,
        Previous = 5,
        Next = 6,
        OverlapWithHead = 7,
        OverlapWithTail = 8,
        Equal = 9,
        Start = 10,
        End = 11,
        StartsAt = 12,
        EndsAt = 13,
        IncludedIn = 14,
        IncludedInHead = 15,
        IncludedInTail = 16,
        Includes = 17,
        HeadIncludes = 18,
        TailIncludes = 19,
    }

    /// <summary>
    /// An implementation receives the text and the offset to start searching from, and returns the
    /// next IndexRange it finds.
    /// </summary>
    internal delegate IndexRange SearchNext(string text, int searchStart);
}
