/*
 * Flags that select formatting options for expressions; the compound members are preset unions,
 * for example CompoundAssignFormulaStyle is 0x00C0 and CompoundCodeStyle is 0x030003.
 */
using System;

namespace PelsaVan.Linq.Expressions
{
    #region ExpressionFormats
    [Flags]
    public enum ExpressionFormats
    {
        None =   0,

        WithDeclaringType = 0x0001,
        WithNamespace =     0x0002,

        ExpectReturnState = 0x0020,

        AssignType =        0x0040,
        AssignValue =       0x0080,
        
        CodeStylePower =  0x010000,
        StrictTreeStyle = 0x020000,

        CompoundAssignFormulaStyle = AssignType | AssignValue,

        CompoundCodeStyle = CodeStylePower | StrictTreeStyle | WithDeclaringType | WithNamespace,
    }
    #endregion
}
