/*
 * Declares attribute types that only carry metadata for whatever reads them, and none of them has
 * behavior of its own. The parameterless ones are pure markers. The others store their constructor
 * arguments in properties with private setters, so the values are fixed once the attribute is
 * built. AttributeUsage limits each one to properties, methods, parameters, classes or the
 * assembly. AllowMultiple lets several instances of the same attribute sit on one class or
 * assembly.
 */
using System;

namespace Common.Annotations
{
	/// <summary>
	/// ASP.NET DataFields attribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
	public sealed class AspDataFieldsAttribute : Attribute
	{
	}

	/// <summary>
	/// ASP.NET method property attribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class AspMethodPropertyAttribute : Attribute
	{
	}

	/// <summary>
	/// ASP.NET attribute value (markup attribute, html attribute, style attribute, etc)
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class AspRequiredAttributeAttribute : Attribute
	{
		/// <summary>
		/// The string is stored exactly as given, and the constructor itself does no null check.
		/// </summary>
		public AspRequiredAttributeAttribute([NotNull] string attribute)
		{
			Attribute = attribute;
		}

		[NotNull]
		public string Attribute { get; private set; }
	}

	/// <summary>
	/// ASP.NET type property attribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class AspTypePropertyAttribute : Attribute
	{
		/// <summary>
		/// This attribute requires the flag as a constructor argument, unlike the marker attributes
		/// around it, so every use must state true or false explicitly.
		/// </summary>
		public AspTypePropertyAttribute(bool createConstructorReferences)
		{
			CreateConstructorReferences = createConstructorReferences;
		}

		public bool CreateConstructorReferences { get; private set; }
	}

	/// <summary>
	/// RazorGenerator attribute for adding a namespace to the generated view's initial using statement.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class RazorImportNamespaceAttribute : Attribute
	{
		/// <summary>
		/// AllowMultiple on this class lets an assembly carry one instance per name, and each
		/// instance holds exactly one name.
		/// </summary>
		public RazorImportNamespaceAttribute([NotNull] string name)
		{
			Name = name;
		}

		[NotNull]
		public string Name { get; private set; }
	}

	/// <summary>
	/// RazorGenerator directive attribute to support directives added by MVC 5.1.
	/// </summary>
	/// <remarks>
	/// See http://www.asp.net/mvc/overview/releases/mvc51-release-notes#Directives.
	/// </remarks>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class RazorInjectionAttribute : Attribute
	{
		/// <summary>
		/// Both arguments are plain strings taken by position, Type first and FieldName second, and
		/// nothing checks which one is which.
		/// </summary>
		public RazorInjectionAttribute([NotNull] string type, [NotNull] string fieldName)
		{
			Type = type;
			FieldName = fieldName;
		}

		[NotNull]
		public string Type { get; private set; }

		[NotNull]
		public string FieldName { get; private set; }
	}

	/// <summary>
	/// RazorGenerator directive attribute to support future directives without an API-breaking change.
	/// </summary>
	/// <remarks>
	/// See http://www.asp.net/mvc/overview/releases/mvc51-release-notes#Directives.
	/// </remarks>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class RazorDirectiveAttribute : Attribute
	{
		/// <summary>
		/// Keeps the directive text verbatim, with no parsing or validation.
		/// </summary>
		public RazorDirectiveAttribute([NotNull] string directive)
		{
			Directive = directive;
		}

		[NotNull]
		public string Directive { get; private set; }
	}

	/// <summary>
	/// RazorGenerator helper attribute for common coding patterns with helper methods.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RazorHelperCommonAttribute : Attribute
	{
	}

	/// <summary>
	/// RazorGenerator attribute for a property used to specify a layout page.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class RazorLayoutAttribute : Attribute
	{
	}

	/// <summary>
	/// RazorGenerator attribute for a method that writes literals to the response stream.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RazorWriteLiteralMethodAttribute : Attribute
	{
	}

	/// <summary>
	/// RazorGenerator attribute for a method that writes objects to the response stream.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RazorWriteMethodAttribute : Attribute
	{
	}

	/// <summary>
	/// RazorGenerator attribute for a method parameter that writes objects to the response stream.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class RazorWriteMethodParameterAttribute : Attribute
	{
	}

	/// <summary>
	/// Prevents reordering of a member value.
	/// </summary>
	/// <remarks>
	/// Apply to an enum or constant member, indicates that its value should
	/// be considered to be an inherent part of the definition.
	/// 
	/// It may not be reordered in the source, nor may a new override be added.
	/// </remarks>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class NoReorder : Attribute
	{
	}
}
