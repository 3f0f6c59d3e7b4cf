/*
 * Turns runtime values into C# source literals, and compiles C# source into in-memory assemblies,
 * including wrapping a method body into a static class and binding it as a Func<T>.
 * Literalize(object) dispatches on the value's runtime type to private per-type overloads, and
 * DateTime and TimeSpan go through GetConstructorLiteral, which calls back into Literalize(object)
 * for each argument. CSharpFunctionCompiler builds source with CreateCode and passes it to the
 * base Compile. On errors, Result prints each compiler message with surrounding source lines and
 * returns null. A static counter, shared by every compiler instance, is appended to the assembly
 * name and incremented on each compile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PelsaVan.Text;
namespace PelsaVan.Reflection
{
    public class ClrCodeLiteralizer : ComponentModel.PelsaVanCore.NonElement
    {
        /// <summary>
        /// Nullable&lt;X&gt; is accepted only when X itself passes, checked recursively; for a
        /// non-nullable type GetUnderlyingType yields null, so the fallback false applies.
        /// </summary>
        public virtual bool IsLiteralizable(Type type)
        {
            return type.IsPrimitive || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(TimeSpan) || type.IsEnum || Nullable.GetUnderlyingType(type).Cash().IfNotNull((Type inner) => { return IsLiteralizable(inner); }, false);
        }
        /// <summary>
        /// Returns C# expression text for the value, "null" for a null reference, or null for a
        /// runtime type with no branch; toTypeString controls how enum and constructor type names
        /// are written.
        /// </summary>
        public virtual string Literalize(object value, Func<Type, string> toTypeString = null)
        {
            if (value == null) return "null";
            toTypeString = toTypeString ?? ((Type t) => { return t.ToTypeString(TypeStringFormats.WithNamespace); });
            var type = value.GetType();
            if (type.IsEnum)
            {
                var typePrefix = toTypeString(type) + ".";
                // Flags values print as comma-separated names, so a ToString of "Read, Write" with
                // prefix "A.B." becomes "A.B.Read | A.B.Write": spaces are stripped first, then
                // each comma becomes " | " plus the prefix.
                var enumLiteral = typePrefix + value.ToString().Replace(" ", "").Replace(",", " | " + typePrefix);
                return enumLiteral;
            }
            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                int? nullable = null;
                // GetValueOrDefault is taken from int? and its generic argument swapped to the
                // underlying type; invoking it on the value unwraps it, and the result is
                // literalized recursively.
                var getValueOrDefaultMethod = ModuleInfo.GetMethod(() => nullable.GetValueOrDefault())
                            .ChangeGenerics(underlying);
                var literal = Literalize(getValueOrDefaultMethod.Invoke(value, null), toTypeString);
                return literal;
            }
            else if (type == typeof(decimal)) return Literalize((decimal)value);
            else if (type == typeof(double)) return Literalize((double)value);
            else if (type == typeof(float)) return Literalize((float)value);
            else if (type == typeof(long)) return Literalize((long)value);
            else if (type == typeof(int)) return Literalize((int)value);
            else if (type == typeof(short)) return Literalize((short)value);
            else if (type == typeof(string)) return Literalize(value.ToString());
            else if (type == typeof(char)) return Literalize((char)value);
            else if (type == typeof(byte)) return Literalize((byte)value);
            else if (type == typeof(bool)) return Literalize((bool)value);
            else if (type == typeof(ulong)) return Literalize((ulong)value);
            else if (type == typeof(uint)) return Literalize((uint)value);
            else if (type == typeof(ushort)) return Literalize((ushort)value);
            else if (type == typeof(sbyte)) return Literalize((sbyte)value);
            else if (type == typeof(DateTime)) return GetConstructorLiteral(type, toTypeString, ConstructorArguments((DateTime)value).ToArray());
            else if (type == typeof(TimeSpan)) return GetConstructorLiteral(type, toTypeString, ConstructorArguments((TimeSpan)value).ToArray());
            else return null;
        }
        private static string GetUnicodeLiteral(char c)
        {
            var literal = @"\u" + ((int)c).ToString("X4"); ;
            return literal;
        }
        private static string Literalize(bool value)
        {
            return value ? "true" : "false";
        }
        private static string Literalize(byte value)
        {
            // The cast keeps the literal typed as byte, e.g. 255 gives "(byte)(0xFF)".
            var literal = "(byte)(0x" + value.ToString("X2") + ")";
            return literal;
        }
        private static string Literalize(char value)
        {
            var rvalue = value.ToString();
            switch (value)
            {
                case '\b': rvalue = @"\b"; break;
                case '\r': rvalue = @"\r"; break;
                case '\n': rvalue = @"\n"; break;
                case '\t': rvalue = @"\t"; break;
                case '\\': rvalue = @"\\"; break;
                case '\'': rvalue = @"\'"; break;
                default:
                    if (char.IsControl(value)) rvalue = GetUnicodeLiteral(value);
                    break;
            }
            return "'" + rvalue + "'";
        }
        private static string Literalize(string text)
        {
            var sb = new StringBuilder(text);
            // Text with no control character and no double quote is emitted as a verbatim string,
            // where backslashes need no escaping, e.g. C:\dir gives @"C:\dir".
            if (text.Any(char.IsControl) || text.Contains(@""""))
            {
                // Backslashes are doubled first so the backslashes of escapes added below are not
                // doubled again.
                sb.Replace(@"\", @"\\");
                sb.Replace("\b", @"\b");
                sb.Replace("\r", @"\r");
                sb.Replace("\n", @"\n");
                sb.Replace("\t", @"\t");
                text = sb.ToString();
                foreach (var item in text.Where(char.IsControl).Distinct())
                {
                    sb.Replace(item.ToString(), GetUnicodeLiteral(item));
                }
                // Quotes are escaped last, then the opening quote is added; the closing quote is
                // appended on return, e.g. a"b gives "a\"b".
                sb.Replace(@"""", @"\""");
                sb.Insert(0, @"""");
            }
            else
            {
                sb.Insert(0, "@\"");
            }
            return sb.Append(@"""").ToString();
        }
        private static string Literalize(short value)
        {
            // Decimal digits inside a short cast, e.g. -5 gives "(short)(-5)".
            var literal = "(short)(" + value.ToString() + ")";
            return literal;
        }
        private static string Literalize(int value)
        {
            return value.ToString();
        }
        private static string Literalize(long value)
        {
            var literal = value.ToString() + "L";
            return literal;
        }
        private static string Literalize(float value)
        {
            // NaN and the infinities become the type name plus the predicate name without "Is",
            // such as ".NaN"; other values use round-trip format, e.g. 1.5f gives "1.5F".
            var literal =
                    LiteralizeToCSharpCode(value, float.IsNaN)
                ?? LiteralizeToCSharpCode(value, float.IsPositiveInfinity)
                ?? LiteralizeToCSharpCode(value, float.IsNegativeInfinity);
            if (literal != null) return literal;
            // Invariant culture keeps '.' as the decimal separator regardless of the current
            // culture.
            literal = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture) + "F";
            return literal;
        }
        private static string Literalize(double value)
        {
            var literal =
                        LiteralizeToCSharpCode(value, double.IsNaN)
                    ?? LiteralizeToCSharpCode(value, double.IsPositiveInfinity)
                    ?? LiteralizeToCSharpCode(value, double.IsNegativeInfinity);
            if (literal != null) return literal;
            // Only values exactly equal to Math.E or Math.PI are written as those constants;
            // anything else falls through to the round-trip digits with a D suffix.
            if (CheckLiteralize(value, Math.E))
                return "System.Math.E";
            if (CheckLiteralize(value, Math.PI))
                return "System.Math.PI";
            literal = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture) + "D";
            return literal;
        }
        private static string Literalize(decimal value)
        {
            // Decimal ToString keeps the scale, so 1.50m gives "1.50M".
            var literal = value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "M";
            return literal;
        }
        /// <summary>
        /// Recursive writer for multi-dimensional arrays: indexes, sized to array.Rank, is a shared
        /// cursor; each level loops its own slot and recurses into the next dimension, so elements
        /// come out in row-major order. rank &lt; lineRank is passed to each brace and separator
        /// append.
        /// </summary>
        private void Literalize(Array array, int[] indexes, int rank, int lineRank, Func<Type, string> toTypeString, StringBuilder builder)
        {
            Checker.ArgumentNotNull(array);
            Checker.ArgumentNotNull(indexes);
            Checker.ArgumentNotNull(builder);
            Checker.ArgumentTrue(rank >= 0);
            Checker.ArgumentTrue(rank < array.Rank);
            builder.Append(@"{", rank < lineRank);
            var length = array.GetLength(rank);
            for (indexes[rank] = 0; indexes[rank] < length; indexes[rank]++)
            {
                if (rank + 1 >= array.Rank) builder.Append(Literalize(array.GetValue(indexes), toTypeString));
                else Literalize(array, indexes, rank + 1, lineRank, toTypeString, builder);
                builder.Append(", ", rank < lineRank);
            }
            builder.Append(@"}");
        }
        /// <summary>
        /// True only when the difference is exactly zero; NaN input gives false, since NaN minus
        /// anything is NaN.
        /// </summary>
        private static bool CheckLiteralize(double value, double constValue)
        {
            var delta = value - constValue;
            var toBeLiteralize = delta == 0.0;
            return toBeLiteralize;
        }
        /// <summary>
        /// The member name comes from the predicate's method name with "Is" removed, e.g.
        /// double.IsPositiveInfinity gives the type name plus ".PositiveInfinity".
        /// </summary>
        private static string LiteralizeToCSharpCode<T>(T value, Predicate<T> check)
        {
            if (!check(value)) return null;
            var name = typeof(T).ToTypeString(TypeStringFormats.WithNamespace)
                     + "." + check.Method.Name.Replace("Is", "");
            return name;
        }
        private static string Literalize(sbyte value)
        {
            // Decimal digits inside an sbyte cast, e.g. -3 gives "(sbyte)(-3)".
            var literal = "(sbyte)(" + value.ToString() + ")";
            return literal;
        }
        private static string Literalize(ushort value)
        {
            // Four hex digits inside a cast, e.g. 65535 gives "(ushort)(0xFFFF)".
            var literal = "(ushort)(0x" + value.ToString("X4") + ")";
            return literal;
        }
        private static string Literalize(uint value)
        {
            // Eight hex digits plus U, e.g. 10 gives "0x0000000AU".
            var literal = @"0x" + value.ToString("X8");
            return literal + "U";
        }
        private static string Literalize(ulong value)
        {
            // Sixteen hex digits plus UL, so every value reads as an unsigned long literal.
            var literal = @"0x" + value.ToString("X16");
            return literal + "UL";
        }
        /// <summary>
        /// Yields three arguments (year, month, day) when the time of day is zero, otherwise six,
        /// or seven when milliseconds are nonzero, matching DateTime's int-argument constructors.
        /// </summary>
        private static IEnumerable<object> ConstructorArguments(DateTime time)
        {
            yield return time.Year;
            yield return time.Month;
            yield return time.Day;
            if (time.Hour != 0 || time.Minute != 0 || time.Second != 0 || time.Millisecond != 0)
            {
                yield return time.Hour;
                yield return time.Minute;
                yield return time.Second;
                if (time.Millisecond != 0) yield return time.Millisecond;
            }
        }
        /// <summary>
        /// Days is included whenever it or milliseconds is nonzero, because TimeSpan has
        /// constructors only for (h,m,s), (d,h,m,s) and (d,h,m,s,ms): 1h30m gives (1,30,0), 2 days
        /// gives (2,0,0,0), and 500 ms gives (0,0,0,0,500).
        /// </summary>
        private static IEnumerable<object> ConstructorArguments(TimeSpan time)
        {
            if (time.Days != 0 || time.Milliseconds != 0)
                yield return time.Days;
            yield return time.Hours;
            yield return time.Minutes;
            yield return time.Seconds;
            if (time.Milliseconds != 0)
                yield return time.Milliseconds;
        }
        /// <summary>
        /// Builds "new Type(a, b, ...)" with each argument literalized by Literalize(object); null
        /// arguments pass the check and print as null, while any other argument must have a
        /// literalizable type.
        /// </summary>
        protected string GetConstructorLiteral(Type type, Func<Type, string> toTypeString, params object[] values)
        {
            Checker.ArgumentNotNull(type);
            Checker.ArgumentNotNull(toTypeString);
            Checker.ArgumentNotNull(values);
            Checker.ArgumentTrue(values.All((value) => { return value.Cash().IfNotNull((notnull) => { return IsLiteralizable(notnull.GetType()); }, true); }));
            var literal = @"new " + toTypeString(type) + "(" + values.Select((value) => { return Literalize(value, toTypeString); }).ToSingleString(", ") + ")";
            return literal;
        }

        public override string ToString()
        {
            return ToTypeString();
        }
    }
    public class CSharpDLLCompiler : ComponentModel.PelsaVanCore.NonElement, IDisposable
    {
        private string _assembly_name = "TempAssembly";
        private readonly Microsoft.CSharp.CSharpCodeProvider _provider = new Microsoft.CSharp.CSharpCodeProvider();
        private readonly System.CodeDom.Compiler.CompilerParameters _options = new System.CodeDom.Compiler.CompilerParameters();
        private readonly IEnumerable<System.Reflection.Assembly> _assemblies;
        /// <summary>
        /// Static, so every instance and subclass shares it; a default-named compiler produces
        /// "TempAssembly v0", then "TempAssembly v1", and so on.
        /// </summary>
        private static int _version_number = 0;
        /// <summary>
        /// The options value supplies both the referenced assemblies and the compiler settings;
        /// output is always a library, not an executable.
        /// </summary>
        public CSharpDLLCompiler(string assemblyName = null
                              , CompilerOptions options = CompilerOptions.CompoundSimple)
        {
            _assembly_name = assemblyName ?? _assembly_name;
            // A null name falls back to the default, but an empty name is rejected.
            Checker.ArgumentTrue(_assembly_name.Length > 0);
            _assemblies = options.GetAssemblies();
            _options.SetOptions(options);
            _options.GenerateExecutable = false;
            _options.OutputAssembly = AssemblyName;
        }
        /// <summary>
        /// Read live, so its value changes after every Compile call.
        /// </summary>
        public string AssemblyName { get { return _assembly_name + " v" + _version_number; } }
        public IEnumerable<System.Reflection.Assembly> ReferencedAssemblies { get { return _assemblies; } }
        /// <summary>
        /// The output name is taken before the counter is incremented; returns the loaded assembly,
        /// or null after printing errors to writer, or to the console when writer is null.
        /// </summary>
        public System.Reflection.Assembly Compile(System.IO.TextWriter writer, params string[] codes)
        {
            Checker.ArgumentNotNull(codes);
            codes = codes.Where().ToArray();
            _options.OutputAssembly = AssemblyName;
            _version_number++;
            var results = _provider.CompileAssemblyFromSource(_options, codes);
            var asm = Result(writer, results, codes);
            return asm;
        }
        /// <summary>
        /// Passing null codes tells Result to read error context from the source files on disk.
        /// </summary>
        public System.Reflection.Assembly Compile(System.IO.TextWriter writer, params System.IO.FileInfo[] files)
        {
            Checker.ArgumentNotNull(files);
            _options.OutputAssembly = AssemblyName;
            _version_number++;
            var results = _provider.CompileAssemblyFromFile(_options, files.Where().Select((file) => { return file.FullName; }).ToArray());
            var asm = Result(writer, results, null);
            return asm;
        }
        private static System.Reflection.Assembly Result(System.IO.TextWriter writer, System.CodeDom.Compiler.CompilerResults results, string[] codes)
        {
            if (!results.Errors.HasErrors) return results.CompiledAssembly;
            writer = writer ?? System.Console.Out;
            writer.WriteLine("\n\n# Compiled Errors #");
            foreach (System.CodeDom.Compiler.CompilerError ce in results.Errors)
            {
                writer.WriteLine(ce.ErrorNumber + " " + ce.ErrorText);
                // An error's FileName may be empty or malformed, which makes the FileInfo
                // constructor throw; the exception is swallowed and file stays null.
                System.IO.FileInfo file = null;
                try
                {
                    file = new System.IO.FileInfo(ce.FileName);
                    if (!file.Exists) file = null;
                }
                catch (System.Exception) { }
                string[] code = null;
                if (codes == null && file != null)
                {
                    try
                    {
                        using (var reader = new System.IO.StreamReader(file.FullName))
                            code = reader.ReadToEnd().SplitToLines();
                    }
                    catch (System.IO.IOException) { }
                    writer.WriteLine(file.FullName + " (" + ce.Line + ")");
                }
                else if (codes != null)
                {
                    // For in-memory sources, the second-to-last dot-separated part of the error's
                    // file name is parsed as an index into codes, so a name like "x.2.cs" selects
                    // codes[2]; with fewer than three parts, a single source is used directly.
                    var fileNames = file.Cash().IfNotNull((f) => { return f.Name.Split(new char[] { '.' }); }, () => { return new string[0]; });
                    if (fileNames.Length >= 3)
                    {
                        int codeNo;
                        if (Int32.TryParse(fileNames[fileNames.Length - 2], out codeNo))
                        {
                            if (codeNo < codes.Length && codes[codeNo] != null)
                            {
                                code = codes[codeNo].SplitToLines();
                                writer.WriteLine("CODE No." + codeNo + " (" + ce.Line + ")");
                            }
                        }
                    }
                    else if (codes.Length == 1)
                    {
                        code = codes[0].SplitToLines();
                    }
                }
                if (code != null)
                {
                    var line = ce.Line;
                    var column = ce.Column;
                    // Compiler positions are 1-based, so both are shifted to 0-based; positions
                    // outside the text, such as column 0, print no context.
                    line--;
                    column--;
                    if (0 <= line && line < code.Length && 0 <= column && column < code[line].Length)
                    {
                        // The marker goes into the split copy only, then the previous, current and
                        // next lines are printed; WriteCodeLine skips out-of-range lines, so an
                        // error on the first line prints two lines.
                        code[line] = code[line].Insert(column, "@ERROR@");
                        WriteCodeLine(writer, code, line - 1);
                        WriteCodeLine(writer, code, line);
                        WriteCodeLine(writer, code, line + 1);
                    }
                }
                writer.WriteLine();
            }
            writer.WriteLine("\n\n# -------- ------ #");
            return null;
        }
        /// <summary>
        /// Prints the 1-based line number before the text, e.g. " 5 &gt; code".
        /// </summary>
        private static void WriteCodeLine(System.IO.TextWriter writer, string[] codelines, int line)
        {
            if (0 <= line && line < codelines.Length)
            {
                writer = writer ?? System.Console.Out;
                writer.Write(" ");
                writer.Write(line + 1);
                writer.Write(" > ");
                writer.WriteLine(codelines[line]);
            }
        }

        public sealed override string ToString()
        {
            return AssemblyName;
        }
        /// <summary>
        /// Implemented explicitly, so disposal needs a using block or a cast to IDisposable.
        /// </summary>
        void IDisposable.Dispose()
        {
            _provider.Dispose();
        }
    }
    /// <summary>
    /// Generates "public static class ClassName { public static T MethodName() { body } }",
    /// compiles it through the base class and binds the method as a Func&lt;T&gt;.
    /// </summary>
    public class CSharpFunctionCompiler<T> : CSharpDLLCompiler
    {
        private readonly string _class_name;
        private readonly string _method_name;
        public CSharpFunctionCompiler(string assemblyName = null
                              , CompilerOptions options = CompilerOptions.CompoundSimple
                              , string className = "MethodClass"
                              , string methodName = "MethodFunction")
            : base(assemblyName, options)
        {
            Checker.ArgumentNotNull(className);
            Checker.ArgumentNotNull(methodName);
            Checker.ArgumentTrue(className.Length > 0);
            Checker.ArgumentTrue(methodName.Length > 0);
            _class_name = className;
            _method_name = methodName;
        }
        public string ClassName { get { return _class_name; } }
        public string MethodName { get { return _method_name; } }
        /// <summary>
        /// Reads console lines until brackets balance, joins them into lines, and collapses each
        /// run of semicolons separated by whitespace or newlines into one, so "x = 1;\n;" becomes
        /// "x = 1;".
        /// </summary>
        public static string ReadStatement(string header = "")
        {
            header = header ?? "";
            var statement = ReadInnerStatements(header)
                            .ToSingleStringLines()
                            .ReplaceByRegexWithoutTags(@"([\s\r\n]*;+)+", ";", RegexOptions.None);
            return statement;
        }
        /// <summary>
        /// Keeps prompting while parentheses or braces are open, or while the last non-blank line
        /// ends with neither ';' nor '}'. "if (x) {" leaves one brace open; a following "}" closes
        /// it and ends the loop. End of input stops at once.
        /// </summary>
        private static IEnumerable<string> ReadInnerStatements(string header)
        {
            var level_parenthesis = 0;
            var level_curly = 0;
            var continue_state = false;
            do
            {
                Console.Write(header);
                var line = Console.ReadLine()?.TrimEnd();
                if (line == null) yield break;
                level_parenthesis += line.Count(c => (c == '('));
                level_parenthesis -= line.Count(c => (c == ')'));
                level_curly += line.Count(c => (c == '{'));
                level_curly -= line.Count(c => (c == '}'));
                if (line.Length > 0)
                {
                    yield return line;
                    continue_state = !line.EndsWith(";") && !line.EndsWith("}");
                }
            } while (level_parenthesis > 0 || level_curly > 0 || continue_state);

        }
        /// <summary>
        /// When no statement starts with "return ", one is added: a trailing expression such as "a
        /// * 3;" becomes "return (T)(a * 3);", while an empty list, or one ending in a block or an
        /// assignment, gets "return default(T);" appended.
        /// </summary>
        public static string ToReturnCode(IEnumerable<string> statements)
        {
            Checker.ArgumentNotNull(statements);
            var _statements =
                statements.Where()
                        .Select((statement) => { return statement.Trim(' ', '\t', '\r', '\n'); })
                        .Where((statement) => { return statement.Length > 0; })
                        .ToArray();
            statements = _statements;
            if (!statements.Any((statement) => { return statement.StartsWith(@"return "); }))
            {
                var result_type_name = (typeof(T)).ToTypeString(TypeStringFormats.WithNamespace);
                // An empty array yields "" here, so the checks below receive a non-null string.
                var lastStatement = _statements.LastOrDefault("");
                if (_statements.Length == 0 || IsBlockCode(lastStatement) || IsInputCode(lastStatement))
                {
                    statements = statements.ConcatItem(@"return default(" + result_type_name + ");");
                }
                else
                {
                    _statements[_statements.Length - 1] = @"return (" + result_type_name + @")("
                                                             + lastStatement.TrimEnd(';') + @");";
                }
            }
            return statements.ToSingleStringLines();
        }
        /// <summary>
        /// A keyword counts only when followed by the end of the text or a character that cannot
        /// continue an identifier, so "if(x)" matches but "iffy = 1" and "do_it()" do not; "{"
        /// matches as any prefix.
        /// </summary>
        public static bool IsBlockCode(string statement)
        {
            Checker.ArgumentNotNull(statement);
            var headers = new[] { "{", "if", "for", "foreach", "while", "do", "switch", "return" };
            foreach (var header in headers)
            {
                if (statement.StartsWith(header) && (header == "{" || statement.Length == header.Length || !char.IsLetterOrDigit(statement[header.Length]) && statement[header.Length] != '_')) return true;
            }
            return false;
        }
        /// <summary>
        /// Finds an '=' not preceded by '=', '&lt;', '&gt;' or '!' and not followed by '=' or
        /// '&gt;': "a = 1;" and "a += 1;" match, while "a == 1", "a &lt;= b" and "x =&gt; x" do
        /// not.
        /// </summary>
        public static bool IsInputCode(string statement)
        {
            Checker.ArgumentNotNull(statement);
            var isAssignmentStatement = !IsBlockCode(statement)
                                     && statement.ContainsMatch(@"[^=<>!]=[^=>]");
            return isAssignmentStatement;
        }
        /// <summary>
        /// When usingAllNameSpace is true, a using directive is emitted for every distinct
        /// namespace of the referenced assemblies, so the body can use short type names.
        /// </summary>
        public string CreateCode(string methodInnerCode, bool usingAllNameSpace = true)
        {
            Checker.ArgumentNotNull(methodInnerCode);
            IEnumerable<string> nameSpaceImports = Enumerable.Empty<string>();
            if (usingAllNameSpace)
                nameSpaceImports =
                    ReferencedAssemblies.SelectMany((a) => a.GetNamespaces())
                                        .Distinct()
                                        .ToArray();
            var builder = new System.Text.StringBuilder(nameSpaceImports.Select((ns) => "using " + ns + ";").ToSingleStringLines());
            builder.AppendLine()
                    .Append("public static class ").AppendLine(ClassName).AppendLine("{")
                    .Append("public static ").Append(typeof(T).ToTypeString(TypeStringFormats.WithNamespace)).Append(" ").Append(MethodName).AppendLine("()").AppendLine("{")
                    .AppendLine(methodInnerCode).AppendLine("}")
                    .AppendLine("}");
            string code = builder.ToString();
            return code;
        }
        /// <summary>
        /// The class is generated without a namespace, so looking it up by ClassName alone finds
        /// it; a failed compile returns null from Compile, and the chain then yields no delegate.
        /// </summary>
        public System.Func<T> CompileFunction(string methodInnerCode, bool usingAllNameSpace = true, System.IO.TextWriter writer = null)
        {
            Checker.ArgumentNotNull(methodInnerCode);
            var code = CreateCode(methodInnerCode, usingAllNameSpace);
            var func =
                Compile(writer, code).Cash().IfNotNull((asm) =>
                {
                    return asm.GetType(ClassName).GetMethod(MethodName).Cash().IfNotNull((method) =>
                    {
                        return method.ToDelegate<Func<T>>();
                    });
                });
            return func;
        }
        /// <summary>
        /// Each call compiles a fresh assembly and advances the shared version counter, then runs
        /// the function once; a missing function fails the NotNull check.
        /// </summary>
        public virtual T CompiledValue(string methodInnerCode, bool usingAllNameSpace = true)
        {
            var function = CompileFunction(methodInnerCode, usingAllNameSpace);
            Checker.NotNull(function);
            return function();
        }
    }
}
