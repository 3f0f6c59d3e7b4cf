/*
 * Emits C# source text from reflection metadata: types (including enums), properties, events,
 * fields, methods, constructors and user-defined operators, plus the tokens, values and statements
 * that go inside their bodies. Each Definition overload takes its modifiers from GetMemberOptions,
 * optionally reshaped by a caller's editor, writes type names through ToTypeString, writes
 * parameters through DefinitionParameter, and hands body writing to caller callbacks inside
 * NextBlock. The namespace list filled by AddNamespace is shared state. Every type name is
 * formatted against it, and UsingNamespace writes only the namespaces added before it is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using ExpressionType = System.Linq.Expressions.ExpressionType;
namespace PelsaVan.Reflection
{
    public class ClrCodeBuilder : CodeBuilderCore<ClrCodeBuilder>
    {
        /// <summary>
        /// Lets a TextWriter be passed wherever a ClrCodeBuilder is expected. A new builder wraps
        /// the writer each time the conversion runs, so no settings such as TypeFormat or added
        /// namespaces carry over from another builder.
        /// </summary>
        public static implicit operator ClrCodeBuilder( TextWriter writer )
        {
            return new ClrCodeBuilder( writer );
        }
        public override String ToString()
        {
            // Joins the builder's type string and the literalizer's own ToString with a colon.
            // This describes the builder's setup and does not return the generated source text.
            var result = this.ToTypeString() + ":" + this._literalizer.ToString();
            return result;
        }
        /// <summary>
        /// Starts empty. Each AddNamespace wraps it in another Union, so it is a lazily built
        /// sequence that is enumerated again on every use and holds each namespace once. It is
        /// passed to every ToTypeString call so type names can be formatted against the namespaces
        /// already registered.
        /// </summary>
        IEnumerable<String> _namespace = Enumerable.Empty<String>();
        TypeStringFormats _type_format = TypeStringFormats.WithNamespace;
        /// <summary>
        /// Turns constant values into source literals for NextValue. The Literalizer setter ignores
        /// null, so this field always keeps an instance and NextValue can call it without a check.
        /// </summary>
        ClrCodeLiteralizer _literalizer = new ClrCodeLiteralizer();
        public ClrCodeBuilder( TextWriter writer = null )
            : base( writer )
        {}
        public ClrCodeLiteralizer Literalizer
        {
            get
            {
                return this._literalizer;
            }
            set
            {
                this._literalizer = value ?? this._literalizer;
            }
        }
        public TypeStringFormats TypeFormat
        {
            get
            {
                return this._type_format;
            }
            set
            {
                this._type_format = value;
            }
        }
        /// <summary>
        /// Supplies the builder as its own derived type to the generic base, so chained calls keep
        /// returning ClrCodeBuilder. It is sealed so a subclass cannot return a different instance.
        /// </summary>
        protected sealed override ClrCodeBuilder Cast
        {
            get
            {
                return this;
            }
        }
        /// <summary>
        /// Union drops duplicates and keeps the order in which namespaces were first added, so
        /// adding the same namespace twice has no effect.
        /// </summary>
        public void AddNamespace( params String[] nemespaces )
        {
            this._namespace = this._namespace.Union( nemespaces );
        }
        /// <summary>
        /// Writes one using directive per registered namespace and then a line break. Call it after
        /// all needed namespaces have been added, because later AddNamespace calls do not reach
        /// text that is already written.
        /// </summary>
        public virtual void UsingNamespace()
        {
            var nameSpace = this._namespace
                .Distinct()
                .Where();
            foreach ( var name in nameSpace )
            {
                this.NextItem( "using" )
                    .NextItem( name )
                    .EndStatement();
            }
            this.NextLine();
        }
        /// <summary>
        /// Nested types go straight to DefinitionClass, because the enclosing type's block already
        /// surrounds them. A top-level type first registers both its namespace and its type string
        /// in the None format, so later type names can be formatted against them. It is then
        /// wrapped in a namespace block.
        /// </summary>
        public void Definition( Type newClass, Action inner, Func<MemberOptions, MemberOptions> optionEditor = null )
        {
            Checker.ArgumentNotNull( newClass );
            if ( newClass.IsNestedType() )
            {
                this.DefinitionClass( newClass, inner, optionEditor );
            }
            else
            {
                this.AddNamespace( newClass.Namespace, newClass.ToTypeString( TypeStringFormats.None, null ) );
                this.NextLine()
                    .NextItem( "namespace" ).NextItem( newClass.Namespace ).NextBlock( () => this.DefinitionClass( newClass, inner, optionEditor ) )
                    .WriteLine();
            }
        }
        /// <summary>
        /// Writes the type header and body. The inner callback is required except for enums, whose
        /// members are generated here from the enum's own values.
        /// </summary>
        protected virtual void DefinitionClass( Type newClass, Action inner, Func<MemberOptions, MemberOptions> optionEditor )
        {
            Checker.ArgumentNotNull( newClass );
            if ( !newClass.IsEnum )
            {
                Checker.ArgumentNotNull( inner );
            }

            // Modifiers and the type keyword come from GetMemberOptions. The name then has the
            // backtick arity suffix removed by replacing matches of "`.+", so "Dictionary`2" is
            // written as "Dictionary".
            this.NextItem( newClass, optionEditor )
                .NextItem( newClass.Name.ReplaceByRegexWithoutTags( "`.+", "" ) );
            if ( newClass.IsEnum )
            {
                if ( newClass.GetEnumUnderlyingType() != null )
                {
                    // Writes the underlying type as the enum base, formatted like any other type
                    // name.
                    this.NextItem( " : " ).NextItem( newClass.GetEnumUnderlyingType() );
                }
                this.EndDefinition().NextItem( "{" );
                // Pairs each boxed enum value with the name that GetEnumName returns for it. The
                // name is the pair's key and the value is the pair's value.
                var items = newClass.GetEnumValues()
                    .Cast<Object>()
                    .ZipKey( value => newClass.GetEnumName( value ) );
                // Converts each value to the underlying type, so a plain number is written instead
                // of the enum member. For example, a member Red whose int value is 0 is written as
                // "Red = 0,". The comma after the last member is valid C#.
                items.Eval( pair => this.NextLine().NextItem( pair.Key ).NextAssignment().NextValue( Convert.ChangeType( pair.Value, newClass.GetEnumUnderlyingType() ) ).NextItem( "," ) );
                this.EndDefinition().NextItem( "}" ).EndDefinition();
            }
            else
            {
                if ( newClass.IsGenericTypeDefinition )
                {
                    this.DefinitionGenerics( newClass.GetGenericArguments() );
                }

                //inheritance
                var inheritance = newClass.SafeGetInterfaces()
                    .ConcatInFirst( newClass.BaseType )
                    .Where()
                    .Except( typeof( Object ) )
                    .Except( typeof( ValueType ) )
                    .ToArray();
                if ( inheritance.Length > 0 )
                {
                    // Calls NextParenthesis with empty opening and closing text, so the base types
                    // are written as a list without brackets around it.
                    this.NextItem( " : " )
                        .NextParenthesis( "", "", inheritance.Select( ( Type type ) => ( Action )( () => this.NextItem( type ) ) ).ToArray() );
                }
                // Constraints are written after the base list, because C# only accepts where
                // clauses at that point in a type header.
                if ( newClass.IsGenericTypeDefinition )
                {
                    this.DefinitionGenericsConstraints( newClass.GetGenericArguments() );
                }
                this.NextBlock( inner );
            }
        }
        /// <summary>
        /// With neither getter nor setter given, writes an auto-property whose get; and set; follow
        /// CanRead and CanWrite. Otherwise only the accessors with a callback are written, each as
        /// its own block. Index parameters are written in square brackets after the property name.
        /// </summary>
        public virtual void Definition( PropertyInfo property, Action getter = null, Action<ParameterInfo> setter = null, Func<MemberOptions, MemberOptions> optionEditor = null )
        {
            Checker.ArgumentNotNull( property );
            this.NextItem( property, optionEditor ).NextItem( property.PropertyType ).NextItem( property.Name );

            var indexParameters = property.GetIndexParameters();
            if ( indexParameters.Length > 0 )
            {
                this.NextParenthesis( "[", "]", indexParameters.Select( parameter => ( Action )( () => this.DefinitionParameter( parameter ) ) ).ToArray() );
            }
            this.NextBlock( () =>
            {
                if ( getter == null && setter == null )
                {
                    //auto property
                    if ( property.CanRead )
                    {
                        this.NextItem( "get;" );
                    }
                    if ( property.CanWrite )
                    {
                        this.NextItem( "set;" );
                    }
                }
                else
                {
                    //property has body
                    if ( getter != null )
                    {
                        this.NextItem( "get" ).NextBlock( getter );
                    }
                    if ( setter != null )
                    {
                        // Builds a ParameterInfo named "value" of the property type. The setter
                        // callback can then use the name of the implicit C# setter parameter, for
                        // example through p.Name.
                        var p_value = property.PropertyType.ToParameter( "value" );
                        this.NextItem( "set" ).NextBlock( () => setter( p_value ) );
                    }
                }
            }
            ).EndDefinition();
        }
        public virtual void Definition( PropertyInfo property, FieldInfo field )
        {
            Checker.ArgumentNotNull( property );
            Checker.ArgumentNotNull( field );
            // Writes a property backed by the given field. The getter returns the field. A setter
            // that assigns value to the field is written only when GetSetMethod finds a public set
            // method and the field is not readonly. Otherwise setter is null and no set accessor
            // is written.
            this.Definition( property, () => this.NextReturns().NextItem( field.Name ),
                setter: property.GetSetMethod() != null && !field.IsInitOnly ? ( Action<ParameterInfo> )( p => this.NextItem( field.Name ).NextAssignment().NextItem( p.Name ).EndStatement() ) : null );
        }
        /// <summary>
        /// With neither add nor remove given, the event is written as a field-like declaration
        /// ended by EndStatement. Otherwise each given accessor gets a block, and its callback
        /// receives a "value" parameter of the handler type.
        /// </summary>
        public virtual void Definition( EventInfo @event, Action<ParameterInfo> add = null, Action<ParameterInfo> remove = null, Action<ParameterInfo[]> raise = null, Func<MemberOptions, MemberOptions> optionEditor = null )
        {
            Checker.ArgumentNotNull( @event );

            this.NextItem( @event, optionEditor ).NextItem( @event.EventHandlerType ).NextItem( @event.Name );
            if ( add == null && remove == null )
            {
                this.EndStatement();
            }
            else
            {
                this.NextBlock( () =>
                {
                    var p_value = @event.EventHandlerType.ToParameter( "value" );
                    if ( add != null )
                    {
                        this.NextItem( "add" ).NextBlock( () => add( p_value ) );
                    }
                    if ( remove != null )
                    {
                        this.NextItem( "remove" ).NextBlock( () => remove( p_value ) );
                    }
                }
                ).EndDefinition();
            }
            if ( raise != null )
            {
                // The raise callback is used only when the event's metadata has a raise method. If
                // GetRaiseMethod returns null, the callback is ignored.
                var m = @event.GetRaiseMethod();
                if ( m != null )
                {
                    this.Definition( m, raise, optionEditor );
                }
            }
        }
        /// <summary>
        /// Writes modifiers, type and name. When initialValue is given, "=" is written before it
        /// and the callback must write the initializer expression; the statement end comes after
        /// it.
        /// </summary>
        public virtual void Definition( FieldInfo field, Action initialValue = null, Func<MemberOptions, MemberOptions> optionEditor = null )
        {
            Checker.ArgumentNotNull( field );

            this.NextItem( field, optionEditor ).NextItem( field.FieldType ).NextItem( field.Name );
            if ( initialValue != null )
            {
                this.NextAssignment();
                initialValue();
            }
            this.EndStatement();
        }
        /// <summary>
        /// Writes the parts in C# order: modifiers, return type, name, generic parameters,
        /// parameter list, constraints, then the body. The inner callback receives the same
        /// ParameterInfo array that was written, so the body can refer to the parameters by name.
        /// </summary>
        public virtual void Definition( MethodInfo method, Action<ParameterInfo[]> inner, Func<MemberOptions, MemberOptions> optionEditor = null )
        {
            Checker.ArgumentNotNull( method );
            Checker.ArgumentNotNull( inner );

            this.NextItem( method, optionEditor ).NextItem( method.ReturnType ).NextItem( method.Name );
            if ( method.IsGenericMethodDefinition )
            {
                this.DefinitionGenerics( method.GetGenericArguments() );
            }
            var parameters = method.GetParameters();
            this.NextParenthesis( parameters.Select( parameter => ( Action )( () => this.DefinitionParameter( parameter ) ) ).ToArray() );
            if ( method.IsGenericMethodDefinition )
            {
                this.DefinitionGenericsConstraints( method.GetGenericArguments() );
            }
            this.NextBlock( () => inner( parameters ) ).EndDefinition();
        }
        public virtual void Definition( ConstructorInfo ctor, Action<ParameterInfo[]> inner, Func<MemberOptions, MemberOptions> optionEditor = null )
        {
            Checker.ArgumentNotNull( ctor );
            Checker.ArgumentNotNull( inner );

            // A constructor is named after its declaring type. It uses the None format and removes
            // the arity suffix, so a constructor of "List`1" is written as "List".
            this.NextItem( ctor, optionEditor ).NextItem( ctor.DeclaringType.ToTypeString( TypeStringFormats.None, null ).ReplaceByRegexWithoutTags( "`.+", "" ) );
            var parameters = ctor.GetParameters();
            this.NextParenthesis( parameters.Select( parameter => ( Action )( () => this.DefinitionParameter( parameter ) ) ).ToArray() );
            this.NextBlock( () => inner( parameters ) ).EndDefinition();
        }
        protected virtual void DefinitionGenerics( Type[] generics )
        {
            // Each generic parameter's attributes are masked to one variance flag at a time.
            // GetGenericAttributeText returns null for the zero that a missing flag leaves, so
            // only a present flag is written. For example, a covariant T is written as "out T".
            this.NextParenthesis( "<", ">", generics.Select( gene => ( Action )( () =>
                {
                    var covariance = this.GetGenericAttributeText( gene.GenericParameterAttributes & GenericParameterAttributes.Covariant );
                    if ( covariance != null )
                    {
                        this.NextItem( covariance );
                    }
                    var contravariance = this.GetGenericAttributeText( gene.GenericParameterAttributes & GenericParameterAttributes.Contravariant );
                    if ( contravariance != null )
                    {
                        this.NextItem( contravariance );
                    }
                    this.NextItem( gene.Name );
                } ) ).ToArray() );
        }
        protected virtual void DefinitionGenericsConstraints( Type[] generics )
        {
            foreach ( var gene in generics )
            {
                // next first points at a wrapper that writes the "where T :" header and then
                // replaces next with a comma writer. The header therefore appears once, before the
                // first constraint, and not at all when T has no constraints.
                Action first = () => this.NextLine().NextItem( "where" ).NextItem( gene.Name ).NextItem( ":" );
                Action next = first;
                next = () =>
                {
                    first();
                    next = () => this.NextItem( "," );
                };
                // Constraints are written in the order C# requires: class or struct, then the type
                // constraints, then new(). For example, "where T : class, IDisposable, new()".
                var __class = this.GetGenericAttributeText( gene.GenericParameterAttributes & GenericParameterAttributes.ReferenceTypeConstraint );
                if ( __class != null )
                {
                    next();
                    this.NextItem( __class );
                }
                var __struct = this.GetGenericAttributeText( gene.GenericParameterAttributes & GenericParameterAttributes.NotNullableValueTypeConstraint );
                if ( __struct != null )
                {
                    next();
                    this.NextItem( __struct );
                }
                // Reflection lists ValueType as a type constraint of a struct-constrained
                // parameter. It is skipped here so "struct" is not followed by a duplicate
                // constraint.
                foreach ( var constraint in gene.GetGenericParameterConstraints().Where( c => __struct == null || c != typeof( ValueType ) ) )
                {
                    next();
                    this.NextItem( constraint );
                }
                var __new = this.GetGenericAttributeText( gene.GenericParameterAttributes & GenericParameterAttributes.DefaultConstructorConstraint );
                // The struct constraint also sets DefaultConstructorConstraint, so new() is
                // written only when there is no struct constraint.
                if ( __new != null && __struct == null )
                {
                    next();
                    this.NextItem( __new );
                }
            }
        }
        /// <summary>
        /// Expects one masked flag. Zero, combined flags and any other value return null, which
        /// callers treat as nothing to write.
        /// </summary>
        protected virtual String GetGenericAttributeText( GenericParameterAttributes attribute )
        {
            switch ( attribute )
            {
                case GenericParameterAttributes.Covariant:
                    return "out";
                case GenericParameterAttributes.Contravariant:
                    return "in";
                case GenericParameterAttributes.DefaultConstructorConstraint:
                    return "new()";
                case GenericParameterAttributes.NotNullableValueTypeConstraint:
                    return "struct";
                case GenericParameterAttributes.ReferenceTypeConstraint:
                    return "class";
                default:
                    return null;
            }
        }
        protected virtual void DefinitionParameter( ParameterInfo parameter )
        {
            // For a by-ref parameter, writes out or ref and then the element type, because the
            // parameter type itself is the by-ref form. This branch never writes params or a
            // default value.
            if ( parameter.ParameterType.IsByRef )
            {
                this.NextItem( parameter.IsOut ? "out" : "ref" );
                this.NextItem( parameter.ParameterType.GetElementType() ).NextItem( parameter.Name );
            }
            else
            {
                if ( parameter.IsParamArray() )
                {
                    this.NextItem( "params" );
                }
                this.NextItem( parameter.ParameterType ).NextItem( parameter.Name );
                // A default value is written through NextValue, so it is written as a literal when
                // the literalizer supports its type.
                if ( parameter.HasDefault() )
                {
                    this.NextAssignment().NextValue( parameter.DefaultValue );
                }
            }
        }
        //operator
        public virtual void Definition( ExpressionType operatorType, Type defineType, Action<ParameterInfo[]> inner, MemberOptions options = MemberOptions.Static | MemberOptions.Public )
        {
            // Gets the operator's parameters and return type from the operator kind. A kind
            // outside GetOperatorParameters gives null parameters, and the Select below then
            // throws.
            Type @return;
            var parameters = this.GetOperatorParameters( operatorType, defineType, out @return );
            // GetItemText gives no text for Increment, Decrement or the post forms when firstItem
            // is true. These kinds are therefore mapped to the pre-assign forms so "++" or "--" is
            // written. For example, Increment becomes "operator ++".
            var symbol = operatorType == ExpressionType.Increment || operatorType == ExpressionType.PostIncrementAssign ? ExpressionType.PreIncrementAssign
                : operatorType == ExpressionType.Decrement || operatorType == ExpressionType.PostDecrementAssign ? ExpressionType.PreDecrementAssign : operatorType;
            // Static is always added to the options, because C# requires operators to be static.
            this.NextItem( options | MemberOptions.Static ).NextItem( @return ).NextItem( "operator" ).NextItem( symbol, firstItem: true ).NextParenthesis( parameters.Select( ( para ) => ( Action )( () => this.DefinitionParameter( para ) ) ).ToArray() ).NextBlock( () => inner( parameters ) ).EndDefinition();
        }
        /// <summary>
        /// Binary arithmetic, bitwise and assignment kinds take two parameters of the defining type
        /// and return it. Comparisons and logical kinds take two parameters and return Boolean.
        /// Unary kinds take one "value" parameter and return the defining type. Any other kind sets
        /// the return type to null and returns null.
        /// </summary>
        private ParameterInfo[] GetOperatorParameters( ExpressionType operatorType, Type definitionType, out Type @return )
        {
            switch ( operatorType )
            {

                case ExpressionType.Add:
                case ExpressionType.AddChecked:
                case ExpressionType.Coalesce:
                case ExpressionType.Divide:
                case ExpressionType.Modulo:
                case ExpressionType.Multiply:
                case ExpressionType.MultiplyChecked:
                case ExpressionType.Subtract:
                case ExpressionType.SubtractChecked:
                case ExpressionType.Assign:
                case ExpressionType.AddAssign:
                case ExpressionType.DivideAssign:
                case ExpressionType.ModuloAssign:
                case ExpressionType.MultiplyAssign:
                case ExpressionType.SubtractAssign:
                case ExpressionType.AddAssignChecked:
                case ExpressionType.MultiplyAssignChecked:
                case ExpressionType.SubtractAssignChecked:
                case ExpressionType.And:
                case ExpressionType.ExclusiveOr:
                case ExpressionType.LeftShift:
                case ExpressionType.Or:
                case ExpressionType.Power:
                case ExpressionType.RightShift:
                case ExpressionType.AndAssign:
                case ExpressionType.ExclusiveOrAssign:
                case ExpressionType.LeftShiftAssign:
                case ExpressionType.OrAssign:
                case ExpressionType.PowerAssign:
                case ExpressionType.RightShiftAssign:
                    @return = definitionType;
                    return new ParameterInfo[] { definitionType.ToParameter( "left" ), definitionType.ToParameter( "right" ) };
                case ExpressionType.AndAlso:
                case ExpressionType.Equal:
                case ExpressionType.GreaterThan:
                case ExpressionType.GreaterThanOrEqual:
                case ExpressionType.LessThan:
                case ExpressionType.LessThanOrEqual:
                case ExpressionType.NotEqual:
                case ExpressionType.OrElse:
                case ExpressionType.TypeEqual:
                    @return = typeof( Boolean );
                    return new ParameterInfo[] { definitionType.ToParameter( "left" ), definitionType.ToParameter( "right" ) };
                case ExpressionType.Negate:
                case ExpressionType.UnaryPlus:
                case ExpressionType.NegateChecked:
                case ExpressionType.Not:
                case ExpressionType.Decrement:
                case ExpressionType.Increment:
                case ExpressionType.PreIncrementAssign:
                case ExpressionType.PreDecrementAssign:
                case ExpressionType.PostIncrementAssign:
                case ExpressionType.PostDecrementAssign:
                case ExpressionType.OnesComplement:
                    @return = definitionType;
                    return new ParameterInfo[] { definitionType.ToParameter( "value" ) };
                default:
                    @return = null;
                    return null;
            }
        }
        /// <summary>
        /// Meant to be passed as an option editor. An abstract, virtual or override member becomes
        /// an override with Abstract and Virtual cleared, so Public|Virtual becomes
        /// Public|Override. Any other member gets New, which hides the inherited member.
        /// </summary>
        public static MemberOptions OperationEditorOverride( MemberOptions original )
        {
            if ( ( original & ( MemberOptions.Abstract | MemberOptions.Virtual | MemberOptions.Override ) ) != 0 )
            {
                original &= ~MemberOptions.Abstract;
                original &= ~MemberOptions.Virtual;
                original |= MemberOptions.Override;
            }
            else
            {
                original |= MemberOptions.New;
            }
            return original;
        }
        public static MemberOptions GetMemberOptions( MemberInfo member )
        {
            Checker.NotNull( member );
            // The member kind comes from the MemberTypes value cast to MemberOptions, so those
            // bits keep MemberTypes' numbers. The matching Case then adds the kind-specific
            // modifiers.
            var baseOption = ( MemberOptions )member.MemberType;
            return baseOption | TypeInference.TypeSwitch( TypeInference.Cash( member ), baseOption )
                .Case( ( Type type ) =>
                    ( type.IsValueType ? type.IsEnum ? MemberOptions.Enum : MemberOptions.Struct
                        : type.IsInterface ? MemberOptions.Interface
                            : type.IsClass ? MemberOptions.Class | ( type.IsAbstract && type.IsSealed ? MemberOptions.Static : type.IsAbstract ? MemberOptions.Abstract : type.IsSealed ? MemberOptions.Sealed : 0 ) : ( MemberOptions )0 )
                    | ( type.IsNested ? MemberOptions.NestedType : 0 )
                    | ( type.IsNestedPublic ? MemberOptions.Public : 0 )
                    | ( type.IsNestedPrivate ? MemberOptions.Private : 0 )
                    | ( type.IsNestedFamily ? MemberOptions.Protected : 0 )
                    | ( type.IsNestedFamORAssem ? MemberOptions.Protected | MemberOptions.Internal : 0 )
                    | ( type.IsNestedFamANDAssem || type.IsNestedAssembly ? MemberOptions.Internal : 0 )
                    | ( type.IsPublic ? MemberOptions.Public : 0 )
                    | ( type.IsNotPublic ? MemberOptions.Internal : 0 )
                ).Case( ( MethodBase method ) =>
                    ( method is MethodInfo ? MemberOptions.Method : 0 )
                    | ( method is ConstructorInfo ? MemberOptions.Constructor : 0 )
                    | ( method.IsAbstract ? MemberOptions.Abstract : 0 )
                    | ( method.IsVirtual && !method.IsAbstract && !method.IsFinal && !( method is MethodInfo && ( ( MethodInfo )method ).GetBaseDefinition().DeclaringType != method.DeclaringType ) ? MemberOptions.Virtual : 0 )
                    | ( method is MethodInfo && ( ( MethodInfo )method ).GetBaseDefinition().DeclaringType != method.DeclaringType ? MemberOptions.Override | ( method.IsFinal ? MemberOptions.Sealed : 0 ) : 0 )
                    | ( method.IsStatic ? MemberOptions.Static : 0 )
                    | ( method.IsPublic ? MemberOptions.Public : 0 )
                    | ( method.IsPrivate ? MemberOptions.Private : 0 )
                    | ( method.IsFamily ? MemberOptions.Protected : 0 )
                    | ( method.IsFamilyOrAssembly ? MemberOptions.Protected | MemberOptions.Internal : 0 )
                    | ( method.IsFamilyAndAssembly || method.IsAssembly ? MemberOptions.Internal : 0 )
                ).Case( ( PropertyInfo prop ) =>
                    MemberOptions.Property | prop.GetMethods()
                        .Select( GetMemberOptions )
                        .Aggregate( ( x, y ) => x | y ) & ~MemberOptions.Method
                ).Case( ( EventInfo @event ) =>
                    MemberOptions.Event | @event.GetMethods()
                        .Select( GetMemberOptions )
                        .Aggregate( ( x, y ) => x | y ) & ~MemberOptions.Method
                ).Case( ( FieldInfo field ) =>
                MemberOptions.Field
                    | ( field.IsLiteral ? MemberOptions.Const : ( field.IsInitOnly ? MemberOptions.ReadOnly : 0 ) | ( field.IsStatic ? MemberOptions.Static : 0 ) )
                    | ( field.IsPublic ? MemberOptions.Public : 0 )
                    | ( field.IsPrivate ? MemberOptions.Private : 0 )
                    | ( field.IsFamily ? MemberOptions.Protected : 0 )
                    | ( field.IsFamilyOrAssembly ? MemberOptions.Protected | MemberOptions.Internal : 0 )
                    | ( field.IsFamilyAndAssembly || field.IsAssembly ? MemberOptions.Internal : 0 )
                ).Result;
        }
        private ClrCodeBuilder NextItem( MemberInfo member, Func<MemberOptions, MemberOptions> optionEditor )
        {
            // The editor runs after the options are computed, so it can add or remove any flag
            // before the options are written.
            var option = GetMemberOptions( member );
            if ( optionEditor != null )
            {
                option = optionEditor( option );
            }
            var result = this.NextItem( option );
            return result;
        }
        /// <summary>
        /// Receives one masked flag at a time. Member-kind flags that are not C# keywords write
        /// nothing. Any other non-zero flag is written as its lowercase name, so Public becomes
        /// "public" and ReadOnly becomes "readonly".
        /// </summary>
        protected virtual void WriteMemberOption( MemberOptions option )
        {
            switch ( option )
            {
                case MemberOptions.Constructor:
                case MemberOptions.Field:
                case MemberOptions.Method:
                case MemberOptions.Property:
                case MemberOptions.TypeInfo:
                case MemberOptions.Custom:
                case MemberOptions.NestedType:
                    break;
                default:
                    if ( option != 0 )
                    {
                        this.NextItem( option.ToString().ToLower() );
                    }
                    break;

            }
        }
        /// <summary>
        /// Masks the options one flag at a time in a fixed order: access, then modifiers, then the
        /// type keyword. For example, Public|Static|Class becomes "public static class", and
        /// Protected|Internal becomes "protected internal".
        /// </summary>
        public ClrCodeBuilder NextItem( MemberOptions options )
        {
            this.SkipSpaceWriting( 0 );
            this.WriteMemberOption( options & ( MemberOptions.Public ) );
            this.WriteMemberOption( options & ( MemberOptions.Protected ) );
            this.WriteMemberOption( options & ( MemberOptions.Private ) );
            this.WriteMemberOption( options & ( MemberOptions.Internal ) );
            this.WriteMemberOption( options & ( MemberOptions.Abstract ) );
            this.WriteMemberOption( options & ( MemberOptions.Sealed ) );
            this.WriteMemberOption( options & ( MemberOptions.Virtual ) );
            this.WriteMemberOption( options & ( MemberOptions.Override ) );
            this.WriteMemberOption( options & ( MemberOptions.Static ) );
            this.WriteMemberOption( options & ( MemberOptions.Partial ) );
            this.WriteMemberOption( options & ( MemberOptions.ReadOnly ) );
            this.WriteMemberOption( options & ( MemberOptions.New ) );
            this.WriteMemberOption( options & ( MemberOptions.Const ) );
            this.WriteMemberOption( options & ( MemberOptions.Constructor ) );
            this.WriteMemberOption( options & ( MemberOptions.Event ) );
            this.WriteMemberOption( options & ( MemberOptions.Field ) );
            this.WriteMemberOption( options & ( MemberOptions.Method ) );
            this.WriteMemberOption( options & ( MemberOptions.Property ) );
            this.WriteMemberOption( options & ( MemberOptions.TypeInfo ) );
            this.WriteMemberOption( options & ( MemberOptions.Custom ) );
            this.WriteMemberOption( options & ( MemberOptions.NestedType ) );
            this.WriteMemberOption( options & ( MemberOptions.Class ) );
            this.WriteMemberOption( options & ( MemberOptions.Interface ) );
            this.WriteMemberOption( options & ( MemberOptions.Delegate ) );
            this.WriteMemberOption( options & ( MemberOptions.Struct ) );
            this.WriteMemberOption( options & ( MemberOptions.Enum ) );
            return this;
        }
        /// <summary>
        /// Maps an expression kind to its C# token. firstItem picks the opening or closing token of
        /// a pair, such as "(" or ")" for Call and "?" or ":" for Conditional. Power shares "^"
        /// with ExclusiveOr.
        /// </summary>
        protected virtual String GetItemText( ExpressionType node, Boolean firstItem )
        {
            switch ( node )
            {
                case ExpressionType.Add:
                case ExpressionType.AddChecked:
                    return "+";
                case ExpressionType.AddAssign:
                case ExpressionType.AddAssignChecked:
                    return "+=";
                case ExpressionType.Divide:
                    return "/";
                case ExpressionType.DivideAssign:
                    return "/=";
                case ExpressionType.Modulo:
                    return "%";
                case ExpressionType.ModuloAssign:
                    return "%=";
                case ExpressionType.Multiply:
                case ExpressionType.MultiplyChecked:
                    return "*";
                case ExpressionType.MultiplyAssign:
                case ExpressionType.MultiplyAssignChecked:
                    return "*=";
                case ExpressionType.Subtract:
                case ExpressionType.SubtractChecked:
                    return "-";
                case ExpressionType.SubtractAssign:
                case ExpressionType.SubtractAssignChecked:
                    return "-=";
                case ExpressionType.And:
                    return "&";
                case ExpressionType.AndAssign:
                    return "&=";
                case ExpressionType.AndAlso:
                    return "&&";
                case ExpressionType.Equal:
                case ExpressionType.TypeEqual:
                    return "==";
                case ExpressionType.ExclusiveOr:
                case ExpressionType.Power:
                    return "^";
                case ExpressionType.ExclusiveOrAssign:
                case ExpressionType.PowerAssign:
                    return "^=";
                case ExpressionType.GreaterThan:
                    return ">";
                case ExpressionType.GreaterThanOrEqual:
                    return ">=";
                case ExpressionType.RightShift:
                    return ">>";
                case ExpressionType.RightShiftAssign:
                    return ">>=";
                case ExpressionType.LeftShift:
                    return "<<";
                case ExpressionType.LeftShiftAssign:
                    return "<<=";
                case ExpressionType.LessThan:
                    return "<";
                case ExpressionType.LessThanOrEqual:
                    return "<=";
                case ExpressionType.NotEqual:
                    return "!=";
                case ExpressionType.Or:
                    return "|";
                case ExpressionType.OrAssign:
                    return "|=";
                case ExpressionType.OrElse:
                    return "||";
                case ExpressionType.Assign:
                    return "=";
                case ExpressionType.Coalesce:
                    return "??";
                case ExpressionType.TypeAs:
                    return "as";
                case ExpressionType.TypeIs:
                    return "is";
                case ExpressionType.Decrement:
                    // With firstItem true, the increment and decrement kinds break out of the
                    // switch and the method returns null, so nothing is written.
                    if ( !firstItem )
                        return "-1";
                    break;
                case ExpressionType.Increment:
                    if ( !firstItem )
                        return "+1";
                    break;
                case ExpressionType.Negate:
                case ExpressionType.NegateChecked:
                    return "-";
                case ExpressionType.UnaryPlus:
                    return "+";
                case ExpressionType.OnesComplement:
                    return "~";
                case ExpressionType.Not:
                    return "!";
                case ExpressionType.PostDecrementAssign:
                    if ( !firstItem )
                        return "--";
                    break;
                case ExpressionType.PostIncrementAssign:
                    if ( !firstItem )
                        return "++";
                    break;
                case ExpressionType.PreDecrementAssign:
                    return "--";
                case ExpressionType.PreIncrementAssign:
                    return "++";
                case ExpressionType.ArrayIndex:
                case ExpressionType.Index:
                    return firstItem ? "[" : "]";
                case ExpressionType.ArrayLength:
                    // Built from the member-access token, so ArrayLength is written as ".Length".
                    var text = this.GetItemText( ExpressionType.MemberAccess, true ) + "Length";
                    return text;
                case ExpressionType.Conditional:
                    return firstItem ? "?" : ":";
                case ExpressionType.Lambda:
                    return "=>";
                case ExpressionType.MemberAccess:
                    return ".";
                case ExpressionType.MemberInit:
                    return firstItem ? "." : "=";
                case ExpressionType.ListInit:
                case ExpressionType.New:
                case ExpressionType.NewArrayInit:
                case ExpressionType.NewArrayBounds:
                    return "new ";
                case ExpressionType.Convert:
                case ExpressionType.ConvertChecked:
                case ExpressionType.Unbox:
                    return firstItem ? "(" : ")";
                case ExpressionType.Throw:
                    return "throw ";
                case ExpressionType.Goto:
                    return "goto ";
                case ExpressionType.Call:
                case ExpressionType.Invoke:
                    return firstItem ? "(" : ")";
                case ExpressionType.Label:
                    return ":";
                case ExpressionType.Block:
                    return firstItem ? "{" : "}";
                case ExpressionType.Loop:
                    return "for ( ; ; )";
                case ExpressionType.Default:
                case ExpressionType.Switch:
                case ExpressionType.Try:
                    return node.ToString().ToLower();
                case ExpressionType.Constant:
                case ExpressionType.Parameter:
                case ExpressionType.Quote:
                case ExpressionType.DebugInfo:
                case ExpressionType.Dynamic:
                case ExpressionType.Extension:
                case ExpressionType.RuntimeVariables:
                    return null;
                case ExpressionType.IsFalse:
                    return "false";
                case ExpressionType.IsTrue:
                    return "true";
                default:
                    return null;
            }
            return null;
        }
        public ClrCodeBuilder NextItem( ExpressionType node, Boolean firstItem = true )
        {
            // Kinds without a token are written as an empty string instead of null.
            var result = this.NextItem( this.GetItemText( node, firstItem ) ?? "" );
            return result;
        }
        public ClrCodeBuilder NextRef()
        {
            return this.NextItem( ExpressionType.MemberAccess );
        }

        public virtual ClrCodeBuilder NextRef( MethodInfo method, params Action[] args )
        {
            Checker.ArgumentNotNull( method );
            // Writes a member access and the method name, then the arguments in parentheses, each
            // written by one of the args actions.
            var founded = this.NextRef()
                            .NextItem( method.Name ).SkipSpaceWriting( 1 ).NextParenthesis( args );
            return founded;
        }
        public virtual ClrCodeBuilder NextItem( Type type )
        {
            Checker.ArgumentNotNull( type );
            // Every type name uses the current TypeFormat and the registered namespaces, so
            // changing either one changes how later names are written.
            var result = this.NextItem( type.ToTypeString( this._type_format, this._namespace ) );
            return result;
        }
        public ClrCodeBuilder NextValue( Object obj )
        {
            // null is written as the keyword. A value the literalizer supports is written as a
            // literal, and any type names inside it use the same formatting as NextItem(Type). Any
            // other value is written as the text "value of" and its type name.
            if ( obj == null )
            {
                var founded = this.NextItem( "null" );
                return founded;
            }
            else
            {
                if ( this._literalizer.IsLiteralizable( obj.GetType() ) )
                {
                    var founded = this.NextItem( this._literalizer.Literalize( obj, ( Type type ) =>
                            type.ToTypeString( this._type_format, this._namespace ) ) );
                    return founded;
                }
                else
                {
                    var founded = this.NextItem( "value of " + obj.GetType().ToTypeString( this._type_format, this._namespace ) );
                    return founded;
                }
            }
        }
        public virtual ClrCodeBuilder NextItemThis()
        {
            return this.NextItem( "this" );
        }
        public virtual ClrCodeBuilder NextDefaultValue( Type type )
        {
            // Writes default(T), with T formatted like any other type name.
            var founded = this.NextItem( "default" ).NextParenthesis( () => this.NextItem( type ) );
            return founded;
        }
        public virtual ClrCodeBuilder NextConvert( Type type, Action value )
        {
            // Writes the type in parentheses and then the value in its own parentheses, so the
            // cast applies to the whole value expression.
            var founded = this.NextParenthesis( () => this.NextItem( type ) ).SkipSpaceWriting( 1 ).NextParenthesis( value ).SkipSpaceWriting( 0 );
            return founded;
        }
        public virtual ClrCodeBuilder NextAssignment()
        {
            return this.NextItem( "=" );
        }
        public virtual ClrCodeBuilder NextReturns()
        {
            return this.NextItem( "return" );
        }
        public ClrCodeBuilder NextReturns( Object obj )
        {
            return this.NextReturns()
                .NextValue( obj );
        }
        /// <summary>
        /// trueBlock and falseBlock write their statements directly after the condition and after
        /// "else". Each is followed by EndStatement, so a callback must write its own braces if it
        /// needs more than one statement.
        /// </summary>
        public virtual ClrCodeBuilder NextIf( Action predication, Action trueBlock, Action falseBlock = null )
        {
            Checker.ArgumentNotNull( predication );
            Checker.ArgumentNotNull( trueBlock );
            this.NextItem( "if " ).NextParenthesis( predication );
            trueBlock();
            this.EndStatement();
            if ( falseBlock != null )
            {
                this.NextItem( "else" );
                falseBlock();
                this.EndStatement();
            }
            return this;
        }
        public ClrCodeBuilder NextVariableDefinition( Type type, String name )
        {
            Checker.ArgumentNotNull( name );
            // A null type is written as var. A type whose namespace is registered is written in
            // the None format, and any other type uses the builder's TypeFormat. Both calls pass
            // no namespace list.
            if ( type == null )
            {
                this.NextItem( "var" );
            }
            else
            {
                this.NextItem( type.ToTypeString( this._namespace.Contains( type.Namespace ) ? TypeStringFormats.None : this._type_format, null ) );
            }
            var founded = this.NextItem( name );
            return founded;
        }
        public ClrCodeBuilder NextComment( String text )
        {
            var founded = this.NextItem( " /* " + text.Replace( "*/", " * / " ) + " */ " );
            return founded;
        }
    }
}
