/*
 * Declares a stateful pattern element that is checked item by item, told whether it matched, and
 * reset between runs. It also declares the enums for the outcome of each check, the repetition
 * kinds a pattern element accepts, and the matching options.
 */
namespace PelsaVan.Linq
{
    public interface IMatchingPattern<in T>
    {
        PatternMatchingResult Check(int patternInnerIndex, int patternIndex, int itemIndex, T item);
        void Reset();
        void SetStateMatched(bool matched, int patternInnerIndex);
    }

    public interface IMatchingPatternData<in T> : IMatchingPattern<T>
    {
        object GetPatternItems();
    }

    public enum PatternMatchingResult
    {
        MissMatch = 0b_0000_0000,
        Skip = 0b_0000_0001,
        Match = 0b_0000_0010,
        Continue = 0b_0000_0100,
        /// <summary>
        /// MatchOrContinue is 0b110 and ContinueOrMatch is 0b111, which adds Skip, so outcomes are
        /// combined and tested as bits.
        /// </summary>
        MatchOrContinue = Match /*  0b_0000_0010*/ | Continue /*   0b_0000_0100*/,
        ContinueOrMatch = Skip /*   0b_0000_0001*/ | Continue /*   0b_0000_0100*/ | Match /*  0b_0000_0010*/,
    }

    public enum MatchingPatternTypes
    {
        None = 0,
        Empty = 0x0001,
        Equal = 0x0002,
        Repeat2 = 0x0004,
        Repeat3 = 0x0008,
        Repeat4 = 0x0010,
        Repeat5 = 0x0020,
        Repeat6 = 0x0040,
        Repeat7 = 0x0080,
        Repeat8OrMore = 0x0100,
        /// <summary>
        /// 0x01FF covers every bit from Empty through Repeat8OrMore. Repeat clears Empty to give
        /// 0x01FE, RepeatMoreThan1 also clears Equal to give 0x01FC, and Any adds AnyItem for
        /// 0x81FF.
        /// </summary>
        EmptyOrRepeat = 0x01FF,
        Repeat = EmptyOrRepeat & ~Empty,
        RepeatMoreThan1 = Repeat & ~Equal,
        EmptyOrEqual = Empty | Equal,
        RepeatLessThan3 = Empty | Equal | Repeat2,
        RepeatAsLong = 0x1000,
        AnyItem = 0x8000,
        Any = AnyItem | EmptyOrRepeat,
        AnyAsLong = AnyItem | EmptyOrRepeat | RepeatAsLong,
    }

    public enum PatternMatchingOption
    {
        DeepDistinctRange = 0,
        DeepDistinctStartItem = 1,
        Wide = 2,
    }
}
