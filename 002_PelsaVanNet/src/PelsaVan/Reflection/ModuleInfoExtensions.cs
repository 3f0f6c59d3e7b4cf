/*
 * Extension methods for reflection over assemblies, types and members: they print environment and
 * assembly attribute lines, group loaded assemblies into compiler references, format types and
 * members as C#-like text, and test inheritance and cast relations. The largest part rebinds
 * generic members. A member is first re-found in another declaring type by scoring name,
 * attributes and signature. ChangeType then unifies the requested parameter and return types
 * against the open definition in a dictionary of generic parameters, and closes the member over
 * the bound arguments. Inheritance questions go through InheritTypes, and __all_assembly is
 * computed once during type initialization and reused by later assembly queries.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.CSharp;
using PelsaVan;
using PelsaVan.Reflection;
using PelsaVan.Text;

namespace PelsaVan.Reflection
{
	/// <summary>
	/// ModuleInfoクラスを支援するするメソッドを提供します。
	/// </summary>
	public static class ModuleInfoExtensions
	{
		#region ジェネリクス定数
		/// <summary>
		/// Variance flags reused as direction markers: parameter positions are unified
		/// contravariantly (ParameterIn) and the return position covariantly (ParameterOut), so
		/// IsCastable accepts a narrower or wider type accordingly.
		/// </summary>
		internal const GenericParameterAttributes ParameterIn = GenericParameterAttributes.Contravariant;
		internal const GenericParameterAttributes ParameterOut = GenericParameterAttributes.Covariant;
		/// <summary>
		/// Mask of every bit outside the low five, which hold the variance and special-constraint
		/// flags of GenericParameterAttributes. ValueConvertible tests the mask as a whole, and
		/// ValueConvertible(bool) sets or clears it without touching the variance bits, so one
		/// value carries both the direction and the value-conversion permission.
		/// </summary>
		internal const GenericParameterAttributes AllowValueConvert = (GenericParameterAttributes)~31;
		#endregion

		#region アセンブリ情報文字列
		/// <summary>
		/// コンソールにアプリケーションのアセンブリ情報出力します。
		/// </summary>
		/// <param name="writer">シーケンスの書き込み先のライター</param>
		/// <param name="entryAssembly">エントリアセンブリ</param>
		/// <param name="options">表示オプション</param>
		public static void WriteInformation(this TextWriter writer, Assembly entryAssembly = null, AssemblyInfoFormats options = AssemblyInfoFormats.CompoundAll)
		{
			// Each section below writes only when its flag in options is set, and sections always
			// appear in this fixed order whatever flags are combined.
			Checker.NotNull(writer);

			if ((options & AssemblyInfoFormats.Process) != 0) {
				writer.WriteLine("PROC:" + (Environment.Is64BitProcess ? "64bit" : "32bit"));
			}
			if ((options & AssemblyInfoFormats.OSVersion) != 0) {
				writer.WriteLine("OS  :" + (Environment.OSVersion) + (Environment.Is64BitOperatingSystem ? " x64" : ""));
			}
			if ((options & AssemblyInfoFormats.MachineName) != 0) {
				writer.WriteLine("PC  :" + (Environment.MachineName));
			}
			if ((options & AssemblyInfoFormats.User) != 0) {
				writer.WriteLine("USER:" + (Environment.UserDomainName) + "/" + (Environment.UserName));
			}
			// The blank separator between the environment block and the assembly block is written
			// only when the assembly, environment and InsertLine flags are all present.
			if ((options & AssemblyInfoFormats.CompoundAssembly) != 0 && (options & AssemblyInfoFormats.CompoundEnvironment) != 0 && (options & AssemblyInfoFormats.InsertLine) != 0) {
				writer.WriteLine("");
			}

			// With no assembly given, the process entry assembly is described.
			if(entryAssembly == null){
				entryAssembly = Assembly.GetEntryAssembly();
			}
			// The identity block always ends with two line breaks, one after name and version and
			// one after the configuration, even when the configuration flag is off or the
			// attribute is absent, which leaves an empty line.
			if((options & AssemblyInfoFormats.CompoundAssemblyID) != 0){
				if ((options & AssemblyInfoFormats.AssemblyName) != 0) {
					writer.Write(GetProductName(entryAssembly));
				}
				if((options & AssemblyInfoFormats.AssemblyVersion) != 0){
					var version = GetProductVersion(entryAssembly);
					if (version.Length > 0) {
						version = "  Ver." + version;
					}
					writer.Write(version);
				}
				writer.WriteLine();
				if ((options & AssemblyInfoFormats.AssemblyConfiguration) != 0){
					writer.Write(GetProductConfiguration(entryAssembly));
				}
				writer.WriteLine();
			}
			if((options & AssemblyInfoFormats.AssemblyTradeMark) != 0){
				// A missing trademark still writes an empty line; a present one is indented and
				// parenthesized.
				var trademark = GetProductTrademark(entryAssembly);
				if(trademark.Length > 0) {
					trademark = "    (" + trademark + ")  ";
				}
				writer.WriteLine(trademark);
			}

			if((options & AssemblyInfoFormats.AssemblyDescription) != 0){
				writer.WriteLine(GetProductDescription(entryAssembly));
			}

			// The apartment line needs both the flag and ModuleInfo.IsSTAThread.
			if((options & AssemblyInfoFormats.AssemblySTAThread) != 0 && ModuleInfo.IsSTAThread){
				writer.WriteLine("Single-Threaded Apartment");
			}


			if((options & AssemblyInfoFormats.AssemblyCopyright) != 0){
				writer.WriteLine(GetProductCopyright(entryAssembly));
				var company = GetProductCompany(entryAssembly);
				if(company.Length > 0) {
					company = "(" + company + ")";
				}
				writer.WriteLine(company);
			}
		}

		/// <summary>
		/// 製品名情報を取得します。
		/// </summary>
		/// <param name="assembly">アセンブリ</param>
		/// <returns>製品名</returns>
		public static string GetProductName(this Assembly assembly)
		{
			// Like every GetProduct method here, yields an empty string instead of null when the
			// assembly has no such attribute.
			var result = GetAttributeProperty<System.Reflection.AssemblyProductAttribute>(assembly, att => att.Product);
			return result;
		}

		/// <summary>
		/// 製品トレードマーク情報を取得します。
		/// </summary>
		/// <param name="assembly">アセンブリ</param>
		/// <returns>製品トレードマーク</returns>
		public static string GetProductTrademark(this Assembly assembly)
		{
			var result = GetAttributeProperty<System.Reflection.AssemblyTrademarkAttribute>(assembly, att => att.Trademark);
			return result;
		}

		/// <summary>
		/// 製品バージョン情報を取得します。
		/// </summary>
		/// <param name="assembly">アセンブリ</param>
		/// <returns>製品バージョン</returns>
		public static string GetProductVersion(this Assembly assembly)
		{
			// Reads the file version attribute, not the version carried in the assembly name.
			var result = GetAttributeProperty<System.Reflection.AssemblyFileVersionAttribute>(assembly, att => att.Version);
			return result;
		}

		/// <summary>
		/// 製品コンフィグ情報を取得します。
		/// </summary>
		/// <param name="assembly">アセンブリ</param>
		/// <returns>製品コンフィグ</returns>
		public static string GetProductConfiguration(this Assembly assembly)
		{
			var result = GetAttributeProperty<System.Reflection.AssemblyConfigurationAttribute>(assembly, att => att.Configuration);
			return result;
		}

		/// <summary>
		/// 製品会社情報を取得します。
		/// </summary>
		/// <param name="assembly">アセンブリ</param>
		/// <returns>製品会社</returns>
		public static string GetProductCompany(this Assembly assembly)
		{
			var result = GetAttributeProperty<System.Reflection.AssemblyCompanyAttribute>(assembly, att => att.Company);
			return result;
		}

		/// <summary>
		/// 著作権情報を取得します。
		/// </summary>
		/// <param name="assembly">アセンブリ</param>
		/// <returns>製品著作権</returns>
		public static string GetProductCopyright(this Assembly assembly)
		{
			var result = GetAttributeProperty<System.Reflection.AssemblyCopyrightAttribute>(assembly, att => att.Copyright);
			return result;
		}

		/// <summary>
		/// 説明情報を取得します。
		/// </summary>
		/// <param name="assembly">アセンブリ</param>
		/// <returns>製品説明</returns>
		public static string GetProductDescription(this Assembly assembly)
		{
			var result = GetAttributeProperty<AssemblyDescriptionAttribute>(assembly, att => att.Description);
			return result;
		}

		/// <summary>
		/// Shared lookup for the product getters. It takes the first attribute of type T declared
		/// on the assembly (inherit false) and projects it. A missing attribute or a null property
		/// becomes an empty string, so callers can test Length without a null check.
		/// </summary>
		private static string GetAttributeProperty<T>(this Assembly assembly, Func<T, string> selecter)
			where T : class
		{
			var result = assembly.GetCustomAttributes(false).Select(obj => obj as T).Where(att => att != null).Select(selecter).FirstOrDefault() ?? "";
			return result;
		}
		#endregion

		#region アセンブリ情報
		/// <summary>
		/// ネームスペースを取得します。
		/// </summary>
		/// <param name="assembly">アセンブリ</param>
		/// <returns>名前空間名の配列</returns>
		public static IEnumerable<string> GetNamespaces(this Assembly assembly)
		{
			// Only top-level public exported types count. Types without a namespace are skipped,
			// and each namespace appears once. IsSameGroup relies on this to classify whole
			// assemblies by their namespaces.
			var result = assembly.GetExportedTypes()
					.Where(t => t.IsPublic && !IsNestedType(t))
					.Select(t => t.Namespace)
					.Where(ns => ns != null)
					.Distinct();
			return result;
		}

		/// <summary>
		/// アセンブリを取得します。
		/// </summary>
		/// <param name="assemblySet">オプション</param>
		/// <returns>指定された条件に従うアセンブリ</returns>
		public static IEnumerable<Assembly> GetAssemblies(this CompilerOptions assemblySet)
		{
			// The all-assemblies combination is served from the cached read-only list; any other
			// combination is recomputed on each call and returned as a lazy sequence.
			if (assemblySet == CompilerOptions.CompoundAllAssemblies) {
				return __all_assembly;
			}
			return GetAssembliesCore(assemblySet);
		}

		/// <summary>
		/// Computed once during type initialization. Its initializer runs GetAssembliesCore while
		/// this field is still null, which is why GetAssembliesCore checks for null and builds the
		/// candidate set itself in that case.
		/// </summary>
		static readonly ReadOnlyCollection<Assembly> __all_assembly = Array.AsReadOnly(GetAssembliesCore(CompilerOptions.CompoundAllAssemblies).ToArray());
		/// <summary>
		/// Collects candidate assemblies and sorts them by full name. It then splits them into
		/// non-overlapping groups: core library, System, Microsoft, PelsaVan, entry and other. The
		/// groups whose flags are set are concatenated in that fixed order.
		/// </summary>
		static IEnumerable<Assembly> GetAssembliesCore(this CompilerOptions assemblySet)
		{
			var entry_assembly = Assembly.GetEntryAssembly();
			var core_assembly = Assembly.GetAssembly(typeof(object));
			// Loads, by name, every assembly the given one references; Assembly.Load throws when a
			// referenced assembly cannot be found.
			Func<Assembly, IEnumerable<Assembly>> load_referenced = asm => asm.GetReferencedAssemblies().Select(Assembly.Load);

			// After initialization the cached full set is the starting point. During
			// initialization the set is the entry assembly's references plus their references, two
			// levels deep, with duplicates removed.
			IEnumerable<Assembly> asm_all = __all_assembly;
			if (asm_all == null) {
				var asm_level1 = entry_assembly.Cash().Repeat(1).SelectMany(load_referenced);
				asm_all = asm_level1.Concat(asm_level1.SelectMany(load_referenced)).Distinct();
			}
			// AssemblyLevelInfinit widens the set further through load_referenced, beyond the two
			// fixed levels.
			if ((assemblySet & CompilerOptions.AssemblyLevelInfinit) != 0) {
				asm_all = asm_all.SelectAll(load_referenced);
			}
			// Materialized before sorting, so the group queries below enumerate a fixed array
			// instead of loading referenced assemblies again each time they run.
			asm_all = asm_all.ToArray().OrderBy(asm => asm.FullName);
			
			// System group: assemblies with a namespace containing "System", minus the core
			// library and any assembly carrying an attribute whose type name contains
			// XmlnsDefinitionAttribute. Contains is a substring test, so a namespace such as
			// "MySystemTools" also matches.
			var container_system = asm_all.Where(asm => asm.IsSameGroup(typeof(object).Namespace)).Except(core_assembly).Where(asm => asm.GetCustomAttributes(true).All(att => att.GetType().FullName.Contains("System.Windows.Markup.XmlnsDefinitionAttribute") == false));
			// Microsoft group: the namespace of CSharpCodeProvider, with everything from its first
			// dot removed, gives the root name to match. Assemblies already in the System group
			// and the core library are excluded, so no assembly lands in two groups.
			var container_microsoft = asm_all.Where(asm => asm.IsSameGroup(typeof(CSharpCodeProvider).Namespace.ReplaceByRegexWithoutTags("\\..+", ""))).Except(container_system).Except(core_assembly);
			// PelsaVan group: assemblies sharing the namespace of Assert, except the entry
			// assembly, which has its own flag.
			var container_pelsavan = asm_all.Where(asm => asm.IsSameGroup(typeof(Assert).Namespace)).Except(entry_assembly);

			// Everything no other group has claimed.
			var container_other = asm_all.Except(container_system).Except(container_microsoft).Except(container_pelsavan).Except(entry_assembly).Except(core_assembly);
			var assemblys = Enumerable.Empty<Assembly>();

			// Flags are tested in a fixed order, so the core library is always listed first and
			// the entry assembly last; e.g., AssemblyCoreLib | AssemblyEntry yields exactly those
			// two, in that order.
			if ((assemblySet & CompilerOptions.AssemblyCoreLib) != 0) {
				assemblys = assemblys.ConcatItem(core_assembly);
			}
			if ((assemblySet & CompilerOptions.AssemblySystem) != 0) {
				assemblys = assemblys.Concat(container_system);
			}
			if ((assemblySet & CompilerOptions.AssemblyMicrosoft) != 0) {
				assemblys = assemblys.Concat(container_microsoft);
			}
			if ((assemblySet & CompilerOptions.AssemblyPelsaVan) != 0) {
				assemblys = assemblys.Concat(container_pelsavan);
			}
			if ((assemblySet & CompilerOptions.AssemblyOther) != 0) {
				assemblys = assemblys.Concat(container_other);
			}
			if ((assemblySet & CompilerOptions.AssemblyEntry) != 0) {
				assemblys = assemblys.ConcatItem(entry_assembly);
			}
			return assemblys;
		}

		/// <summary>
		/// True when any top-level public namespace of the assembly contains checkNamespace as a
		/// substring.
		/// </summary>
		private static bool IsSameGroup(this Assembly assembly, string checkNamespace)
		{
			var result = assembly.GetNamespaces().Any(ns => ns.Contains(checkNamespace));
			return result;
		}

		/// <summary>
		/// コンパイラパラメータを設定します。
		/// </summary>
		/// <param name="parameters">コンパイラパラメータ</param>
		/// <param name="options">オプション</param>
		public static void SetOptions(this CompilerParameters parameters, CompilerOptions options)
		{
			Checker.NotNull(parameters);
			
			// Each boolean option maps to one CompilerParameters switch; an unset flag turns its
			// switch off, overwriting any earlier value.
			parameters.GenerateExecutable = (options & CompilerOptions.Executable) != 0;
			parameters.GenerateInMemory   = (options & CompilerOptions.InMemory  ) != 0;
			parameters.IncludeDebugInformation = (options & CompilerOptions.IncludeDebugInformation) != 0;
			parameters.TreatWarningsAsErrors   = (options & CompilerOptions.TreatWarningsAsErrors  ) != 0;
			// The masked warning level is used only when it is 4 or more; a lower value, including
			// 0 when no level is given, becomes 4.
			parameters.WarningLevel = ((int)options & (int)CompilerOptions.WarningLevelCheck) >= 4 ? (int)options & (int)CompilerOptions.WarningLevelCheck : 4;

			// The infinite-level flag is stripped, so the references added never come from walking
			// the whole reference graph.
			var assemblySet = options & ~CompilerOptions.AssemblyLevelInfinit;
			var assemblies = assemblySet.GetAssemblies();
			// Each module file of each assembly is opened as a stream only to read its path, so
			// each stream is disposed right after its name is recorded.
			var resources = assemblies.SelectMany(asm => asm.GetFiles());
			foreach (var resource in resources) {
				parameters.ReferencedAssemblies.Add(resource.Name);
				resource.Dispose();
			}
		}
		#endregion

		#region スタック関係
		/// <summary>
		/// フレームをシーケンスに変換します。
		/// </summary>
		/// <param name="frames">フレーム</param>
		/// <returns>変換されてあ文字列シーケンス</returns>
		public static IEnumerable<string> ToInformationLines(this IEnumerable<StackFrame> frames)
		{
			Checker.ArgumentNotNull(frames);
			
			frames = frames ?? ModuleInfo.GetStackFrames(1);
			// Each non-null frame yields a blank separator line, "index: method definition", the
			// file name after the last slash or backslash, and the source lines of the call. Null
			// entries, including a missing file name, are removed at the end. The sequence is
			// lazy, so source files are read only when it is enumerated.
			var result = frames.SelectMany((frame, i) => frame == null ? Enumerable.Empty<string>() :
				new[] { "", string.Concat(i, ": ", frame.GetMethod().GetDifinition()), frame.GetFileName().Cash().IfNotNull(name => name.Split('\\', '/').LastOrDefault(""), (string)null) }.Concat(CallCode(frame))
			).Where(str => str != null);
			return result;
		}
		
		/// <summary>
		/// Reads the frame's source file, if it exists on disk, and returns the statement starting
		/// at the frame's line, each line prefixed by its number. Lines are gathered until
		/// parentheses and braces balance on a line containing a semicolon. Eight lines are shown
		/// in full; a ninth gets a trailing "  ..." and reading stops.
		/// </summary>
		private static IEnumerable<string> CallCode(StackFrame frame)
		{
			var count = 0;
			var line_count = 0;
			var result = Enumerable.Empty<string>();
			var fname = frame.GetFileName();
			if (fname != null && File.Exists(fname)) {
				using (var sr = new StreamReader(fname)) {
					// An IOException while reading keeps whatever lines were gathered so far.
					try {
						var cur_line = Math.Max(frame.GetFileLineNumber() - 1, 0);
						for (int i = 0; i < cur_line; i++) {
							sr.ReadLine();
						}
						cur_line++;
						var code = sr.ReadLine();
						while (code != null) {
							line_count++;
							if (line_count > 8) {
								result = result.ConcatItem("    " + cur_line + " >" + code + "  ...");
								break;
							}
							result = result.ConcatItem("    " + cur_line + " >" + code);
							// Open-minus-close counts accumulate across lines. For "Foo(a," then
							// "b," then "c);" the count goes 1, 1, 0, and reading stops at the
							// third line, where it is back to 0 and a semicolon appears.
							count += code.Count(c => c == '(' || c == '{');
							count -= code.Count(c => c == ')' || c == '}');
							if (count <= 0 && code.Contains(';')) {
								break;
							}
							cur_line++;
							code = sr.ReadLine();
						}
					}
					catch (IOException) { }
				}
			}
			return result.ToArray();
		}
		#endregion
		
		#region ジェネリクス型操作

		/// <summary>
		/// Finds a public method named name whose parameter and return types unify with paramTypes
		/// and returnType, and closes it over the inferred generic arguments. The first such method
		/// in GetMethods order wins, and null means none matched. E.g., Enumerable "Select" with
		/// IEnumerable&lt;int&gt;, Func&lt;int,string&gt; and return IEnumerable&lt;string&gt;
		/// binds TSource to int and TResult to string; the overload taking
		/// Func&lt;TSource,int,TResult&gt; fails because its Func definition differs.
		/// </summary>
		internal static MethodInfo GetGenericMethod(this Type type, string name, Type returnType, params Type[] paramTypes)
		{
			Checker.NotNull(type);
			Checker.ArgumentNotNull(name);
			Checker.ArgumentNotNull(paramTypes);
			Checker.ArgumentTrue(paramTypes.All(t => t != null));
			
			foreach (var method in type.GetMethods().Where(method => method.Name == name)) {
				var parameters = method.GetParameters();
				if (parameters.Length == paramTypes.Length) {
					var methodGenerics = method.GetGenericArguments();
					// The copy is the working substitution. methodGenerics stays unchanged, so an
					// entry still equal to its original parameter means "not yet bound".
					var genericTypes = methodGenerics.ToArray();
					bool flag = true;

					for (int i = 0; i < parameters.Length; i++) {
						if (!(genericTypes.SetGenericType(methodGenerics, parameters[i].ParameterType, paramTypes[i]))) {
							flag = false;
							break;
						}
					}
					// The return type is unified last, against the bindings made by the
					// parameters.
					if (!(genericTypes.SetGenericType(methodGenerics, method.ReturnType, returnType))) {
						flag = false;
					}
					if (flag) {
						// A non-generic method whose types match exactly is returned as it is.
						var result = method.IsGenericMethod ? method.MakeGenericMethod(genericTypes) : method;
						return result;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Structurally unifies the declared type origineType with the concrete destType, recording
		/// bindings for the method's generic parameters in gTypeList. Identical types match. A
		/// method parameter binds on first use if destType satisfies its constraints, and
		/// afterwards must equal that binding. Constructed generics with the same definition
		/// recurse over their arguments; anything else fails. A generic parameter not found in
		/// gTypeOrigine, such as one of the declaring type, matches anything.
		/// </summary>
		private static bool SetGenericType(this Type[] gTypeList, Type[] gTypeOrigine, Type origineType, Type destType)
		{
			Checker.NotNull(gTypeList);
			Checker.ArgumentNotNull(origineType);
			Checker.ArgumentNotNull(destType);

			if (origineType == destType) {
				return true;
			}
			if (origineType.IsGenericParameter) {
				int pos = Array.IndexOf(gTypeOrigine, origineType);
				if (pos >= 0) {
					if (gTypeOrigine[pos] == gTypeList[pos]) {
						if (!(destType.IsMatchedGenerics(gTypeList[pos]))) {
							return false;
						}
						gTypeList[pos] = destType;
					} else if (gTypeList[pos] != destType) {
						return false;
					}
				}
				return true;
			}
			// Only the same generic definition is accepted here, not a base or interface, so
			// IEnumerable<TSource> against List<int> fails.
			if (origineType.IsGenericType && destType.IsGenericType && origineType.GetGenericTypeDefinition() == destType.GetGenericTypeDefinition()) {
				var originGenerics = origineType.GetGenericArguments();
				var destGenerics = destType.GetGenericArguments();

				for (int i = 0; i < destGenerics.Length; i++) {
					if (!(gTypeList.SetGenericType(gTypeOrigine, originGenerics[i], destGenerics[i]))) {
						return false;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// ジェネリクス型を取得します。
		/// </summary>
		/// <param name="sample">ジェネリクス型</param>
		/// <param name="innerType">ジェネリクスが参照する型の配列</param>
		/// <returns>指定のジェネリクス型</returns>
		public static Type ChangeGenerics(this Type sample, params Type[] innerType)
		{
			Checker.NotNull(sample);
			Checker.ArgumentNotNull(innerType);
			
			// A non-generic type can only be "closed" with zero arguments, in which case it is
			// returned unchanged.
			if (!sample.IsGenericType) {
				return innerType.Length == 0 ? sample : null;
			}
			// Works from the open definition, so a closed type such as List<int> can be re-closed
			// as List<string>.
			sample = sample.ToGenericTypeDefinition();
			var origin = sample.GetGenericArguments();
			if (origin.Length != innerType.Length) {
				return null;
			}
			for (int i = 0; i < innerType.Length; i++) {
				// A null entry keeps the original parameter open and is written back into the
				// caller's array. Every argument must satisfy the constraints of its parameter, or
				// the result is null.
				innerType[i] = innerType[i] ?? origin[i];
				if (!(innerType[i].IsMatchedGenerics(origin[i]))) {
					return null;
				}
			}
			// A value-type definition cannot take a construction of itself as an argument:
			// Nullable<> with Nullable<int> gives null.
			if (sample.IsValueType && innerType.Any(inner => inner.ToGenericTypeDefinition() == sample)) {
				return null;
			}
			// Construction errors that MakeGenericType reports as ArgumentException also give
			// null.
			try {
				return sample.MakeGenericType(innerType);
			}
			catch (ArgumentException) {
				return null;
			}
		}

		/// <summary>
		/// 指定の型が指定のジェネリクスパラメータに適当か判定します。
		/// </summary>
		/// <param name="candidate">型</param>
		/// <param name="genericParameter">ジェネリクスパラメータ</param>
		/// <returns>適当であればtrue</returns>
		internal static bool IsMatchedGenerics(this Type candidate, Type genericParameter)
		{
			// Tests candidate against each constraint declared on genericParameter, in order:
			// new() (value types always pass), class (classes and interfaces pass), struct, and
			// then the type constraints.
			if (genericParameter.GenericParameterAttributes.HasFlag(GenericParameterAttributes.DefaultConstructorConstraint)) {
				if (!candidate.HasDefaultConstructor() && !candidate.IsValueType) {
					return false;
				}
			}
			if (genericParameter.GenericParameterAttributes.HasFlag(GenericParameterAttributes.ReferenceTypeConstraint)) {
				if (!candidate.IsClass && !candidate.IsInterface) {
					return false;
				}
			}
			if (genericParameter.GenericParameterAttributes.HasFlag(GenericParameterAttributes.NotNullableValueTypeConstraint)) {
				if (!candidate.IsValueType) {
					return false;
				}
			}
			// Type constraints already found in the candidate's own inheritance chain are
			// satisfied directly; only the remaining ones need the generic comparison below.
			var constraints = genericParameter.GetGenericParameterConstraints().Where(constraint => Inherits(candidate, constraint) == false).ToArray();
			if (constraints.Length > 0) {
				// Distinct is needed because InheritTypes repeats interfaces that several levels
				// of the chain implement.
				var inherit_case = InheritTypes(candidate).Where(t => t.IsGenericType).Distinct().ToArray();
				foreach (var constraint in constraints) {
					if (constraint.IsGenericType == false) {
						return false;
					}
					var g_args = constraint.GetGenericArguments();
					var g_def = constraint.ToGenericTypeDefinition();
					// A remaining constraint must be a constructed generic. Some generic base or
					// interface of the candidate must share its definition, with argument pairs
					// matching recursively. A pair holding the candidate against the parameter
					// itself counts as matched, so T : IComparable<T> accepts int through
					// IComparable<int>.
					if (inherit_case.Where(candidate_inherit => candidate_inherit.ToGenericTypeDefinition() == g_def).Select(candidate_inherit => candidate_inherit.GetGenericArguments())
						.Any(c_args => c_args.Zip(g_args, (c_arg, g_arg) => c_arg == candidate && g_arg == genericParameter || c_arg.IsMatchedGenerics(g_arg)).All()) == false) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// メソッドのジェネリクス型を取得します。
		/// </summary>
		/// <param name="sample">ジェネリクスメソッド</param>
		/// <param name="innerType">ジェネリクスが参照する型の配列</param>
		/// <returns>指定のジェネリクスメソッド</returns>
		public static MethodInfo ChangeGenerics(this MethodInfo sample, params Type[] innerType)
		{
			Checker.NotNull(sample);
			Checker.ArgumentNotNull(innerType);
			
			// A closed generic method is reduced to its definition first, so it can be re-closed
			// with new arguments.
			if (sample.IsGenericMethod && !sample.IsGenericMethodDefinition) {
				sample = sample.GetGenericMethodDefinition();
			}
			if (!sample.IsGenericMethod) {
				return innerType.Length == 0 ? sample : null;
			}
			var origin = sample.GetGenericArguments();
			if (origin.Length != innerType.Length) {
				return null;
			}
			// As for types, a null entry keeps the original parameter and is written back into
			// innerType. A constraint failure or an ArgumentException from MakeGenericMethod gives
			// null.
			for (int i = 0; i < innerType.Length; i++) {
				innerType[i] = innerType[i] ?? origin[i];
				if (!(innerType[i].IsMatchedGenerics(origin[i]))) {
					return null;
				}
			}
			try {
				return sample.MakeGenericMethod(innerType);
			}
			catch (ArgumentException) {
				return null;
			}
		}

		/// <summary>
		/// Returns the open definition of a constructed generic type, and any other type unchanged.
		/// </summary>
		internal static Type ToGenericTypeDefinition(this Type type)
		{
			var result = type.IsGenericType && !type.IsGenericTypeDefinition ? type.GetGenericTypeDefinition() : type;
			return result;
		}

		private static MethodInfo ToGenericMethodDefinition(this MethodInfo method)
		{
			var result = method.IsGenericMethod && !method.IsGenericMethodDefinition ? method.GetGenericMethodDefinition() : method;
			return result;
		}

		/// <summary>
		/// Opens a type in context. A nested type is re-found inside the open form of its declaring
		/// type. A method generic parameter is mapped, by position, to the parameter of the open
		/// declaring method.
		/// </summary>
		private static Type ToGenericDeclaryDefinition(this Type type)
		{
			if (type.DeclaringType == null) {
				return (type.IsGenericParameter ? type.DeclaringMethod : null).Cash().IfIs<MethodInfo, Type>(method => type.ChangeDeclaringMethod(method.ToGenericDeclaryDefinition()), type).ToGenericTypeDefinition();
			}
			return type.ChangeDeclaringType(type.DeclaringType.ToGenericDeclaryDefinition());
		}

		/// <summary>
		/// Open form of a method: its own generic definition, re-found in the open form of its
		/// declaring type.
		/// </summary>
		private static MethodInfo ToGenericDeclaryDefinition(this MethodInfo method)
		{
			if (method.DeclaringType == null) {
				return method.ToGenericMethodDefinition();
			}
			return method.ToGenericMethodDefinition().ChangeDeclaringType(method.DeclaringType.ToGenericDeclaryDefinition());
		}

		/// <summary>
		/// For non-method members only the declaring type is opened; the member is then re-found
		/// there by ChangeDeclaringType.
		/// </summary>
		private static T ToDeclaryDefinition<T>(this T member)
			where T : MemberInfo
		{
			if (member.DeclaringType == null) {
				return member;
			}
			return member.ChangeDeclaringType(member.DeclaringType.ToGenericDeclaryDefinition());
		}

		/// <summary>
		/// Lists the generic arguments that parameterize a type. A generic type reports them
		/// directly, which for a type nested in a generic class includes the outer arguments. A
		/// non-generic nested type takes its declaring type's list.
		/// </summary>
		private static IList<Type> GetGenericAllArguments(this Type type)
		{
			if (!type.IsGenericType) {
				return Type.EmptyTypes.ConcatAsList(type.DeclaringType != null ? type.DeclaringType.GetGenericAllArguments() : Type.EmptyTypes);
			}
			return type.GetGenericArguments();
		}

		/// <summary>
		/// Method arguments come first, then those of the declaring type;
		/// ChangeGenericsAll(MethodInfo) splits the flat list in the same order.
		/// </summary>
		private static IList<Type> GetGenericAllArguments(this MethodInfo method)
		{
			if (!method.IsGenericMethod) {
				return Type.EmptyTypes.ConcatAsList(method.DeclaringType.Cash().IfNotNull(dec => dec.GetGenericAllArguments(), (IList<Type>)Type.EmptyTypes));
			}
			return method.GetGenericArguments().ConcatAsList(method.DeclaringType.Cash().IfNotNull(dec => dec.GetGenericAllArguments(), (IList<Type>)Type.EmptyTypes));
		}

		/// <summary>
		/// Only the declaring type's arguments, for members that have no generic arguments of their
		/// own.
		/// </summary>
		private static IList<Type> GetGenericAllArgumentsDeclary<T>(this T member)
			where T : MemberInfo
		{
			return member.DeclaringType.Cash().IfNotNull(dec => dec.GetGenericAllArguments(), (IList<Type>)Type.EmptyTypes);
		}

		/// <summary>
		/// Rebuilds a type from a flat argument list. A generic type takes as many arguments as it
		/// reports from the front of the list, and its declaring type is rebuilt from the rest. A
		/// non-generic nested type passes the whole list to its declaring type.
		/// </summary>
		private static Type ChangeGenericsAll(this Type type, IList<Type> argumentsAll)
		{
			if (type.DeclaringType == null) {
				if (!type.IsGenericType) {
					return type;
				}
				return type.ChangeGenerics(argumentsAll.ToArrayCast<Type>());
			}
			if (!type.IsGenericType) {
				return type.ChangeDeclaringType(type.DeclaringType.ChangeGenericsAll(argumentsAll));
			}
			return type.GetGenericArguments().Count().Cash().Convert(count =>
				type.ChangeDeclaringType(type.DeclaringType.ChangeGenericsAll(argumentsAll.SkipAsList(count))).ChangeGenerics(argumentsAll.TakeAsList(count).ToArrayCast<Type>())
			);
		}

		/// <summary>
		/// The method's own generic arguments are taken from the front and the rest rebuild the
		/// declaring type. E.g., [int, string] for a method &lt;T&gt; in a class &lt;U&gt; gives T
		/// = int and U = string.
		/// </summary>
		private static MethodInfo ChangeGenericsAll(this MethodInfo method, IList<Type> argumentsAll)
		{
			if (method.DeclaringType == null) {
				if (!method.IsGenericMethod) {
					return method;
				}
				return method.ChangeGenerics(argumentsAll.ToArrayCast<Type>());
			}
			if (!method.IsGenericMethod) {
				return method.ChangeDeclaringType(method.DeclaringType.ChangeGenericsAll(argumentsAll));
			}
			return method.GetGenericArguments().Count().Cash().Convert(count =>
				method.ChangeDeclaringType(method.DeclaringType.ChangeGenericsAll(argumentsAll.SkipAsList(count))).ChangeGenerics(argumentsAll.TakeAsList(count).ToArrayCast<Type>())
			);
		}

		/// <summary>
		/// For fields, properties and constructors only the declaring type carries generic
		/// arguments, so the whole list rebuilds it and the member is re-found there.
		/// </summary>
		private static T ChangeGenericsAllDeclary<T>(this T member, IList<Type> argumentsAll)
			where T : MemberInfo
		{
			if (member.DeclaringType == null) {
				return member;
			}
			return member.ChangeDeclaringType(member.DeclaringType.ChangeGenericsAll(argumentsAll));
		}

		/// <summary>
		/// メンバーを定義する型のジェネリクス引数を変更したメンバーを取得します。
		/// </summary>
		/// <param name="sample">メンバー</param>
		/// <param name="innerType">ジェネリクスが参照する型の配列</param>
		/// <returns>変更されたメンバー、存在しない場合null</returns>
		public static T ChangeDeclaringGenerics<T>(this T sample, params Type[] innerType)
			where T : MemberInfo
		{
			// The member is re-found in the declaring type closed over innerType. If the type
			// cannot be closed that way, or no counterpart is found, default(T) is returned.
			if (sample != null && sample.DeclaringType != null) {
				return sample.DeclaringType.ChangeGenerics(innerType).Cash().IfNotNull(new_type => sample.ChangeDeclaringType(new_type), default(T));
			}
			// A member without a declaring type has no such generics, so it is returned only when
			// no arguments were requested.
			if (innerType.Length != 0) {
				return default(T);
			}
			return sample;
		}

		private static T ChangeDeclaringType<T>(this T sample, Type declaringType)
			where T : MemberInfo
		{
			// Dispatches to the lookup for the member's kind; a Type or any other member kind has
			// no case here and yields the null given as the default.
			var result = (T)sample.Cash().TypeSwitch((MemberInfo)null)
				.Case<MethodInfo>(member => member.ChangeDeclaringType(declaringType))
				.Case<ConstructorInfo>(member => member.ChangeDeclaringType(declaringType))
				.Case<PropertyInfo>(member => member.ChangeDeclaringType(declaringType))
				.Case<EventInfo>(member => member.ChangeDeclaringType(declaringType))
				.Case<FieldInfo>(member => member.ChangeDeclaringType(declaringType))
			.Result;
			return result;
		}

		private static Type ChangeDeclaringType(this Type sample, Type declaringType)
		{
			// ~BindingFlags.DeclaredOnly sets every other binding flag, so public, non-public,
			// static, instance and inherited members are all searched.
			var method_names = sample.GetMethods(~BindingFlags.DeclaredOnly).Select(method => method.Name);
			// Nested types with the same name compete. The one sharing the most method names with
			// sample is kept; if no nested type has that name, the result is null.
			var result = declaringType.GetNestedTypes(~BindingFlags.DeclaredOnly)
				.Where(type => type.Name == sample.Name)
				.MaxBy(type => type.GetMethods().Count(method => method_names.Contains(method.Name)))
				.FirstOrDefault();
			return result;
		}

		private static Type ChangeDeclaringMethod(this Type genericParameter, MethodInfo declaringMethod)
		{
			// Maps a method generic parameter to the argument at the same position of another
			// instance of the method: the second parameter of an open method becomes the second
			// argument of declaringMethod.
			var result = declaringMethod.GetGenericArguments()[genericParameter.GenericParameterPosition];
			return result;
		}

		private static MethodInfo ChangeDeclaringType(this MethodInfo sample, Type declaringType)
		{
			// Finds sample's counterpart among declaringType's methods: same name, attributes,
			// parameter count, voidness and genericity, with generic candidates closed over
			// sample's arguments. Each candidate scores one point per parameter for matching type,
			// attributes and name, plus one for the same return type, so an exact two-parameter
			// match scores 7. MaxBy keeps the best, and the first of those is returned, or null.
			var result = declaringType.GetMethods(~BindingFlags.DeclaredOnly)
				.Select(method => method.GetBaseDefinition())
				.Where(method => method != null)
				.Where(method => method.Name == sample.Name && method.Attributes == sample.Attributes && method.GetParameters().Length == sample.GetParameters().Length
					&& (method.ReturnType == typeof(void)) == (sample.ReturnType == typeof(void)) && method.IsGenericMethod == sample.IsGenericMethod)
				.Select(method => method.IsGenericMethod ? method.ChangeGenerics(sample.GetGenericArguments()) : method)
				.Where(method => method != null)
				.MaxBy(method => method.GetParameters().Zip(sample.GetParameters(), (x, y) => (x.ParameterType == y.ParameterType ? 1 : 0) + (x.Attributes == y.Attributes ? 1 : 0) + (x.Name == y.Name ? 1 : 0)).Sum()
					+ (method.ReturnType == sample.ReturnType ? 1 : 0))
				.FirstOrDefault();
			return result;
		}

		private static ConstructorInfo ChangeDeclaringType(this ConstructorInfo sample, Type declaringType)
		{
			// Constructors are matched by attributes and parameter count, then scored one point
			// per parameter when type and attributes both match, plus one when the names match.
			var result = declaringType.GetConstructors(~BindingFlags.DeclaredOnly)
				.Where(ctor => ctor.Attributes == sample.Attributes && ctor.GetParameters().Length == sample.GetParameters().Length)
				.MaxBy(ctor => ctor.GetParameters().Zip(sample.GetParameters(), (x, y) => (x.ParameterType == y.ParameterType && x.Attributes == y.Attributes ? 1 : 0) + (x.Name == y.Name ? 1 : 0)).Sum())
				.FirstOrDefault();
			return result;
		}

		private static PropertyInfo ChangeDeclaringType(this PropertyInfo sample, Type declaringType)
		{
			// Properties need the same name, attributes and index count. They score one point per
			// index parameter with the same type and attributes, plus one for the same property
			// type.
			var result = declaringType.GetProperties(~BindingFlags.DeclaredOnly)
				.Where(property => property.Name == sample.Name && property.Attributes == sample.Attributes && property.GetIndexParameters().Length == sample.GetIndexParameters().Length)
				.MaxBy(property => property.GetIndexParameters().Zip(sample.GetIndexParameters(), (x, y) => x.ParameterType == y.ParameterType && x.Attributes == y.Attributes ? 1 : 0).Sum()
					+ (property.PropertyType == sample.PropertyType ? 1 : 0))
				.FirstOrDefault();
			return result;
		}

		private static EventInfo ChangeDeclaringType(this EventInfo sample, Type declaringType)
		{
			// Same-named events can come from several levels of the hierarchy; the score prefers
			// the one with an identical handler type.
			var result = declaringType.GetEvents(~BindingFlags.DeclaredOnly)
				.Where(evnt => evnt.Name == sample.Name && evnt.Attributes == sample.Attributes)
				.MaxBy(evnt => evnt.EventHandlerType == sample.EventHandlerType ? 1 : 0)
				.FirstOrDefault();
			return result;
		}

		private static FieldInfo ChangeDeclaringType(this FieldInfo sample, Type declaringType)
		{
			// Same-named fields from several hierarchy levels compete; the score prefers one with
			// an identical field type.
			var result = declaringType.GetFields(~BindingFlags.DeclaredOnly)
				.Where(fld => fld.Name == sample.Name && fld.Attributes == sample.Attributes)
				.MaxBy(fld => fld.FieldType == sample.FieldType ? 1 : 0)
				.FirstOrDefault();
			return result;
		}

		/// <summary>
		/// メンバーの型情報を変更したメンバーを取得します。
		/// </summary>
		/// <param name="origine">メンバー</param>
		/// <param name="declaring">メンバーを定義する型</param>
		/// <param name="returns">メンバーの戻り値の型</param>
		/// <param name="parameters">メンバーのパラメータの型</param>
		/// <returns>変更されたメンバー、存在しない場合null</returns>
		public static T ChangeMemberType<T>(this T origine, Type declaring, Type returns, params Type[] parameters)
			where T : MemberInfo
		{
			// Routes to the ChangeType overload for the member's kind. Constructors ignore
			// returns, fields ignore parameters, and an event has no case here.
			var result = (T)origine.Cash().TypeSwitch((MemberInfo)null)
				.Case<MethodInfo>(member => member.ChangeType(declaring, returns, parameters))
				.Case<ConstructorInfo>(member => member.ChangeType(declaring, parameters))
				.Case<PropertyInfo>(member => member.ChangeType(declaring, returns, parameters))
				.Case<FieldInfo>(member => member.ChangeType(declaring, returns))
			.Result;
			return result;
		}

		internal static Type[] GetParameterTypes(this MemberInfo origine)
		{
			// Parameter types of methods and constructors, and the index parameter types of
			// properties.
			var result = origine.Cash().TypeSwitch()
				.Case<MethodInfo, ParameterInfo[]>(member => member.GetParameters())
				.Case<ConstructorInfo>(member => member.GetParameters())
				.Case<PropertyInfo>(member => member.GetIndexParameters())
			.Result.Select(param => param.ParameterType).ToArray();
			return result;
		}

		/// <summary>
		/// メソッドの型情報を変更したメソッドを取得します。
		/// </summary>
		/// <param name="origine">メソッド</param>
		/// <param name="declaring">メソッドを定義する型</param>
		/// <param name="returns">メソッドの戻り値の型</param>
		/// <param name="parameters">メソッドのパラメータの型</param>
		/// <returns>変更されたメソッド、存在しない場合null</returns>
		public static MethodInfo ChangeType(this MethodInfo origine, Type declaring, Type returns, params Type[] parameters)
		{
			// Method generics come from both the method and its declaring type, so requested types
			// can bind any of them.
			var result = origine.ChangeType<MethodInfo>(declaring, returns, parameters,
				ToGenericDeclaryDefinition,
				GetGenericAllArguments,
				method => method.GetParameters().SelectAsList(param => param.ParameterType),
				method => method.ReturnType,
				ChangeGenericsAll);
			return result;
		}

		/// <summary>
		/// プロパティの型情報を変更したプロパティを取得します。
		/// </summary>
		/// <param name="origine">プロパティ</param>
		/// <param name="declaring">プロパティを定義する型</param>
		/// <param name="returns">プロパティの型</param>
		/// <param name="parameters">プロパティのインデックスパラメータの型</param>
		/// <returns>変更されたプロパティ、存在しない場合null</returns>
		public static PropertyInfo ChangeType(this PropertyInfo origine, Type declaring, Type returns, params Type[] parameters)
		{
			// Properties, constructors and fields have no generic arguments of their own; only the
			// declaring type's arguments are inferred.
			var result = origine.ChangeType<PropertyInfo>(declaring, returns, parameters,
				ToDeclaryDefinition<PropertyInfo>,
				GetGenericAllArgumentsDeclary<PropertyInfo>,
				prop => prop.GetIndexParameters().SelectAsList(param => param.ParameterType),
				prop => prop.PropertyType,
				ChangeGenericsAllDeclary<PropertyInfo>);
			return result;
		}

		/// <summary>
		/// コンストラクタの型情報を変更したコンストラクタを取得します。
		/// </summary>
		/// <param name="origine">コンストラクタ</param>
		/// <param name="declaring">コンストラクタを定義する型</param>
		/// <param name="parameters">コンストラクタのパラメータの型</param>
		/// <returns>変更されたコンストラクタ、存在しない場合null</returns>
		public static ConstructorInfo ChangeType(this ConstructorInfo origine, Type declaring, params Type[] parameters)
		{
			// A constructor's "return type" is its declaring type, so declaring doubles as the
			// requested result and constrains the declaring type's arguments.
			var result = origine.ChangeType<ConstructorInfo>(declaring, declaring, parameters,
				ToDeclaryDefinition<ConstructorInfo>,
				GetGenericAllArgumentsDeclary<ConstructorInfo>,
				ctor => ctor.GetParameters().SelectAsList(param => param.ParameterType),
				ctor => ctor.DeclaringType,
				ChangeGenericsAllDeclary<ConstructorInfo>);
			return result;
		}

		/// <summary>
		/// フィールドの型情報を変更したフィールドを取得します。
		/// </summary>
		/// <param name="origine">フィールド</param>
		/// <param name="declaring">フィールドを定義する型</param>
		/// <param name="returns">フィールドの型</param>
		/// <returns>変更されたフィールド、存在しない場合null</returns>
		public static FieldInfo ChangeType(this FieldInfo origine, Type declaring, Type returns)
		{
			// Fields have no parameters, so only the field type constrains the declaring type's
			// arguments.
			var result = origine.ChangeType<FieldInfo>(declaring, returns, Type.EmptyTypes,
				ToDeclaryDefinition<FieldInfo>,
				GetGenericAllArgumentsDeclary<FieldInfo>,
				fld => Type.EmptyTypes,
				fld => fld.FieldType,
				ChangeGenericsAllDeclary<FieldInfo>);
			return result;
		}

		/// <summary>
		/// Common driver for the ChangeType overloads. When no declaring type was requested and an
		/// instance member cannot be rebound, the core is retried with declaring types from the
		/// inheritance chains of the types paired at positions where the requested and current
		/// types differ and the original declaring type is involved. The result of the first such
		/// attempt is returned, which can itself be null.
		/// </summary>
		private static T ChangeType<T>(this T origine, Type declaring, Type returns, Type[] parameters,
			Func<T, T> toGenericDeclaryDefinition, Func<T, IList<Type>> getGenericAllArguments, Func<T, IList<Type>> getParameterTypes,
			Func<T, Type> getReturnType, Func<T, IList<Type>, T> changeGenericsAll)
			where T : MemberInfo
		{
			Checker.NotNull(origine, 2, null);

			var parameterTypes = getParameterTypes(origine);
			// A null array means "no requirement" for every position and becomes one null entry
			// per parameter; any other array must have exactly one entry per parameter.
			parameters = parameters ?? TypeInference.Null<Type>().Repeat(parameterTypes.Count).ToArray();
			Checker.ArgumentTrue(parameters.Length == parameterTypes.Count);

			var result = ChangeTypeCore(origine, declaring, returns, parameters, toGenericDeclaryDefinition, getGenericAllArguments, getParameterTypes, getReturnType, changeGenericsAll);
			if (result == null && declaring == null && !origine.IsStatic()) {
				result = parameters.ConcatItem(returns).ZipKey(parameterTypes.ConcatItem(getReturnType(origine)))
					.Where(pair => pair.Key != pair.Value && pair.Key == origine.DeclaringType)
					.SelectValue()
					.SelectMany(cand => cand.InheritTypes())
					.Select(cand => ChangeTypeCore(origine, cand, returns, parameters, toGenericDeclaryDefinition, getGenericAllArguments, getParameterTypes, getReturnType, changeGenericsAll))
					.FirstOrDefault();
			}
			return result;
		}

		private static T ChangeTypeCore<T>(this T origine, Type declaring, Type returns, Type[] parameters,
			Func<T, T> toGenericDeclaryDefinition, Func<T, IList<Type>> getGenericAllArguments, Func<T, IList<Type>> getParameterTypes,
			Func<T, Type> getReturnType, Func<T, IList<Type>, T> changeGenericsAll)
			where T : MemberInfo
		{
			if (declaring != null) {
				origine = origine.ChangeDeclaringType(declaring);
				if (origine == null) {
					return default(T);
				}
			}
			// Inference runs on the open form, with a dictionary that maps each generic parameter
			// to null (unbound).
			var def = toGenericDeclaryDefinition(origine);
			IDictionary<Type, Type> generics = getGenericAllArguments(def).ZipValue(param => (Type)null).ToDictionary(null);

			// Requested parameter types are unified contravariantly and the return type
			// covariantly, both allowing value conversions. Null entries are skipped, and once a
			// step returns null the dictionary stays null. E.g., List<string>.Add with parameters
			// {int}: the open Add(T) binds T to int, and the method is rebuilt as List<int>.Add.
			var changed = parameters.ZipKey(getParameterTypes(def))
				.Where(pair => pair.Value != null)
				.Aggregate(generics, (gene, pair) => gene == null ? null : gene.ChangeGenericArguments(pair.Key, pair.Value, ParameterIn.ValueConvertible(true)))
				.Cash().IfNotNull(gene => returns == null ? gene : gene.ChangeGenericArguments(getReturnType(def), returns, ParameterOut.ValueConvertible(true)), (IDictionary<Type, Type>)null);
			// An unbound parameter keeps the current member's argument, so a request that fixes
			// only some positions leaves the others as they were.
			var result = changed.Cash().IfNotNull(gene => changeGenericsAll(origine, gene.Values.Zip(getGenericAllArguments(origine), (bound, current) => bound ?? current).ToArrayCast<Type>()), default(T));
			return result;
		}

		/// <summary>
		/// Unifies a declared type with a requested type under a direction. A closed declared type
		/// only needs to be castable. A type with open parameters is matched against destinate's
		/// bases and interfaces of the same definition, argument by argument, with the direction
		/// adjusted per parameter variance. A generic parameter must be a dictionary key and accept
		/// destinate; unbound, it is bound, and bound, it stays if castable.
		/// </summary>
		private static IDictionary<Type, Type> ChangeGenericArguments(this IDictionary<Type, Type> generics, Type origine, Type destinate, GenericParameterAttributes constraint)
		{
			if (!origine.IsGenericParameter) {
				if (!origine.ContainsGenericParameters) {
					return origine.IsCastable(destinate, constraint) ? generics : null;
				}
				var matched = destinate.InheritTypes()
					.Where(cand => origine.IsGenericType && cand.IsGenericType && origine.GetGenericTypeDefinition() == cand.GetGenericTypeDefinition())
					.Select(cand => cand.GetGenericArguments().ZipKey(origine.GetGenericArguments())
						.Aggregate(generics, (changed_generics, pair) => changed_generics == null ? null : changed_generics.ChangeGenericArguments(pair.Key, pair.Value, constraint.ForGenericConstraint(pair.Key))))
					.FirstOrDefault();
				return matched;
			}
			if (!generics.ContainsKey(origine) || !destinate.IsMatchedGenerics(origine)) {
				return null;
			}
			if (generics[origine] != null) {
				if (generics[origine].IsCastable(destinate, constraint)) {
					return generics;
				}
				if (!constraint.ConstraintIn()) {
					return null;
				}
				// Only the contravariant direction may widen an existing binding, to its first
				// base or interface that accepts destinate. E.g., T bound to string and then
				// required to accept object: string itself is skipped, its interfaces do not
				// accept object, and object does, so T becomes object.
				var result = generics[origine].InheritTypes().Skip(1)
					.Where(type => type.IsCastable(destinate, constraint))
					.Select(type => generics.ChangeElementAt(origine, type))
					.FirstOrDefault();
				return result;
			}
			return generics.ChangeElementAt(origine, destinate);
		}

		internal static bool IsCastable(this Type origine, Type destinate, GenericParameterAttributes constraint)
		{
			// origine accepts destinate when they are equal, in the In direction when destinate
			// casts down to origine, and in the Out direction when origine casts down to
			// destinate. Value conversions count only when all mask bits are set.
			var result = origine == destinate
				|| constraint.ConstraintIn() && destinate.IsDownCastableTo(origine, constraint.ValueConvertible())
				|| constraint.ConstraintOut() && origine.IsDownCastableTo(destinate, constraint.ValueConvertible());
			return result;
		}

		private static bool ConstraintIn(this GenericParameterAttributes attribute)
		{
			var result = (attribute & GenericParameterAttributes.Contravariant) != 0;
			return result;
		}

		private static bool ConstraintOut(this GenericParameterAttributes attribute)
		{
			var result = (attribute & GenericParameterAttributes.Covariant) != 0;
			return result;
		}

		/// <summary>
		/// True only when every bit of the mask is present, as set by ValueConvertible(attribute,
		/// true).
		/// </summary>
		private static bool ValueConvertible(this GenericParameterAttributes attribute)
		{
			var result = (attribute & AllowValueConvert) == AllowValueConvert;
			return result;
		}

		private static GenericParameterAttributes ValueConvertible(this GenericParameterAttributes attribute, bool allowValueConvert)
		{
			// Clears the mask bits and sets them all again when allowed; the variance bits outside
			// the mask are kept.
			var result = (attribute & ~AllowValueConvert) | (allowValueConvert ? AllowValueConvert : GenericParameterAttributes.None);
			return result;
		}

		/// <summary>
		/// Direction for a nested generic argument. A contravariant parameter swaps In and Out, a
		/// covariant one keeps them, and an invariant parameter or a non-parameter gets None, which
		/// IsCastable treats as exact equality. Value-conversion bits are never carried over, so
		/// nested arguments must match without numeric widening; e.g., Action&lt;in T&gt; under In
		/// requires its argument in the Out direction.
		/// </summary>
		private static GenericParameterAttributes ForGenericConstraint(this GenericParameterAttributes attribute, Type genericsType)
		{
			if (genericsType.IsGenericParameter && genericsType.GenericParameterAttributes.ConstraintIn()) {
				return (attribute.ConstraintIn() ? GenericParameterAttributes.Covariant : GenericParameterAttributes.None)
					| (attribute.ConstraintOut() ? GenericParameterAttributes.Contravariant : GenericParameterAttributes.None);
			}
			if (genericsType.IsGenericParameter && genericsType.GenericParameterAttributes.ConstraintOut()) {
				return (attribute.ConstraintIn() ? GenericParameterAttributes.Contravariant : GenericParameterAttributes.None)
					| (attribute.ConstraintOut() ? GenericParameterAttributes.Covariant : GenericParameterAttributes.None);
			}
			return GenericParameterAttributes.None;
		}

		/// <summary>
		/// Hides object.Equals from IntelliSense for this static class and forwards to it
		/// unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static new bool Equals(object objA, object objB)
		{
			var result = object.Equals(objA, objB);
			return result;
		}

		/// <summary>
		/// Likewise hidden, and forwards to object.ReferenceEquals.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static new bool ReferenceEquals(object objA, object objB)
		{
			var result = object.ReferenceEquals(objA, objB);
			return result;
		}

		/// <summary>
		/// 型がアセンブリに属さない型を含むか判定します。
		/// </summary>
		/// <param name="type">型</param>
		/// <returns>アセンブリに属さない型を含むならtrue</returns>
		public static bool IsUnknown(this Type type)
		{
			// A type with no assembly, or a constructed generic with such a type anywhere among
			// its arguments, counts as unknown; SafeGetInterfaces then avoids calling
			// GetInterfaces on it directly.
			if (type.Assembly == null) {
				return true;
			}
			var result = type.IsGenericType && type.GetGenericArguments().Any(arg => arg.IsUnknown());
			return result;
		}
		#endregion

		#region メンバー定義
		/// <summary>
		/// メソッドパラメータとしての型情報を生成します。
		/// </summary>
		/// <param name="type">メソッドの戻り値の型</param>
		/// <param name="name">メソッドのパラメータ名</param>
		/// <remarks>コード生成用の支援型である為、ModuleInfoのリスト生成のサポートはありません</remarks>
		/// <returns>ParameterInfo型のオブジェクト</returns>
		public static ParameterInfo ToParameter(this Type type, string name)
		{
			return new ClrCodeParameter(type, name);
		}

		/// <summary>
		/// コンストラクタパラメータとしての型情報を生成します。
		/// </summary>
		/// <param name="type">コンストラクタの戻り値の型</param>
		/// <param name="name">コンストラクタのパラメータ名</param>
		/// <param name="defaultValue">コンストラクタパラメータのデフォルト引数</param>
		/// <remarks>コード生成用の支援型である為、ModuleInfoのリスト生成のサポートはありません</remarks>
		/// <returns>ParameterInfo型のオブジェクト</returns>
		public static ParameterInfo ToParameter(this Type type, string name, object defaultValue)
		{
			return new ClrCodeParameter(type, name, defaultValue);
		}

		/// <summary>
		/// コンストラクタ情報を新規登録します。
		/// </summary>
		/// <param name="declaring">コンストラクタを定義する型</param>
		/// <param name="options">コンストラクタの属性</param>
		/// <param name="parameters">コンストラクタのパラメータ</param>
		/// <remarks>コード生成専用のメソッドですので、ModuleInfoのリスト生成のサポートはありません</remarks>
		/// <returns>ConstructorInfo型のオブジェクト</returns>
		public static ConstructorInfo DefineConstructor(this Type declaring, MethodAttributes options, params ParameterInfo[] parameters)
		{
			return new ClrCodeConstructor(declaring, options, parameters ?? TypeInference.ToEmpty(parameters));
		}

		/// <summary>
		/// メソッド情報を新規登録します。
		/// </summary>
		/// <param name="declaring">メソッドを定義する型</param>
		/// <param name="name">メソッドの名前</param>
		/// <param name="options">メソッドの属性</param>
		/// <param name="return">メソッドの戻り値の型</param>
		/// <param name="parameters">メソッドのパラメータ</param>
		/// <remarks>コード生成専用のメソッドですので、ModuleInfoのリスト生成のサポートはありません</remarks>
		/// <returns>MethodInfo型のオブジェクト</returns>
		public static MethodInfo DefineMethod(this Type declaring, string name, MethodAttributes options, Type @return = null, params ParameterInfo[] parameters)
		{
			// Non-generic overload: forwards with an empty generic argument list.
			var result = declaring.DefineMethod(name, options, Enumerable.Empty<Type>(), @return, parameters);
			return result;
		}

		/// <summary>
		/// メソッド情報を新規登録します。
		/// </summary>
		/// <param name="declaring">メソッドを定義する型</param>
		/// <param name="name">メソッドの名前</param>
		/// <param name="options">メソッドの属性</param>
		/// <param name="generics">メソッドのジェネリクス引数</param>
		/// <param name="return">メソッドの戻り値の型</param>
		/// <param name="parameters">メソッドのパラメータ</param>
		/// <remarks>コード生成専用のメソッドですので、ModuleInfoのリスト生成のサポートはありません</remarks>
		/// <returns>MethodInfo型のオブジェクト</returns>
		public static MethodInfo DefineMethod(this Type declaring, string name, MethodAttributes options, IEnumerable<Type> generics, Type @return = null, params ParameterInfo[] parameters)
		{
			// A null return type becomes void, so methods defined without one are void methods.
			return new ClrCodeMethod(declaring, name, options, generics, @return ?? typeof(void), parameters ?? TypeInference.ToEmpty(parameters));
		}

		/// <summary>
		/// プロパティ情報を新規登録します。
		/// </summary>
		/// <param name="declaring">フィールドを定義する型</param>
		/// <param name="name">フィールドの名前</param>
		/// <param name="type">フィールドの型</param>
		/// <param name="setter">セッターを取得するかどうか</param>
		/// <param name="options">フィールドの属性</param>
		/// <remarks>コード生成専用のフィールドですので、ModuleInfoのリスト生成のサポートはありません</remarks>
		/// <returns>PropertyInfo型のオブジェクト</returns>
		public static PropertyInfo DefineProperty(this Type declaring, string name, Type type, MethodAttributes options = MethodAttributes.Public, bool setter = default(bool))
		{
			return new ClrCodeProperty(declaring, name, options, type, setter);
		}

		/// <summary>
		/// イベント情報を新規登録します。
		/// </summary>
		/// <param name="declaring">フィールドを定義する型</param>
		/// <param name="name">フィールドの名前</param>
		/// <param name="type">フィールドの型</param>
		/// <param name="options">フィールドの属性</param>
		/// <remarks>コード生成専用のフィールドですので、ModuleInfoのリスト生成のサポートはありません</remarks>
		/// <returns>EventInfo型のオブジェクト</returns>
		public static EventInfo DefineEvent(this Type declaring, string name, Type type, MethodAttributes options = MethodAttributes.Public)
		{
			return new ClrCodeEvent(declaring, name, options, type);
		}

		/// <summary>
		/// フィールド情報を新規登録します。
		/// </summary>
		/// <param name="declaring">フィールドを定義する型</param>
		/// <param name="name">フィールドの名前</param>
		/// <param name="type">フィールドの型</param>
		/// <param name="options">フィールドの属性</param>
		/// <remarks>コード生成専用のフィールドですので、ModuleInfoのリスト生成のサポートはありません</remarks>
		/// <returns>FieldInfo型のオブジェクト</returns>
		public static FieldInfo DefineField(this Type declaring, string name, Type type, FieldAttributes options = FieldAttributes.Private | FieldAttributes.InitOnly)
		{
			return new ClrCodeField(declaring, name, options, type);
		}

		/// <summary>
		/// 型の表現を文字列として取得します。
		/// </summary>
		/// <param name="type">型</param>
		/// <param name="options">オプション</param>
		/// <param name="ignoredNamespaces">文字列に含めないネームスペースの配列</param>
		/// <returns>変換された文字列</returns>
		public static string ToTypeString(this Type type, TypeStringFormats options = TypeStringFormats.None, IEnumerable<string> ignoredNamespaces = null)
		{
			Checker.NotNull(type);
			
			// C# keyword aliases for common built-in types; others, such as sbyte or uint, fall
			// through to their framework names.
			if(type == typeof(void)){ return "void"; }
			if(type == typeof(System.Object)){ return "object"; }
			if(type == typeof(System.String)){ return "string"; }
			if(type == typeof(System.Byte)){ return "byte"; }
			if(type == typeof(System.Char)){ return "char"; }
			if(type == typeof(System.Int16)){ return "short"; }
			if(type == typeof(System.Int32)){ return "int"; }
			if(type == typeof(System.Int64)){ return "long"; }
			if(type == typeof(System.Single)){ return "float"; }
			if(type == typeof(System.Double)){ return "double"; }
			if(type == typeof(System.Decimal)){ return "decimal"; }
			if(type == typeof(System.Boolean)){ return "bool"; }
			
			// Arrays, by-ref and pointer types are formatted from their element type: a
			// two-dimensional int array becomes "int[,]" (rank minus one commas), a by-ref int
			// "ref int", and an int pointer "int*".
			if (type.HasElementType) {
				var retStr = ToTypeString(type.GetElementType(), options, ignoredNamespaces);
				if (type.IsArray) {
					var arrayStr = retStr + "[" + ','.Repeat(type.GetArrayRank() - 1) + "]";
					return arrayStr;
				}
				return type.IsByRef ? "ref " + retStr : retStr + "*";
			}
			
			var typeName = type.Name;
			// The arity suffix is cut from the name, so "List`1" becomes "List".
			int gPos = typeName.LastIndexOf('`');
			if (gPos > 0) {
				typeName = typeName.Substring(0, gPos);
			}
			// Arguments are formatted recursively with the same options, so Dictionary<string,
			// List<int>> becomes "Dictionary<string,List<int>>" and Nullable<int> becomes "int?".
			if (type.IsGenericType) {
				var generics = from t in type.GetGenericArguments() select ToTypeString(t, options, ignoredNamespaces);
				var genericsStr = generics.ToSingleString(",");
				if (typeName == "Nullable") {
					return genericsStr + "?";
				}
				typeName = typeName + "<" + genericsStr + ">";
			}
			// Names beginning with "<>" have that prefix and the word characters after it replaced
			// by "@".
			if(typeName.StartsWith("<>")){
				typeName = typeName.ReplaceByRegexWithoutTags("<>[_0-9a-zA-Z]+", "@");
			}

			string namespaces = "";
			if (!type.IsGenericParameter) {
				// WithDeclaringType or WithNamespace prefixes the immediate declaring type,
				// formatted without options; WithNamespace then prefixes the namespace, so
				// Outer.Inner in Ns gives "Ns.Outer.Inner". Prefixes listed in ignoredNamespaces
				// are left out, and generic parameters never get one.
				if ((options & (TypeStringFormats.WithDeclaringType | TypeStringFormats.WithNamespace)) != 0 && type.DeclaringType != null) {
					string ns = ToTypeString(type.DeclaringType, TypeStringFormats.None);
					if (ignoredNamespaces == null || !ignoredNamespaces.Contains(ns)) {
						namespaces = ns + ".";
					}
				}
				if ((options & TypeStringFormats.WithNamespace) != 0 && type.Namespace != null && type.Namespace.Length > 0) {
					if (ignoredNamespaces == null || !ignoredNamespaces.Contains(type.Namespace)) {
						namespaces = type.Namespace + "." + namespaces;
					}
				}
			}
			return namespaces + typeName;
		}
		#endregion

		#region 継承/キャスト関係
		/// <summary>
		/// 指定の型に変換可能な型の列挙を取得します。
		/// </summary>
		/// <param name="type">型</param>
		/// <returns>変換可能な型</returns>
		public static IEnumerable<Type> GetImplicitTypes(this Type type)
		{
			// Types that convert to type: the sources of its user-defined implicit operators and,
			// when type implements IConvertible, each listed primitive from which an expression
			// conversion to type exists.
			if (type == null) {
				return Type.EmptyTypes;
			}
			var result = type.GetDefinedImplicit();
			if (type.Inherits(typeof(IConvertible))) {
				result = result.Concat(ConvertibleCheckBase().Where(from => IsConvertible(from, type)));
			}
			return result;
		}

		/// <summary>
		/// 指定の型から変換可能な型の列挙を取得します。
		/// </summary>
		/// <param name="type">型</param>
		/// <returns>変換可能な型</returns>
		public static IEnumerable<Type> GetExplicitTypes(this Type type)
		{
			// The reverse direction: targets of explicit operators taking type and, for
			// IConvertible types, each listed primitive that type can be converted to.
			if (type == null) {
				return Type.EmptyTypes;
			}
			var result = type.GetDefinedExplicit();
			if (type.Inherits(typeof(IConvertible))) {
				result = result.Concat(ConvertibleCheckBase().Where(to => IsConvertible(type, to)));
			}
			return result;
		}

		/// <summary>
		/// Expression.Convert throws InvalidOperationException when no conversion exists between
		/// the two types; building the node is the whole test, and nothing is compiled or run.
		/// </summary>
		private static bool IsConvertible(Type from, Type to)
		{
			try {
				if (Expression.Convert(Expression.Parameter(from), to) == null) {
					return false;
				}
			}
			catch (InvalidOperationException) { return false; }
			return true;
		}

		/// <summary>
		/// Operator method names are read from conversions between Regex and RegexFactory written
		/// as lambdas, so they come from real declarations instead of string literals.
		/// </summary>
		static readonly string __implicit_name = ModuleInfo.GetMethod(() => (RegexFactory)(Regex)null).Name;
		static readonly string __explicit_name = ModuleInfo.GetMethod(() => (Regex)default(RegexFactory)).Name;

		internal static IEnumerable<Type> GetDefinedImplicit(this Type type)
		{
			// Implicit operators returning type with a single parameter; the parameter type is the
			// source. Inherited operators are found too, because every binding flag except
			// DeclaredOnly is set.
			var result = type.GetMethods(~BindingFlags.DeclaredOnly).Where(method => method.IsSpecialName && method.Name == __implicit_name && method.ReturnType == type).Select(method => method.GetParameters()).Where(args => args.Length == 1).Select(args => args[0].ParameterType);
			return result;
		}

		internal static IEnumerable<Type> GetDefinedExplicit(this Type type)
		{
			// Explicit operators whose single parameter is type; each return type is a target.
			var result = type.GetMethods(~BindingFlags.DeclaredOnly).Where(method => method.IsSpecialName && method.Name == __explicit_name)
				.Select(method => method.GetParameters().Cash().WithValue(method.ReturnType))
				.Where(pair => pair.Key.Length == 1 && pair.Key[0].ParameterType == type).SelectValue();
			return result;
		}

		/// <summary>
		/// Fixed candidate list for the IConvertible checks; the results follow this order.
		/// </summary>
		private static IEnumerable<Type> ConvertibleCheckBase()
		{
			yield return typeof(decimal);
			yield return typeof(double);
			yield return typeof(float);
			yield return typeof(DateTime);
			yield return typeof(long);
			yield return typeof(int);
			yield return typeof(short);
			yield return typeof(char);
			yield return typeof(byte);
			yield return typeof(bool);
			yield return typeof(sbyte);
			yield return typeof(ushort);
			yield return typeof(uint);
			yield return typeof(ulong);
			yield return typeof(string);
		}
		#endregion

		#region 継承/キャスト関係2
		/// <summary>
		/// デリゲートから公開メソッドを取得します。
		/// </summary>
		/// <param name="operationDelegate">デリゲート</param>
		/// <returns>公開されているメソッド、存在しない場合null</returns>
		internal static MethodInfo GetPublicMethod(this Delegate operationDelegate)
		{
			// Null unless the delegate's method is accessible from outside through its whole
			// declaring chain.
			var result = operationDelegate == null || operationDelegate.Method == null || !operationDelegate.Method.IsPublicAccessLevel() ?
				null : operationDelegate.Method;
			return result;
		}
		#endregion

		#region 型情報文字列表示
		/// <summary>
		/// 継承ツリーをテキストライターに出力します。
		/// </summary>
		/// <param name="writer">テキストライター</param>
		/// <param name="type">型</param>
		/// <param name="options">オプション</param>
		public static void WriteTypeInteritsTree(this TextWriter writer, Type type, TypeStringFormats options = TypeStringFormats.None)
		{
			Checker.NotNull(writer);
			Checker.ArgumentNotNull(type);
			writer.WriteTypeInteritsTreeCore(type, options, true, "");
		}

		private static void WriteTypeInteritsTreeCore(this TextWriter writer, Type type, TypeStringFormats options, bool writeGenerics, string header)
		{
			if (type == null) {
				return;
			}
			writer.WriteLine(header + type.ToTypeString(options));
			header = ' '.Repeat(header.Length);

			if (writeGenerics && type.IsGenericType) {
				foreach (var gene in type.GetGenericArguments().Where(gene => !gene.IsGenericParameter || gene.DeclaringType == type)) {
					writer.WriteTypeInteritsTreeCore(gene, options, false, header + "  ~ ");
				}
			}
			// GetInterfaces includes inherited interfaces, so an interface is repeated under every
			// level of the chain that implements it.
			foreach (var inf in type.SafeGetInterfaces()) {
				writer.WriteTypeInteritsTreeCore(inf, options, writeGenerics, header + "  > ");
			}
			writer.WriteTypeInteritsTreeCore(type.BaseType, options, writeGenerics, header + " => ");
		}

		#endregion

		#region 継承/キャスト関係
		/// <summary>
		/// 指定された型の、サブクラスのシーケンスを取得する。
		/// </summary>
		/// <param name="superType">基礎型</param>
		/// <param name="predicate">フィルター</param>
		/// <returns>指定された型の、サブクラス</returns>
		public static IEnumerable<Type> GetSubclasses(this Type superType, Func<Type, bool> predicate = null)
		{
			Checker.NotNull(superType);
			
			// Assemblies searched: entry and other always, System and PelsaVan only when
			// superType's assembly shares their namespace; superType's own assembly is moved to
			// the front.
			var super_assembly = Assembly.GetAssembly(superType);
			var container_target = CompilerOptions.AssemblyEntry | CompilerOptions.AssemblyOther;
			if (super_assembly.IsSameGroup(typeof(object).Namespace)) {
				container_target |= CompilerOptions.AssemblySystem;
			}
			if (super_assembly.IsSameGroup(typeof(Assert).Namespace)) {
				container_target |= CompilerOptions.AssemblyPelsaVan;
			}

			var asm_list = container_target.GetAssemblies().Except(super_assembly).ConcatInFirst(super_assembly);
			// Only publicly accessible exported types are candidates, and predicate filters them
			// before any generic closing.
			var sub_types = asm_list.SelectMany(asm => asm.GetExportedTypes()).Where(type => type.IsPublicAccessLevel());
			if (predicate != null) {
				sub_types = sub_types.Where(predicate);
			}
			// An open generic candidate cannot equal a closed superType. So each generic candidate
			// is closed over every list ZipCross builds from as many copies of superType's
			// arguments (and their nested arguments) as the candidate has parameters. Closings
			// that violate constraints give null and are dropped.
			if (superType.IsGenericType) {
				var generics = superType.GetGenericArguments().SelectAll(type => type.GetGenericArguments()).ToArray();
				sub_types = sub_types.SelectMany(t => t.IsGenericType ? generics.Cash().Repeat(t.GetGenericArguments().Length).ZipCross().Select(g_list => t.IsGenericType ? t.ChangeGenerics(g_list.ToArray()) : t) : t.Cash().Repeat(1)).Where(t => t != null);
			}
			// Inherits is an identity test along InheritTypes, so superType itself also passes
			// when it is among the candidates.
			var result = sub_types.Where(type => type.Inherits(superType));
			return result;
		}

		/// <summary>
		/// 継承レベルを取得する。
		/// </summary>
		/// <param name="type">型</param>
		/// <returns>継承レベル、存在しない場合は-1</returns>
		public static int InheritanceLevel(this Type type)
		{
			// object is level 0, string 1 and a null type -1; interfaces have no base type, so
			// every interface is level 0.
			var result = type == null ? -1 : type.BaseType.InheritanceLevel() + 1;
			return result;
		}

		/// <summary>
		/// 指定する型から継承されているか判定する。
		/// </summary>
		/// <param name="subType">派生型</param>
		/// <param name="baseType">基礎型</param>
		/// <returns>指定する型から継承されている場合はtrue</returns>
		public static bool Inherits(this Type subType, Type baseType)
		{
			Checker.ArgumentNotNull(baseType);
			// True also when subType equals baseType and for any implemented interface; a null
			// subType gives false, because InheritTypes yields nothing for it.
			var result = subType.InheritTypes().Contains(baseType);
			return result;
		}

		/// <summary>
		/// 派生した型の列挙を取得します。
		/// </summary>
		/// <param name="subType">派生型</param>
		/// <param name="predicate">フィルター</param>
		/// <returns>派生型の列挙</returns>
		public static IEnumerable<Type> GetInheritTypes(this Type subType, Func<Type, bool> predicate = null)
		{
			var result = subType.InheritTypes();
			if (predicate != null) {
				result = result.Where(predicate);
			}
			return result;
		}

		/// <summary>
		/// Yields the type and its interfaces, then the same for each base type up to object. Every
		/// interface is level 0, so the OrderBy keeps GetInterfaces order. Inherited interfaces
		/// appear again at each level, so callers that need a set apply Distinct.
		/// </summary>
		private static IEnumerable<Type> InheritTypes(this Type type)
		{
			while (type != null) {
				yield return type;
				foreach (var inf in type.SafeGetInterfaces().OrderBy(inf => inf.InheritanceLevel())) {
					yield return inf;
				}
				type = type.BaseType;
			}
		}

		/// <summary>
		/// 派生クラスが基礎クラスへキャスト可能か判定する。implicitキーワードが定義されている場合はそのキャストも使用されます。
		/// </summary>
		/// <param name="subType">派生型</param>
		/// <param name="dest">基礎型</param>
		/// <param name="allowValueConvert">値型の変換を認めるかどうか</param>
		/// <returns>キャスト可能である場合はtrue</returns>
		public static bool IsDownCastableTo(this Type subType, Type dest, bool allowValueConvert = false)
		{
			Checker.NotNull(subType);
			
			if (subType == dest) {
				return true;
			}
			// A value type is accepted only when allowValueConvert is set, even for object. It
			// then passes through the listed numeric widenings, enum to its underlying type, or an
			// implicit operator on dest: int to double is true, double to int false.
			if (subType.IsValueType) {
				if (!allowValueConvert) {
					return false;
				}
				if (dest == typeof(object)
					 || (subType == typeof(long) && (dest == typeof(decimal) || dest == typeof(double) || dest == typeof(float))
					 || (subType == typeof(int) && (dest == typeof(long) || dest == typeof(decimal) || dest == typeof(double) || dest == typeof(float))
					 || (subType == typeof(short) && (dest == typeof(int) || dest == typeof(long) || dest == typeof(decimal) || dest == typeof(double) || dest == typeof(float))
					 || (subType == typeof(float) && dest == typeof(double) || subType.IsEnum && dest == subType.GetEnumUnderlyingType())))))
				{
					return true;
				}
				var castable = dest.GetDefinedImplicit().Contains(subType);
				return castable;
			}
			// Every reference type and interface reaches object.
			if (dest == typeof(object)) {
				return true;
			}
			// Variant interfaces and delegates with the same definition. Each argument must be
			// equal, or castable in the direction of its parameter's variance: IEnumerable<string>
			// to IEnumerable<object> through out T, Action<object> to Action<string> through in T.
			if (dest.IsGenericType && subType.IsGenericType) {
				var genericDef = dest.ToGenericTypeDefinition();
				if (genericDef == subType.ToGenericTypeDefinition()) {
					if (genericDef.IsInterface || genericDef.Inherits(typeof(Delegate))) {
						var args_dest = dest.GetGenericArguments();
						var args_sub = subType.GetGenericArguments();
						if (genericDef.GetGenericArguments().All(param => args_dest[param.GenericParameterPosition] == args_sub[param.GenericParameterPosition] ||
							param.GenericParameterAttributes.ConstraintIn() && args_dest[param.GenericParameterPosition].IsDownCastableTo(args_sub[param.GenericParameterPosition], false) ||
							param.GenericParameterAttributes.ConstraintOut() && args_sub[param.GenericParameterPosition].IsDownCastableTo(args_dest[param.GenericParameterPosition], false)))
						{
							return true;
						}
					}
				}
			}
			// Otherwise the base type and the interfaces are tried recursively, without value
			// conversions.
			var result = (subType.BaseType != null && subType.BaseType.IsDownCastableTo(dest)) ||
				(subType.SafeGetInterfaces().Any(inf => inf.IsDownCastableTo(dest)))
			;
			return result;
		}

		/// <summary>
		/// インターフェースの列挙を取得します。
		/// </summary>
		/// <param name="type">型</param>
		/// <returns>インターフェースの列挙</returns>
		internal static Type[] SafeGetInterfaces(this Type type)
		{
			if (type == null) {
				return Type.EmptyTypes;
			}
			// A constructed generic marked by IsUnknown, other than a ClrCodeTypeCore, gets its
			// interfaces from its definition, with definition parameters matched against the
			// constructed type's arguments. Every other type uses GetInterfaces.
			if (type.IsUnknown() && !(type is ClrCodeTypeCore) && type.IsGenericType && !type.IsGenericTypeDefinition) {
				var genericDef = type.GetGenericTypeDefinition();
				var g_param_arg_pairs = type.GetGenericArguments().ZipKey(genericDef.GetGenericArguments());
				var result = genericDef.GetInterfaces().Select(inf =>
					inf.IsGenericType ? inf.ChangeGenerics(inf.GetGenericArguments().GroupJoin(g_param_arg_pairs).Select(param_matched_args => param_matched_args.FirstOrDefault(param_matched_args.Key)).ToArray()) : inf
				).ToArray();
				return result;
			}
			else {
				return type.GetInterfaces();
			}
		}
		#endregion

		#region  拡張型/引数
		/// <summary>
		// 型から配列型を取得します。
		/// </summary>
		/// <param name="innerType">配列の型</param>
		/// <param name="dimension">配列の次元</param>
		/// <returns>指定された次元の配列型</returns>
		public static Type ToArray(this Type innerType, int dimension = 1)
		{
			Checker.NotNull(innerType);
			Checker.ArgumentTrue(dimension > 0);
			// MakeArrayType() gives the zero-based vector type T[], while MakeArrayType(1) would
			// give a rank-one multidimensional array type, so dimension 1 takes the parameterless
			// call.
			var arry = dimension == 1 ? innerType.MakeArrayType() : innerType.MakeArrayType(dimension);
			return arry;
		}

		internal static bool IsNestedType(this MemberInfo member)
		{
			// Members that are not types are never reported as nested types.
			var type = member as Type;
			if (type == null) {
				return false;
			}
			var isNested = type.IsNested || (type.MemberType & MemberTypes.NestedType) != 0;
			return isNested;
		}
		#endregion

		#region 型情報
		/// <summary>
		/// 列挙からオブジェクトの共通の基底型を取得する。
		/// </summary>
		/// <param name="types">型の列挙</param>
		/// <returns>オブジェクトの共通の基底型</returns>
		public static Type GetCommonBaseType(this IEnumerable<Type> types)
		{
			Checker.ArgumentNotNull(types);
			// Intersects inheritance sets: a candidate of the first type survives while each next
			// type has a candidate castable to it, and the one with the deepest inheritance level
			// wins. With no variance bits, IsCastable is plain equality here. E.g.,
			// ArgumentException and InvalidOperationException share SystemException (level 2),
			// Exception and object, so SystemException is returned. An empty sequence makes
			// Aggregate throw InvalidOperationException.
			var result = types.Select(type => type.InheritTypes().Distinct())
				.Aggregate((a, b) => a.Where(a_cand => b.Any(b_cand => b_cand.IsCastable(a_cand, AllowValueConvert))))
				.MaxBy(type => type.InheritanceLevel()).FirstOrDefault();
			return result;
		}
		#endregion

		#region objectの生成
		/// <summary>
		/// 指定された型のインスタンスを新しく生成する。
		/// </summary>
		/// <param name="superType">指定された型</param>
		/// <returns>指定された型のインスタンス</returns>
		public static object CreateInstance(this Type superType)
		{
			// The default rank is the negated inheritance level, so the most derived subclass
			// sorts first: level 3 (key -3) before level 2 (key -2).
			var instance = superType.CreateInstance(t => -t.InheritanceLevel());
			return instance;
		}

		/// <summary>
		/// 型からランクを決定する関数を使用して指定された型のインスタンスを生成します。
		/// </summary>
		/// <param name="superType">指定された型</param>
		/// <param name="keySelector">型からランクを決定する関数</param>
		/// <returns>指定された型のインスタンス</returns>
		public static object CreateInstance(this Type superType, Func<Type, double> keySelector)
		{
			Checker.ArgumentNotNull(keySelector);
			
			// Candidates are subclasses with a public parameterless constructor, in keySelector
			// order. Only the first one is created; an ArgumentException from creating it gives
			// null without trying the next, and other exceptions propagate.
			var result = superType.GetSubclasses(HasDefaultConstructor).OrderBy(keySelector)
			.Select(type => {
				try {
					return Activator.CreateInstance(type);
				}
				catch (ArgumentException) {
					return null;
				}
			}).FirstOrDefault();
			return result;
		}
		#endregion

		#region objectの生成関連
		/// <summary>
		/// 指定した型のインスタンスが無引数コンストラクタを持つ判定します。
		/// </summary>
		/// <param name="type">型</param>
		/// <returns>無引数コンストラクタを持つならtrue</returns>
		public static bool HasDefaultConstructor(this Type type)
		{
			// GetConstructor(Type[]) searches public instance constructors only.
			var result = type.GetConstructor(Type.EmptyTypes) != null;
			return result;
		}
		#endregion
		
		#region Member属性取得
		
		public static string GetDescription(this MemberInfo member)
		{
			// Produces text such as "public static method": the accessibility and static prefixes,
			// then the member kind in lower case.
			var result = (member.IsPublicAccessLevel() ? "public " : "") + (member.IsStatic() ? "static " : "") + member.MemberType.ToString().ToLower();
			return result;
		}

		/// <summary>
		/// 指定メンバーが静的メンバーであるか判定する。
		/// </summary>
		/// <param name="member">メンバー</param>
		/// <returns>静的メンバーであるならtrue</returns>
		public static bool IsStatic(this MemberInfo member)
		{
			// A property or event counts as static when one of its public accessors is static, and
			// a type when it is abstract and sealed, as C# static classes are. Other member kinds
			// give false.
			var result = member.Cash().TypeSwitch(false)
				.Case<MethodBase>(cast => cast.IsStatic)
				.Case<PropertyInfo>(cast => cast.GetMethods().Where(mthd => mthd.IsStatic).Any())
				.Case<EventInfo>(cast => cast.GetMethods().Where(mthd => mthd.IsStatic).Any())
				.Case<FieldInfo>(cast => cast.IsStatic)
				.Case<Type>(cast => cast.IsAbstract && cast.IsSealed)
			.Result;
			return result;
		}

		/// <summary>
		/// 指定メンバーが外部からアクセス可能であるか判定する。
		/// </summary>
		/// <param name="member">メンバー</param>
		/// <returns>外部からのアクセスが可能ならtrue</returns>
		public static bool IsPublicAccessLevel(this MemberInfo member)
		{
			var targeType = member as Type;
			if (targeType != null) {
				// A nested type must be nested public, and every enclosing type must pass the same
				// check recursively.
				return targeType.IsPublic || (targeType.IsNestedPublic && member.DeclaringType != null && targeType.DeclaringType.IsPublicAccessLevel());
			}
			// Members of a missing or non-public declaring type are never accessible from outside.
			if (member.DeclaringType == null || !member.DeclaringType.IsPublicAccessLevel()) {
				return false;
			}
			// Properties and events qualify through any accessor that passes; GetMethods lists
			// only public accessors.
			var result = member.Cash().TypeSwitch(false)
				.Case<MethodBase>(cast => cast.IsPublic)
				.Case<PropertyInfo>(cast => cast.GetMethods().Where(IsPublicAccessLevel).Any())
				.Case<EventInfo>(cast => cast.GetMethods().Where(IsPublicAccessLevel).Any())
				.Case<FieldInfo>(cast => cast.IsPublic)
			.Result;
			return result;
		}

		/// <summary>
		/// メンバーの定義を文字列に変換する。
		/// </summary>
		/// <param name="member">メンバー</param>
		/// <returns>メンバーの定義</returns>
		public static string GetDifinition(this MemberInfo member)
		{
			Checker.ArgumentNotNull(member);
			
			// Each member kind has its own formatter; any other member gets its description and
			// name.
			var result = member.Cash().TypeSwitch("")
				.Case<MethodBase>(GetDifinitionMethodCore)
				.Case<PropertyInfo>(GetDifinitionPropertyCore)
				.Case<FieldInfo>(GetDifinitionFieldCore)
				.Case<EventInfo>(GetDifinitionEventCore)
				.Default(GetDifinitionDefaultCore)
			;
			return result;
		}

		private static string GetDifinitionDefaultCore(MemberInfo member)
		{
			var result = GetDescription(member) + " " + member.Name;
			return result;
		}

		private static string GetDifinitionEventCore(EventInfo member)
		{
			var result = GetDescription(member) + " " + member.EventHandlerType.ToTypeString() + " " + member.Name;
			return result;
		}

		private static string GetDifinitionFieldCore(FieldInfo member)
		{
			var result = GetDescription(member) + " " + member.FieldType.ToTypeString() + " " + member.Name;
			return result;
		}

		private static string GetDifinitionPropertyCore(PropertyInfo member)
		{
			var paramList = member.GetIndexParameters();
			// Index parameters appear in brackets, and a plain property shows empty ones, e.g.
			// "public property int Count[]".
			var result = GetDescription(member) + " " + member.PropertyType.ToTypeString() + " " + member.Name + "[" + GetDifinitionParameters(paramList) + "]";
			return result;
		}

		private static string GetDifinitionMethodCore(MethodBase member)
		{
			string meth = "";
			// Parameters whose type is named "Closure" are left out of the signature.
			var @params = member.GetParameters().Where(p => p.ParameterType.Name != "Closure");
			// Extension methods show their receiver in brackets and drop it from the list. E.g.,
			// this class's ToArray gives "public static method Type [Type innerType].ToArray([int
			// dimension = 1])".
			if (member.IsExtension() && @params.Any()) {
				meth = "[" + @params.First().ParameterType.ToTypeString() + " " + @params.First().Name + "]." + member.Name;
				@params = @params.Skip(1);
			}
			else {
				meth = member.GetMethodName();
			}
			// Generic arguments are appended in angle brackets after the name; the return type is
			// added only for a MethodInfo, so constructors have none.
			if (member.IsGenericMethod) {
				meth += "<" + ((from genericArgument in member.GetGenericArguments() select genericArgument.ToTypeString()).ToSingleString(",")) + ">";
			}
			var result = GetDescription(member) + " " + member.Cash().IfIs<MethodInfo, string>(c => c.ReturnType.ToTypeString(), "") + " " + meth + "(" + GetDifinitionParameters(@params) + ")";
			return result;
		}

		private static string GetDifinitionParameters(IEnumerable<ParameterInfo> parameters)
		{
			// Parameters with a default are bracketed together with the value, shown as "null"
			// when it is null; entries are joined by ", ".
			var result = (from p in parameters select (p.HasDefault() ? "[" : "") + p.ParameterType.ToTypeString() + " " + p.Name + (p.HasDefault() ? (" = " + p.DefaultValue.Cash().IfNotNull(value => value.ToString(), "null") + "]") : "")).ToSingleString(", ");
			return result;
		}

		/// <summary>
		/// メソッドの定義を文字列に変換する。
		/// </summary>
		/// <param name="method">メソッド</param>
		/// <returns>メソッドの定義</returns>
		public static string GetMethodName(this MethodBase method)
		{
			Checker.NotNull(method);
			// Constructors show the raw declaring type name, arity suffix included (e.g.
			// "List`1"); other methods use the formatted declaring type and a dot, or the bare
			// name when there is no declaring type.
			var result = method.Cash().TypeSwitch()
				.Case<ConstructorInfo, string>(ctor => ctor.DeclaringType.Name)
				.Default(() => (method.DeclaringType == null ? "" : method.DeclaringType.ToTypeString() + ".") + method.Name)
			;
			return result;
		}

		/// <summary>
		/// 指定メソッドがExtension属性を持つか判定する。
		/// </summary>
		/// <param name="method">メソッド</param>
		/// <returns>指定メソッドがExtension属性を持つならtrue</returns>
		public static bool IsExtension(this MethodBase method)
		{
			// Only the method's own attributes are checked, not inherited ones.
			var result = method.GetCustomAttributes(typeof(ExtensionAttribute), false).Any();
			return result;
		}

		/// <summary>
		/// パラメーターの既定値を持つか判定する。
		/// </summary>
		/// <param name="p">パラメーター</param>
		/// <returns>パラメーターの既定値を持つならtrue</returns>
		public static bool HasDefault(this ParameterInfo p)
		{
			// Reads the HasDefault metadata flag, so an optional parameter with no recorded
			// default value is not counted.
			var result = (p.Attributes & ParameterAttributes.HasDefault) != 0;
			return result;
		}

		/// <summary>
		/// 指定パラメーターがParams属性を持つか判定する。
		/// </summary>
		/// <param name="p">パラメーター</param>
		/// <returns>指定パラメーターがParams属性を持つならtrue</returns>
		public static bool IsParamArray(this ParameterInfo p)
		{
			// ParamArrayAttribute marks C# params parameters; the lookup includes inherited
			// attributes.
			var result = p.IsDefined(typeof(ParamArrayAttribute), true);
			return result;
		}

		/// <summary>
		/// 指定プロパティからメソッド列挙を取得する。
		/// </summary>
		/// <param name="prop">プロパティ</param>
		/// <returns>メソッドの列挙</returns>
		public static IEnumerable<MethodInfo> GetMethods(this PropertyInfo prop)
		{
			// Only public accessors are returned, getter before setter, and missing ones are
			// skipped.
			var accessors = new Func<MethodInfo>[] { prop.GetGetMethod, prop.GetSetMethod };
			var result = accessors.Select(func => func()).Where(m => m != null);
			return result;
		}

		/// <summary>
		/// 指定イベントからメソッド列挙を取得する。
		/// </summary>
		/// <param name="event">イベント</param>
		/// <returns>メソッドの列挙</returns>
		public static IEnumerable<MethodInfo> GetMethods(this EventInfo @event)
		{
			// Public add, remove and raise accessors, in that order, with missing ones skipped; C#
			// events declare no raise method, so they usually give two.
			var accessors = new Func<MethodInfo>[] { @event.GetAddMethod, @event.GetRemoveMethod, @event.GetRaiseMethod };
			var result = accessors.Select(func => func()).Where(m => m != null);
			return result;
		}
		#endregion
	}
}
