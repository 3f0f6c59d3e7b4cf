/*
 * Integer arithmetic and bit helpers for int and long, all static and stateless: modular
 * reductions with three result ranges, unsigned-order comparison, shifts that carry bits across a
 * pair of words, bit reversal, unsigned-to-double conversion, digit-by-digit square root,
 * exponentiation by squaring, and floor logarithms. The mask constants declared first are used by
 * BitExchange and Log2. Log relies on Sqrt to step back down a ladder of repeated squares. Most
 * long methods have an int twin that follows the same steps with 32-bit masks and counts.
 */
using System;

namespace PelsaVan
{
    /// <summary>
    /// int 及 long 的位數表章。
    /// </summary>
    #region Bit 映射 summary

    /*
    int 與 long 的 bit 代表值（『不』含 sign bit）。
    
    value       2^n     int                         long
    001         2^0     0x0000_0001                 0x0000_0000_0000_0001
    002         2^1     0x0000_0002                 0x0000_0000_0000_0002
    004         2^2     0x0000_0004                 0x0000_0000_0000_0004
    008         2^3     0x0000_0008                 0x0000_0000_0000_0008
    010         2^4     0x0000_0010                 0x0000_0000_0000_0010
    020         2^5     0x0000_0020                 0x0000_0000_0000_0020
    040         2^6     0x0000_0040                 0x0000_0000_0000_0040
    080         2^7     0x0000_0080                 0x0000_0000_0000_0080
    100         2^8     0x0000_0100                 0x0000_0000_0000_0100
    200         2^9     0x0000_0200                 0x0000_0000_0000_0200
    400         2^10    0x0000_0400                 0x0000_0000_0000_0400
    800         2^11    0x0000_0800                 0x0000_0000_0000_0800
    1000        2^12    0x0000_1000                 0x0000_0000_0000_1000
    2000        2^13    0x0000_2000                 0x0000_0000_0000_2000
    4000        2^14    0x0000_4000                 0x0000_0000_0000_4000
    8000        2^15    0x0000_8000                 0x0000_0000_0000_8000
    10000       2^16    0x0001_0000                 0x0000_0000_0001_0000
    20000       2^17    0x0002_0000                 0x0000_0000_0002_0000
    40000       2^18    0x0004_0000                 0x0000_0000_0004_0000
    80000       2^19    0x0008_0000                 0x0000_0000_0008_0000
    100000      2^20    0x0010_0000                 0x0000_0000_0010_0000
    200000      2^21    0x0020_0000                 0x0000_0000_0020_0000
    400000      2^22    0x0040_0000                 0x0000_0000_0040_0000
    800000      2^23    0x0080_0000                 0x0000_0000_0080_0000
    01000000    2^24    0x0100_0000                 0x0000_0000_0100_0000
    02000000    2^25    0x0200_0000                 0x0000_0000_0200_0000
    04000000    2^26    0x0400_0000                 0x0000_0000_0400_0000
    08000000    2^27    0x0800_0000                 0x0000_0000_0800_0000
    10000000    2^28    0x1000_0000                 0x0000_0000_1000_0000
    20000000    2^29    0x2000_0000                 0x0000_0000_2000_0000
    40000000    2^30    0x4000_0000                 0x0000_0000_4000_0000
    80000000    2^31    0x8000_0000                 0x0000_0000_8000_0000
    --------    ----    -------------------------   -------------------------
    -           2^32                                0x0000_0001_0000_0000
    -           2^33                                0x0000_0002_0000_0000
    -           2^34                                0x0000_0004_0000_0000
    -           2^35                                0x0000_0008_0000_0000
    -           2^36                                0x0000_0010_0000_0000
    -           2^37                                0x0000_0020_0000_0000
    -           2^38                                0x0000_0040_0000_0000
    -           2^39                                0x0000_0080_0000_0000
    -           2^40                                0x0000_0100_0000_0000
    -           2^41                                0x0000_0200_0000_0000
    -           2^42                                0x0000_0400_0000_0000
    -           2^43                                0x0000_0800_0000_0000
    -           2^44                                0x0000_1000_0000_0000
    -           2^45                                0x0000_2000_0000_0000
    -           2^46                                0x0000_4000_0000_0000
    -           2^47                                0x0000_8000_0000_0000
    -           2^48                                0x0001_0000_0000_0000
    -           2^49                                0x0002_0000_0000_0000
    -           2^50                                0x0004_0000_0000_0000
    -           2^51                                0x0008_0000_0000_0000
    -           2^52                                0x0010_0000_0000_0000
    -           2^53                                0x0020_0000_0000_0000
    -           2^54                                0x0040_0000_0000_0000
    -           2^55                                0x0080_0000_0000_0000
    -           2^56                                0x0100_0000_0000_0000
    -           2^57                                0x0200_0000_0000_0000
    -           2^58                                0x0400_0000_0000_0000
    -           2^59                                0x0800_0000_0000_0000
    -           2^60                                0x1000_0000_0000_0000
    -           2^61                                0x2000_0000_0000_0000
    -           2^62                                0x4000_0000_0000_0000
    */

    #endregion
    public static class BitLogic
    {
        #region int & long

        #region BitSequence

        #region recommend

        // MaxValue
        internal const long __0x7F_FF = 9223372036854775807L,
                            __0xFF_FF = -1L,
                            __0x80_00 = -9223372036854775808L,
                            __0x40_00 = 4611686018427387904L;

        /// <summary>
        /// Each __0x0F_xN constant keeps the low N bits of every 2N-bit group, and the matching
        /// __0xF0_xN below is its complement. BitExchange uses each pair to swap neighbouring
        /// groups, and Log2 uses the upper halves to halve its search range.
        /// </summary>
        internal const long  __0x0F_x20 = 0x0000_0000_FFFF_FFFF,
                            __0x0F_x10 = 0x0000_FFFF_0000_FFFF,
                            __0x0F_x08 = 0x00FF_00FF_00FF_00FF,
                            __0x0F_x04 = 0x0F0F_0F0F_0F0F_0F0F,
                            __0x0F_x02 = 0x3333_3333_3333_3333,
                            __0x0F_x01 = 0x5555_5555_5555_5555;

        internal const long __0xF0_x20 = unchecked((long)0xFFFF_FFFF_0000_0000),
                            __0xF0_x10 = unchecked((long)0xFFFF_0000_FFFF_0000),
                            __0xF0_x08 = unchecked((long)0xFF00_FF00_FF00_FF00),
                            __0xF0_x04 = unchecked((long)0xF0F0_F0F0_F0F0_F0F0),
                            __0xF0_x02 = unchecked((long)0xCCCC_CCCC_CCCC_CCCC),
                            __0xF0_x01 = unchecked((long)0xAAAA_AAAA_AAAA_AAAA);

        /// <summary>
        /// Int counterparts of the long extremes above: all bits set, sign bit only, sign bit
        /// clear, and the bit just below the sign.
        /// </summary>
        internal const int  __0x7F_FFi = 0x7FFF_FFFF,
                            __0xFF_FFi = -1,
                            __0x80_00i = unchecked((int)0x8000_0000),
                            __0x40_00i = 0x4000_0000;

        /// <summary>
        /// Same low/high group masks at 32-bit width, so the ladder starts at 16-bit groups.
        /// </summary>
        internal const int  __0x0F_xi10 = 0x0000_FFFF,
                            __0x0F_xi08 = 0x00FF_00FF,
                            __0x0F_xi04 = 0x0F0F_0F0F,
                            __0x0F_xi02 = 0x3333_3333,
                            __0x0F_xi01 = 0x5555_5555;

        internal const int  __0xF0_xi10 = unchecked((int)0xFFFF_0000),
                            __0xF0_xi08 = unchecked((int)0xFF00_FF00),
                            __0xF0_xi04 = unchecked((int)0xF0F0_F0F0),
                            __0xF0_xi02 = unchecked((int)0xCCCC_CCCC),
                            __0xF0_xi01 = unchecked((int)0xAAAA_AAAA);

        #endregion

        /// <summary>
        /// 提供（類似）與 C 語言一致的靜態相等成員。
        /// </summary>
        /// <param name="objA"></param>
        /// <param name="objB"></param>
        /// <returns></returns>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static new bool Equals(object objA, object objB)
        {
            // These forwarding copies hide object's static Equals and ReferenceEquals without
            // changing their behaviour, and EditorBrowsable Never keeps them out of IntelliSense
            // listings.
            return object.Equals(objA, objB);
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static new bool ReferenceEquals(object objA, object objB)
        {
            return object.ReferenceEquals(objA, objB);
        }

        /// <summary>
        /// <para>Sets root、Gets x % root range [0..root-1]。</para>
        /// <para>若「值域中心」恒爲 0，實作方法請見 <see cref="Mod2D(long, int)"/>。</para>
        /// <para>※ 請於 x 大於等於 0 時，改用 x % root 求效益最佳。</para>
        /// </summary>
        /// <param name="x"></param>
        /// <param name="root"></param>
        /// <returns></returns>
        public static long ModAdd(long x, int root)
        {
            // C# % keeps the sign of x, so a negative remainder is moved up by root, and a
            // positive root gives 0..root-1. For example ModAdd(-7, 3): -7 % 3 = -1, then -1 + 3 =
            // 2. A root of 0 throws DivideByZeroException.
            x %= root;
            long ret = x < 0 ? x + root : x;
            return ret;
        }
        public static long ModAbs(long x, int root)
        {
            // Removes the sign instead of wrapping, so results mirror around zero. ModAbs(-7, 3)
            // gives |-1| = 1, where ModAdd gives 2.
            long ret = Math.Abs(x % root);
            return ret;
        }
        public static long Mod2D(long x, int root)
        {
            // Reduces into -root..root-1, a period of 2*root centred on zero: shift up by root,
            // take ModAdd with 2*root, then shift back. Mod2D(5, 3): 5 + 3 = 8, 8 mod 6 = 2, and 2
            // - 3 = -1.
            root = Math.Abs(root);
            x += root;
            x = ModAdd(x, root * 2);
            long ret = x - root;
            return ret;
        }
        public static long ModAdd(long x, long root)
        {
            x %= root;
            long ret = x < 0 ? x + root : x;
            return ret;
        }
        public static long ModAbs(long x, long root)
        {
            long ret = Math.Abs(x % root);
            return ret;
        }
        public static long Mod2D(long x, long root)
        {
            root = Math.Abs(root);
            x += root;
            x = ModAdd(x, root * 2);
            long ret = x - root;
            return ret;
        }

        public static int ModAdd(int x, int root)
        {
            x %= root;
            int ret = x < 0 ? x + root : x;
            return ret;
        }
        public static int ModAbs(int x, int root)
        {
            int ret = Math.Abs(x % root);
            return ret;
        }
        public static int Mod2D(int x, int root)
        {
            root = Math.Abs(root);
            x += root;
            x = ModAdd(x, root * 2);
            int ret = x - root;
            return ret;
        }

        /// <summary>
        /// 判定【左邊數字較小】並非指「大小」方面；
        /// 而以溢位（<see cref="long"/>.MaxValue + 1 = <see cref="long"/>.MinValue）方面來理解。
        /// </summary>
        public static bool LeftIsSmallUnsigned(long small, long large)
        {
            // overflow、溢位卷攏到負號。就這邊來說,用位元過來判定大小最準確好用。
            // 並非指「大小」方面。

            if ((large & __0x80_00) != 0)
            {
                // Both values have the sign bit set, so both lie in the upper unsigned half, where
                // signed order matches unsigned order. If only large has it, large is the bigger
                // unsigned value, so small = 1 with large = -1 (all ones) returns true.
                if ((small & __0x80_00) != 0)
                    return small <= large;
                else
                    return true;
            }//end if 

            // Here large is below 2^63 as unsigned while small is at or above it.
            if ((small & __0x80_00) != 0)
                return false;

            // Both values are below 2^63, so a plain signed comparison gives the unsigned answer.
            return small <= large;
        }//eof method

        public static long BitHiShift(long bit, long loBit, int shift0x3F)
        {
            // Only the low six bits of the count are used. A count of 0 returns bit unchanged and
            // never reaches 64 - 0, which C# would treat as a shift by 0.
            shift0x3F &= 0x3F/*63*/;
            if (shift0x3F == 0)
                return bit;

            // The arithmetic right shift brings loBit's top bits down but may fill with sign
            // copies, and the mask ~(-1 << shift) clears everything above them. The result is the
            // high word of the 128-bit pair bit:loBit shifted left. BitHiShift(1, long.MinValue,
            // 1): loBit becomes 1 after masking, and the result is 2 | 1 = 3.
            loBit >>= 64 - shift0x3F;
            loBit &= ~(__0xFF_FF << shift0x3F);
            long ret = bit << shift0x3F | loBit;

            return ret;
        }//eof metho

        public static long BitLoShift(long hiBit, long bit, int shift0x3F)
        {
            shift0x3F &= 0x3F/*63*/;
            if (shift0x3F == 0)
                return bit;

            // Mirror of BitHiShift: the low word of the pair hiBit:bit shifted right. The mask
            // ~(-1 << (64 - shift)) clears the sign copies brought in by >>, and hiBit's low bits
            // fill the top.
            bit >>= shift0x3F;
            bit &= ~(__0xFF_FF << (64 - shift0x3F));
            long ret = hiBit << (64 - shift0x3F) | bit;

            return ret;
        }//eof method

        public static long BitExchange(long bit)
        {
            // Reverses the bits by swapping ever smaller neighbouring groups: 32-bit halves, then
            // 16, 8, 4, 2 and 1 bits. Masking after each shift also removes the sign copies that
            // >> brings in. BitExchange(1L) returns long.MinValue.
            bit = bit << 32 & __0xF0_x20 | bit >> 32 & __0x0F_x20;
            bit = bit << 16 & __0xF0_x10 | bit >> 16 & __0x0F_x10;
            bit = bit << 8 & __0xF0_x08 | bit >> 8 & __0x0F_x08;
            bit = bit << 4 & __0xF0_x04 | bit >> 4 & __0x0F_x04;
            bit = bit << 2 & __0xF0_x02 | bit >> 2 & __0x0F_x02;
            long ret =
                 bit << 1 & __0xF0_x01 | bit >> 1 & __0x0F_x01;

            return ret;
        }//eof method

        public static int BitHiShift(int bit, int loBit, int shift0x1F)
        {
            // C# int shifts use only the low five bits of the count, so 64 - shift0x1F works as 32
            // - shift0x1F for counts 1..31. This gives the same high-word pairing as the long
            // overload at 32 bits.
            shift0x1F &= 31;
            if (shift0x1F == 0)
                return bit;

            loBit >>= 64 - shift0x1F;
            loBit &= ~(__0xFF_FFi << shift0x1F);
            int ret = bit << shift0x1F | loBit;

            return ret;
        }//eof method

        public static int BitLoShift(int hiBit, int bit, int shift0x1F)
        {
            // As in the int BitHiShift, the shift operator takes 64 - shift0x1F mod 32, so it acts
            // as 32 - shift0x1F.
            shift0x1F &= 31;
            if (shift0x1F == 0)
                return bit;

            bit >>= shift0x1F;
            bit &= ~(__0xFF_FFi << (64 - shift0x1F));
            int ret = hiBit << (64 - shift0x1F) | bit;

            return ret;
        }//eof method

        public static int BitExchange(int bit)
        {
            // Same swap ladder as the long version, starting at 16-bit halves. BitExchange(1)
            // returns int.MinValue.
            bit = bit << 16 & __0xF0_xi10 | bit >> 16 & __0x0F_xi10;
            bit = bit << 8 & __0xF0_xi08 | bit >> 8 & __0x0F_xi08;
            bit = bit << 4 & __0xF0_xi04 | bit >> 4 & __0x0F_xi04;
            bit = bit << 2 & __0xF0_xi02 | bit >> 2 & __0x0F_xi02;
            int ret =
                 bit << 1 & __0xF0_xi01 | bit >> 1 & __0x0F_xi01;

            return ret;
        }//eof method

        public static double Unsign(int x)
        {
            // Rebuilds the unsigned reading of x from two masked 16-bit halves, so the sign bit
            // counts as 2^31. Unsign(-1) = 65535 * 65536 + 65535 = 4294967295.
            return (x >> 16 & __0x0F_xi10) * 65536d + (x & __0x0F_xi10);
        }//eof method
        public static double Unsign(long x)
        {
            // Same idea with 32-bit halves. A double cannot hold every value above 2^53 exactly,
            // so Unsign(-1L) is rounded to 2^64.
            return
                   (x >> 32 & __0x0F_x20) * 4294967296d	// 2^32
                   + (x & __0x0F_x20);
        }//eof method

        // 以逐位法求整數平方根
        public static long Sqrt(long x)
        {
            long stack;
            return Sqrt(x, out stack);
        }
        public static int Sqrt(int x)
        {
            int stack;
            return Sqrt(x, out stack);
        }
        public static long Sqrt(long x, out long stack)
        {
            // digit masks the next pair of bits to bring down, starting at bits 61..60. The top
            // pair, 63..62, is handled before the loop.
            long digit = 0x3000_0000_0000_0000;

            // The top pair of x as 0..3, minus 1. A negative value means the pair is 00 and the
            // first root bit is 0. Otherwise the first root bit is 1 and the remainder is the pair
            // minus 1. Because the bits are read raw, a negative x is treated as its unsigned
            // value.
            long rem = ((unchecked((long)0xC000_0000_0000_0000) & x) >> 62 & 0x03/*11*/) - 1;

            long now = 0;// len1:<<1
            if (rem < 0)
            {
                stack = 0;
                rem = 0;
            }//end if
            else
            {
                // stack is kept equal to 2 * now after every step, so the out value is twice the
                // root.
                stack = 2;
                now = 1;
            }//end else
            // Each pass doubles the root, brings down two more bits of x, and tests 4*root + 1
            // (stack after += 1) against the remainder. If it fits, the new bit is 1 and stack
            // becomes 2 * (2*root + 1). For int Sqrt(10): every pair is 0 until pair 10, which
            // gives now 1 and rem 1. The last pass gives rem 6 - 5 = 1, now 3 and stack 6.
            for (int i = 60; i >= 0; i -= 2)
            {
                // got next bit
                now <<= 1;
                stack <<= 1;

                rem <<= 2;
                rem |= (digit & x) >> i;

                long ii = rem - (stack += 1);
                if (ii < 0)
                {
                    stack -= 1;
                }//end if
                else
                {
                    stack += 1;
                    now++;
                    rem = ii;
                }//end else

                digit >>= 2;
            }//end loop

            return now;
        }//eof method
        public static int Sqrt(int x, out int stack)
        {
            int digit = 0x3000_0000;

            int rem = ((unchecked((int)0xC000_0000) & x) >> 30 & 3) - 1;

            int now = 0;// len1:<<1
            if (rem < 0)
            {
                stack = 0;
                rem = 0;
            }//end if
            else
            {
                stack = 2;
                now = 1;
            }//end else
            // Same digit-by-digit method over 32 bits: the loop covers bit pairs 29..28 down to
            // 1..0.
            for (int i = 28, ii; i >= 0; i -= 2)
            {
                // got next bit
                now <<= 1;
                stack <<= 1;

                rem <<= 2;
                rem |= (digit & x) >> i;

                ii = rem - (stack += 1);
                if (ii < 0)
                {
                    stack -= 1;
                }//end if
                else
                {
                    stack += 1;
                    now++;
                    rem = ii;
                }//end else

                digit >>= 2;
            }//end loop

            return now;
        }//eof method

        public static long Pow(long x, int power)
        {
            return Pow(x, (long)power);
        }//eof method
        public static long Pow(long x, long power)
        {
            // [Info] 0>^n=0 (0^0 not defined) {-1,1}>^-1={-1,1} {-1,1}>^n!=^-n {0}>^-n=δ⎾∞⏌

            if (power < 0)
            {
                // A zero base with a negative power is passed to Checker.ArgumentTrue as a failing
                // condition. Other bases have limited integer results. 1 stays 1. For -1 the sign
                // depends only on the power's parity, so the power is negated. Any other base
                // gives 0, the truncated value of 1/x^n.
                Checker.ArgumentTrue(x != 0, 1);

                if (x == -1)
                    power = -power;
                else if (x == 1)
                    return 1;
                else
                    return 0;
            }//end if

            // Exponentiation by squaring: each set bit of the power multiplies in the current
            // square. Pow(3, 5): p = 5 gives ret 3 and x 9, p = 2 gives x 81, and p = 1 gives ret
            // 243. A power of 0 leaves ret at 1.
            long ret = 1;
            for (long p = power; p > 0; p >>= 1/*=/2*/)
            {
                if ((p & 0x01) != 0)
                    ret *= x;
                x *= x;
            }//end loop

            return ret;
        }//eof mehtod
        public static int Pow(int x, int power)
        {
            // [Info] 0>^n=0 (0^0 not defined) {-1,1}>^-1={-1,1} {-1,1}>^n!=^-n {0}>^-n=δ⎾∞⏌

            if (power < 0)
            {
                Checker.ArgumentTrue(x != 0, 1);

                if (x == -1)
                    power = -power;
                else if (x == 1)
                    return 1;
                else
                    return 0;
            }//end if

            int ret = 1;
            for (int p = power; p > 0; p >>= 1/*=/2*/)
            {
                if ((p & 0x01) != 0)
                    ret *= x;
                x *= x;
            }//end loop

            return ret;
        }//eof mehtod

        // 令回傳值稱X、此方法輸入值爲V，
        // 以數學方式表示 X = floor[log e V]。
        // 例：Log(65535, 2) 回傳值爲15而非16。
        public static long Log(long x, long e)
        {
            Checker.ArgumentTrue(e > 1 && x > 0, 1);

            // Squares root up from e to the first e^(2^k) above Sqrt(x), so that one more squaring
            // would exceed x. The 1 <= root test ends the climb if a square wraps below 1.
            long upper = Sqrt(x);
            long root = e;
            for (; 1 <= root & root <= upper; root *= root) ;

            long ret = 0;
            // Walks back down with integer Sqrt, which is exact on these perfect squares, and
            // builds the exponent one bit at a time: each root that still fits divides x and sets
            // the low bit. Log(65535, 2): the climb stops at 256, then 256, 16, 4 and 2 each fit
            // in turn, giving binary 1111 = 15.
            for (; root >= e; root = Sqrt(root))
            {
                ret <<= 1;
                if (x >= root)
                {
                    x /= root;
                    ret++;
                }//end if
            }//end loop

            return ret;
        }//eof method
        public static int Log(int x, int e)
        {
            Checker.ArgumentTrue(e > 1 && x > 0, 1);

            int upper = Sqrt(x);
            int root = e;
            for (; 1 <= root & root <= upper; root *= root) ;

            int ret = 0;
            for (; root >= e; root = Sqrt(root))
            {
                ret <<= 1;
                if (x >= root)
                {
                    x /= root;
                    ret++;
                }//end if
            }//end loop

            return ret;
        }//eof method
        public static long Log2(long x)
        {
            // checkif starts as all bits and narrows to the half of the current range that holds
            // the highest set bit. Each step that finds bits in the upper half adds its width to
            // the answer.
            long ret = 0, checkif = __0xFF_FF;
            Log2(x, ref ret, 32, __0xF0_x20, ref checkif);
            Log2(x, ref ret, 16, __0xF0_x10, ref checkif);
            Log2(x, ref ret, 8, __0xF0_x08, ref checkif);
            Log2(x, ref ret, 4, __0xF0_x04, ref checkif);
            Log2(x, ref ret, 2, __0xF0_x02, ref checkif);
            Log2(x, ref ret, 1, __0xF0_x01, ref checkif);
            return ret;
        }//eof method
        public static int Log2(int x)
        {
            // Log2(40): 40 = 0x28 has no bits in the upper 16 or in bits 8..15. It has one in 4..7
            // (ans 4), none in 6..7, and bit 5 in the odd positions (ans 5). x of 0 returns 0, and
            // a negative x returns 31.
            int ret = 0, checkif = __0xFF_FFi;
            Log2(x, ref ret, 16, __0xF0_xi10, ref checkif);
            Log2(x, ref ret, 8, __0xF0_xi08, ref checkif);
            Log2(x, ref ret, 4, __0xF0_xi04, ref checkif);
            Log2(x, ref ret, 2, __0xF0_xi02, ref checkif);
            Log2(x, ref ret, 1, __0xF0_xi01, ref checkif);
            return ret;
        }//eof method
        private static void Log2(long x, ref long ans, long add, long check, ref long checkif)
        {
            // If x has bits inside both the current range and the upper half of each group, add is
            // ORed in and the range narrows to that upper half. Otherwise check is flipped, so the
            // range narrows to the lower half. Each add is a distinct power of two, so OR acts as
            // a sum.
            if ((x & checkif & check) != 0)
                ans = ans | add;
            else
                check = ~check;
            checkif = checkif & check;
        }//eof method
        private static void Log2(int x, ref int ans, int add, int check, ref int checkif)
        {
            if ((x & checkif & check) != 0)
                ans = ans | add;
            else
                check = ~check;
            checkif = checkif & check;
        }//eof method

        #endregion
        #endregion
    }//eof class
}//PelsaVan
