/*
 * Declares two flag sets: one for which environment and assembly details to select, and one for
 * the options and referenced assemblies used when compiling. Compound members are preset unions of
 * the single flags.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace PelsaVan.Reflection
{
    [Flags]
    public enum AssemblyInfoFormats
    {
        None =                   0x000000,

        Process =                0x000001,

        OSVersion =              0x000002,

        MachineName =            0x000004,

        User =                   0x000008,

        AssemblyName =           0x000010,

        AssemblyTradeMark =      0x000020,

        AssemblyVersion =        0x000040,

        AssemblyConfiguration =  0x000080,

        AssemblyDescription =    0x000100,

        AssemblySTAThread =      0x000200,

        AssemblyCopyright =      0x000400,

        InsertLine =             0x010000,

        CompoundEnvironment = Process | OSVersion | MachineName | User,
        CompoundAssemblyID = AssemblyName | AssemblyVersion | AssemblyConfiguration,
        CompoundAssembly = CompoundAssemblyID | AssemblyTradeMark | AssemblyDescription | AssemblySTAThread | AssemblyCopyright,

        /// <summary>
        /// CompoundAll is 0x0107FF, made of environment 0x0F, assembly details 0x7F0 and InsertLine
        /// 0x010000.
        /// </summary>
        CompoundAll = CompoundEnvironment | CompoundAssembly | InsertLine
    }
}

namespace PelsaVan.Reflection
{
    [Flags]
    public enum CompilerOptions
    {
        None = 0x000000,

        // Compiler Error Options

        WarningLevel1 = 0x000001,
        /// <summary>
        /// The warning level is a number from 1 to 4 in the low three bits, not a set of flags.
        /// WarningLevel3 equals WarningLevel1 | WarningLevel2, so extract the level with
        /// WarningLevelCheck 7 and compare it.
        /// </summary>
        WarningLevel2 = 0x000002,
        WarningLevel3 = 0x000003,
        WarningLevel4 = 0x000004,

        WarningLevelCheck = 7,      // 0x07

        // Compile Options

        Executable =     0x00000010,

        InMemory =       0x00000020,

        IncludeDebugInformation = 0x00000080,

        // Referenced Assembly Options

        TreatWarningsAsErrors =         0x000040,


        AssemblyCoreLib =         0x010000,
        AssemblyEntry =           0x020000,
        AssemblyPelsaVan =          0x040000,

        AssemblySystem =          0x080000,
        AssemblyMicrosoft =       0x100000,
        AssemblyLevelInfinit =    0x200000,

        AssemblyOther =           0x800000,


        CompoundCoreAssemblies = AssemblyCoreLib | AssemblyPelsaVan | AssemblySystem,

        CompoundAllAssemblies = CompoundCoreAssemblies | AssemblySystem | AssemblyMicrosoft | AssemblyEntry | AssemblyOther,

        /// <summary>
        /// CompoundSimple is 0x0D0024, made of the core assemblies 0x0D0000, warning level 4 and
        /// InMemory 0x20.
        /// </summary>
        CompoundSimple = CompoundCoreAssemblies | WarningLevel4 | InMemory
    }
}
