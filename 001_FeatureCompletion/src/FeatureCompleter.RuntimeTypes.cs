using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.CodeAnalysis;

namespace FeatureCompletion
{
	public partial class FeatureCompleter
	{
		/// <summary>
		/// Returns the text with the contents of its string and character literals taken out, so
		/// that characters inside quotes, such as "=", are not read as code.
		/// </summary>
		private static string TextWithoutStringLiterals(string text)
		{
			return Regex.Replace(text, @"@""(?:[^""]|"""")*""|""(?:[^""\\]|\\.)*""|'(?:[^'\\]|\\.)*'", match => match.Value.StartsWith("@") ? "@\"\"" : new string(match.Value[0], 2));
		}

		/// <summary>
		/// Returns the run-time type of a member's symbol: the handler type of an event, the return
		/// type of a method or the type of a property, with its type arguments filled in.
		/// </summary>
		private static Type GetClosedConstructedType(ISymbol memberSymbol)
		{
			var typeSymbol = (memberSymbol as IEventSymbol)?.Type ?? (memberSymbol as IMethodSymbol)?.ReturnType ?? (memberSymbol as IPropertySymbol)?.Type;
			return GetClosedConstructedType(GetRuntimeType(typeSymbol));
		}

		/// <summary>
		/// Closes a type that still holds generic parameters: each parameter becomes its first
		/// constraint that is itself closed, else object.
		/// </summary>
		private static Type GetClosedConstructedType(Type type)
		{
			if (type == null || !type.ContainsGenericParameters) return type;
			if (type.IsGenericParameter) return type.GetGenericParameterConstraints().FirstOrDefault(constraint => !constraint.ContainsGenericParameters) ?? typeof(object);
			if (type.IsArray) return GetClosedConstructedType(type.GetElementType()).MakeArrayType();
			if (type.IsByRef) return GetClosedConstructedType(type.GetElementType());
			return type.GetGenericTypeDefinition().MakeGenericType(type.GetGenericArguments().Select(GetClosedConstructedType).ToArray());
		}

		private static Type GetRuntimeType(ITypeSymbol typeSymbol)
		{
			if (typeSymbol is IArrayTypeSymbol arrayTypeSymbol) return GetRuntimeType(arrayTypeSymbol.ElementType)?.MakeArrayType();
			if (!(typeSymbol is INamedTypeSymbol namedTypeSymbol)) return null;
			var type = AppDomain.CurrentDomain.GetAssemblies()
				.Where(assembly => assembly.GetName().Name == namedTypeSymbol.ContainingAssembly?.Name)
				.Select(assembly => assembly.GetType(GetMetadataName(namedTypeSymbol.OriginalDefinition)))
				.FirstOrDefault(candidate => candidate != null);
			if (type == null || !namedTypeSymbol.IsGenericType || namedTypeSymbol.IsUnboundGenericType) return type;
			var typeArguments = namedTypeSymbol.TypeArguments.Select(GetRuntimeType).ToArray();
			return typeArguments.Contains(null) ? type : type.MakeGenericType(typeArguments);
		}

		private static string GetMetadataName(INamedTypeSymbol typeSymbol)
		{
			if (typeSymbol.ContainingType != null) return GetMetadataName(typeSymbol.ContainingType) + "+" + typeSymbol.MetadataName;
			return (typeSymbol.ContainingNamespace.IsGlobalNamespace ? "" : typeSymbol.ContainingNamespace.ToDisplayString() + ".") + typeSymbol.MetadataName;
		}
	}
}
