using System;

namespace PelsaVan.Reflection
{
    /// <summary>
    /// specify methods for test suite.
    /// if the value of attribute is different between compile environment and runtime environemnt, to run suite test changed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    [Serializable]
    public class ForTestSuiteAttribute : Attribute { }
    /// <summary>
    /// Derives from ForTestSuiteAttribute, so a lookup for that base type also finds methods marked
    /// with this one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    /// <summary>
    /// pure sample code. this designates simple code snippet. similar to TestCodeAttribute
    /// </summary>
    [Serializable]
    public sealed class SampleCodeAttribute : ForTestSuiteAttribute { }
    /// <summary>
    /// Left unsealed because the console, GUI, automatic, fast and profiling kinds below derive
    /// from it, so asking for TestAttribute matches all of them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]

    /// <summary>
    /// test code that needs all environment. this designates nothing.
    /// </summary>
    [Serializable]
    public class TestAttribute : ForTestSuiteAttribute { }
    [AttributeUsage(AttributeTargets.Method)]
    /// <summary>
    /// test code running on console such as verbose.
    /// </summary>
    [Serializable]
    public sealed class CuiTestAttribute : TestAttribute { }
    [AttributeUsage(AttributeTargets.Method)]
    /// <summary>
    /// test code running on GUI.
    /// </summary>
    [Serializable]
    public sealed class GuiTestAttribute : TestAttribute { }
    [AttributeUsage(AttributeTargets.Method)]
    /// <summary>
    /// test code running on automatically. but GUI rendering is needed.
    /// </summary>
    [Serializable]
    public sealed class AutoTestAttribute : TestAttribute { }
    [AttributeUsage(AttributeTargets.Method)]
    /// <summary>
    /// test code running on automatically. and must fast.
    /// </summary>
    [Serializable]
    public sealed class PriorTestAttribute : TestAttribute { }
    [AttributeUsage(AttributeTargets.Method)]
    /// <summary>
    /// test runs with performance profiling.
    /// </summary>
    [Serializable]
    public sealed class PerformanceTestAttribute : TestAttribute { }

    /// <summary>
    /// Derives from Attribute, not ForTestSuiteAttribute, so a search for test-suite methods never
    /// matches it alone.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    /// <summary>
    /// to keep testing valid.
    /// </summary>
    [Serializable]
    public sealed class OnlyIn32BitAttribute : Attribute { }
}
