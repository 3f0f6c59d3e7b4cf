/*
 * Treats Boolean as a number for the operation framework, with zero meaning false and anything
 * else meaning true. false also serves as the invalid constant. Text conversion uses the true and
 * false words held by the NumberFormat in both directions. Parsing also accepts abbreviations of
 * those words and integers. Addition and multiplication are bound to whatever logical delegates
 * the caller supplies.
 */
using System;
using PelsaVan.Text;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace PelsaVan.ComponentModel
{
    public class OperationInfoBoolean : OperationInfoComparable<Boolean>
    {
        public override Boolean ConstInt(int value)
        {
            return (value != 0);
        }

        public override Boolean ConstReal(double value)
        {
            // A real counts as false only when OperationInfoDouble's MayEquals treats it as equal
            // to 0.
            return (!OperationInfoDouble.Info.MayEquals(value, 0));
        }

        public override Boolean ConstInvalid()
        {
            return false;
        }

        public override bool IsSameValue(Boolean value, int compareValue)
        {
            // Any nonzero compareValue matches true, so IsSameValue(true, 5) is true.
            return (value == (compareValue != 0));
        }

        public override bool IsValid(Boolean value)
        {
            return true;
        }

        public override bool IsParseDefined
        {
            get { return true; }
        }

        public override bool TryParse(String s, NumberFormat format, out Boolean result)
        {
            Checker.ArgumentNotNull(s, 1);
            Checker.ArgumentNotNull(format, 1);

            // The empty string is rejected first because, without this check, it would pass the
            // later test that the true word starts with s and parse as true.
            if (s.Length == 0)
            {
                result = false;
                return false;
            }
            int resultInt = 0;
            // The checks run in a fixed order, each ignoring case under the current culture.
            // First, input that begins with the true word, then input that begins with the false
            // word. Next, input that abbreviates the true word, then input that abbreviates the
            // false word. Last, an Int32. When both words share a prefix, an ambiguous
            // abbreviation resolves to true.
            if (s.StartsWith(format.ArgumentT, StringComparison.CurrentCultureIgnoreCase))
            {
                result = true;
            }
            else if (s.StartsWith(format.ArgumentF, StringComparison.CurrentCultureIgnoreCase))
            {
                result = false;
            }
            else if (format.ArgumentT.StartsWith(s, StringComparison.CurrentCultureIgnoreCase))
            {
                result = true;
            }
            else if (format.ArgumentF.StartsWith(s, StringComparison.CurrentCultureIgnoreCase))
            {
                result = false;
            }
            else if (Int32.TryParse(s, out resultInt))
            {
                // Any nonzero integer is true, so "-5" parses as true and "0" as false.
                result = (resultInt != 0);
            }
            else
            {
                result = false;
                return false;
            }
            return true;
        }

        public override String ToString(Boolean value, NumberFormat format)
        {
            Checker.ArgumentNotNull(format, 1);

            var text = (value ? format.ArgumentT : format.ArgumentF);
            // The chosen word is laid out to the format's Length and alignment by
            // OperationInfoConverter.ToString.
            var result = OperationInfoConverter.ToString(text, format.Length, format.Style.Alignment(), "*");
            return result;
        }

        public override NumberFormat OutputFormat
        {
            get { return NumberFormats.DefaultInt; }
        }

        protected override void SetFunc(ref Func<Boolean, Boolean, Boolean> add, ref Func<Boolean, Boolean, Boolean> subtract, ref Func<Boolean, Boolean, Boolean> multiply, ref Func<Boolean, Boolean, Boolean> divide, ref Func<Boolean, Boolean, Boolean> modulo, ref Func<Boolean, Boolean, Boolean> power, ref Func<Boolean, Boolean, Boolean> log, ref Func<Boolean, Boolean, Boolean> and, ref Func<Boolean, Boolean, Boolean> or, ref Func<Boolean, Boolean, Boolean> exclusiveOr, ref Func<Boolean, Boolean, bool> andAlso, ref Func<Boolean, Boolean, bool> orElse, ref Func<Boolean, int, Boolean> leftShift, ref Func<Boolean, int, Boolean> rightShift, ref Func<Boolean, int, Boolean> pow)
        {
            // The chained assignment copies the delegate the caller passed in orElse into both or
            // and add. Likewise multiply and and receive andAlso's delegate, and modulo receives
            // exclusiveOr's. These results therefore depend on what the caller placed in those
            // slots before the call.
            add = or = orElse;
            multiply = and = andAlso;
            modulo = exclusiveOr;
        }
    }
}
