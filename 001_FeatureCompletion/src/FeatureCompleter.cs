/*
 * Builds completion lists for dotted member chains typed after a camera feature name, using
 * feature names and type strings from a shared SfncLoader. The constructor prepares the
 * feature-name list, one member list per feature type string, and a Roslyn compilation over the
 * loaded assemblies. GetCompletionStartDataAsync matches the text before the caret and splits the
 * chain into sections. It resolves the chain's type through the syntax tree, the semantic model or
 * reflection, and stores the sections and a command flag in fields. GetCompletionContext must
 * follow a start call that returned true; it consumes those fields and returns the items for the
 * chain.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.VisualStudio.Core.Imaging;
using Microsoft.VisualStudio.Language.Intellisense.AsyncCompletion;
using Microsoft.VisualStudio.Language.Intellisense.AsyncCompletion.Data;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Adornments;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using VmbNET;

namespace FeatureCompletion
{
	public partial class FeatureCompleter
	{
		/// <summary>
		/// Exposes the loader shared by every instance; it is static, so the most recently
		/// constructed completer decides which loader all of them use.
		/// </summary>
		public static SfncLoader SfncLoader => _sfncLoader;

		public FeatureCompleter(IAsyncCompletionSource asyncCompletionSource)
		{
			// The completion source is stored first because ReadFeatureCompletionItems passes it
			// to every item it builds.
			_asyncCompletionSource = asyncCompletionSource;

			// Reuses the loader of FeatureQuickInfoSource when it already has one, so both read
			// the same feature table; otherwise a new one is created.
			if (FeatureQuickInfoSource.SfncLoader == null) _sfncLoader = new SfncLoader();
			else _sfncLoader = FeatureQuickInfoSource.SfncLoader;

			// One item per feature name, built once; GetCompletionContext returns this list when
			// no section precedes the final dot.
			_featureNameCompletions = _sfncLoader.FeatureNameToSfncTypeAndDescription.Keys
				.Select(featureName => new CompletionItem(featureName, asyncCompletionSource))
				.ToImmutableArray();
			ReadFeatureCompletionItems();

			// Dynamic assemblies are skipped because they have no file location to build a
			// metadata reference from; the assembly of IVmbSystem is added explicitly so VmbNET
			// types bind.
			_compilation = CSharpCompilation.Create("CompilationAssembly")
				.AddReferences(AppDomain.CurrentDomain.GetAssemblies()
					.Where(assembly => !assembly.IsDynamic)
					.Select(assembly => MetadataReference.CreateFromFile(assembly.Location)))
				.AddReferences(MetadataReference.CreateFromFile(typeof(IVmbSystem).Assembly.Location));
		}

		/// <summary>
		/// Builds the completion list of interface members for each feature type string such as
		/// "Float". It also builds the map from those strings to the interface types that later
		/// resolution starts from.
		/// </summary>
		private void ReadFeatureCompletionItems()
		{
			_sfncFeatureTypeToFeatureType = new Dictionary<string, Type> {
				{ "Float", typeof(IFloatFeature) },
				{ "Enumeration", typeof(IEnumFeature) },
				{ "Command", typeof(ICommandFeature) },
				{ "Boolean", typeof(IBoolFeature) },
				{ "Integer", typeof(IIntFeature) },
				{ "Register", typeof(IRawFeature) },
				{ "String", typeof(IStringFeature) },
			};
			// The inverse map drives the loop below; its values become the keys of
			// _featureTypeToCompletions.
			var featureTypeToSfncFeatureType = new Dictionary<Type, string> {
				{ typeof(IFloatFeature), "Float" },
				{ typeof(IEnumFeature), "Enumeration" },
				{ typeof(ICommandFeature), "Command" },
				{ typeof(IBoolFeature), "Boolean" },
				{ typeof(IIntFeature), "Integer" },
				{ typeof(IRawFeature), "Register" },
				{ typeof(IStringFeature), "String" },
			};

			_featureTypeToCompletions = new Dictionary<string, ImmutableArray<CompletionItem>>();
			// Properties, methods and events are kept, but accessor methods (get_, set_, add_,
			// remove_) are dropped so each property and event appears once under its own name and
			// icon. Reflection on an interface lists only that interface's own members, so these
			// IFeature members are appended to each list.
			var iFeatureCompletions = typeof(IFeature).GetMembers()
					.Where(memberInfo =>
						(memberInfo.MemberType == MemberTypes.Property ||
						memberInfo.MemberType == MemberTypes.Method ||
						memberInfo.MemberType == MemberTypes.Event) &&
						(!(memberInfo.MemberType == MemberTypes.Method) ||
						(!memberInfo.Name.StartsWith("get_") &&
						!memberInfo.Name.StartsWith("set_") &&
						!memberInfo.Name.StartsWith("add_") &&
						!memberInfo.Name.StartsWith("remove_"))))
					.Select(memberInfo => 
						new CompletionItem(memberInfo.Name, _asyncCompletionSource, 
							memberInfo.MemberType == MemberTypes.Property ? _propertyCompletionItemIcon :
							memberInfo.MemberType == MemberTypes.Method ? _methodCompletionItemIcon :
							memberInfo.MemberType == MemberTypes.Event ? _eventCompletionItemIcon : _propertyCompletionItemIcon
						))
					.ToList();
			foreach (var type in featureTypeToSfncFeatureType)
			{
				var completions = type.Key.GetMembers()
					.Where(memberInfo =>
						(memberInfo.MemberType == MemberTypes.Property ||
						memberInfo.MemberType == MemberTypes.Method ||
						memberInfo.MemberType == MemberTypes.Event) &&
						(!(memberInfo.MemberType == MemberTypes.Method) ||
						(!memberInfo.Name.StartsWith("get_") &&
						!memberInfo.Name.StartsWith("set_") &&
						!memberInfo.Name.StartsWith("add_") &&
						!memberInfo.Name.StartsWith("remove_"))))
					.Select(memberInfo => 
						new CompletionItem(memberInfo.Name, _asyncCompletionSource, 
							memberInfo.MemberType == MemberTypes.Property ? _propertyCompletionItemIcon :
							memberInfo.MemberType == MemberTypes.Method ? _methodCompletionItemIcon :
							memberInfo.MemberType == MemberTypes.Event ? _eventCompletionItemIcon : _propertyCompletionItemIcon
						))
					.ToList();
				completions.AddRange(iFeatureCompletions);

				// this is a compromise, because I can't quickly find a faster way to do it
				string fakeText = "{Type: "+ type.Key.Name+ "}";
				// Adds a display-only entry such as "{Type: IFloatFeature}" naming the type; its
				// sort text starts with AAA to place it near the top of the list.
				completions.Add(new CompletionItem(fakeText, _asyncCompletionSource, ImageElement.Empty, ImmutableArray<CompletionFilter>.Empty, string.Empty, "", "AAA"+fakeText, fakeText, fakeText, ImmutableArray<ImageElement>.Empty));

				// Keyed by the type string, so GetCompletionContext can look the list up from a
				// feature's Item1.
				_featureTypeToCompletions[type.Value] = completions.ToImmutableArray();
			}
		}

		/// <summary>
		/// Returns whether completion should start; on true it leaves _sections and
		/// _useCommandExecutionCompletion for GetCompletionContext. The program text is only read
		/// and parsed when at least one section precedes the final dot.
		/// </summary>
		public async Task<bool> GetCompletionStartDataAsync(string textBeforeCaret, Lazy<string> lazyProgramText, CancellationToken cancellationToken)
		{
			// Matches a dotted chain ending in "." plus an optional partial word as the completion
			// filter; group 1 captures each ".Member" or ".Member(args)" section, so "Width.Get"
			// yields one section. Multiline lets ^ match at the start of the last line, and \z
			// holds the match to the end of the text, at the caret.
			var match = Regex.Match(textBeforeCaret, @"^\s*(?:[\w|_][\w|_\d]+)?(\.[\w|_][\w|_\d]+(?:\([^.,]*\))?)*\.(?<filter>[\w|_][\w|_\d]*)?\s*\z", RegexOptions.Multiline);
			if (!match.Success) return false;
			
			var patternParenthesisWithAnyContent = "(\\(.*\\))";
			// Strips any argument list from each section, so ".Get()" becomes "Get" and ".Width"
			// stays "Width".
			var sections = match.Groups[1].Captures.Cast<Capture>().Select(capture => capture.Value).Select(section => Regex.Match(section, @"([\w|_]+)(" + patternParenthesisWithAnyContent + ")?$").Groups[1].Value).ToArray();
			// The flag is reset on every matched call, so a command choice from an earlier call
			// does not carry over.
			_useCommandExecutionCompletion = false;
			_sections = sections;

			// With no sections, as in "camera.Wi" where "Wi" is the filter, the feature-name list
			// applies and no parsing is needed.
			if (sections.Length == 0) return true;

			// Solution for finding types relies on the syntax node containing the statement
			var programText = lazyProgramText.Value;
			var syntaxTree = CSharpSyntaxTree.ParseText(programText);
			// AddSyntaxTrees returns a new compilation, so _compilation keeps only the references
			// and each call binds against the current text alone.
			var semanticModel = _compilation.AddSyntaxTrees(syntaxTree).GetSemanticModel(syntaxTree);
			// Steps back over the filter and the final dot to the last character of the chain: for
			// "cam.Width.Ge" the length 12, minus filter 2, minus 2 gives 8, the "h" of Width.
			var endOfPriorStatementPosition = textBeforeCaret.Length - match.Groups["filter"].Length - 2;
			var priorNode = (await syntaxTree.GetRootAsync(cancellationToken)).FindToken(endOfPriorStatementPosition);
			// A token inside a documentation comment gives no completion; a token in other
			// directive trivia is resolved like code.
			if (priorNode.Parent.IsPartOfStructuredTrivia())
			{
				var structuralNode = priorNode.Parent.Ancestors().Last(ancestor => ancestor is LineDirectiveTriviaSyntax || ancestor is DocumentationCommentTriviaSyntax || ancestor is IfDirectiveTriviaSyntax || ancestor is EndIfDirectiveTriviaSyntax || ancestor is PragmaWarningDirectiveTriviaSyntax);
				if (structuralNode is DocumentationCommentTriviaSyntax) return false;
			}
			// Outside any statement (a field initializer or an expression-bodied member) there is
			// no statement to resolve the chain in, so completion is not offered.
			var nodeStatement = priorNode.Parent.Ancestors().FirstOrDefault(ancestor => ancestor is StatementSyntax);
			if (nodeStatement == null) return false;
			
			// Start and end of the section text within the match, used below to test the chain for
			// an assignment.
			var firstSectionCaptureStartIndex = match.Groups[1].Captures[0].Index;
			var lastSectionCaptureEndIndex = (match.Groups[1].Captures[sections.Length-1].Index+ match.Groups[1].Captures[sections.Length-1].Length);

			Type type;
			// A single section naming a Command feature, in a statement ending in Execute();, is
			// completed with the members of Task; the flag tells GetCompletionContext to build
			// that list.
			if (nodeStatement.ToString().EndsWith("Execute();") && sections.Length == 1 && _sfncLoader.FeatureNameToSfncTypeAndDescription.TryGetValue(sections[0], out var commandFeature) && commandFeature.Item1 == "Command")
			{
				_useCommandExecutionCompletion = true;
				type = typeof(Task);
			}
			else if (nodeStatement.ToString().EndsWith(";") && !TextWithoutStringLiterals(programText.Substring(firstSectionCaptureStartIndex, lastSectionCaptureEndIndex - firstSectionCaptureStartIndex)).Contains("=") &&
				sections.Length == 1 && _sfncLoader.FeatureNameToSfncTypeAndDescription.TryGetValue(sections[0], out var feature))
			{
				// A lone known feature, in a statement whose section text (passed through
				// TextWithoutStringLiterals) holds no "=", resolves straight to the interface for
				// its type string.
				type = _sfncFeatureTypeToFeatureType[feature.Item1];
			}
			else if (semanticModel.GetSymbolInfo(nodeStatement.DescendantNodes().First()).Symbol?.ContainingSymbol != null)
			{
				// The containing symbol of the statement's first descendant node is taken as the
				// type the chain starts from, and its first member named by the first section is
				// resolved.
				ITypeSymbol typeSymbol = (ITypeSymbol)semanticModel.GetSymbolInfo(nodeStatement.DescendantNodes().First()).Symbol.ContainingSymbol;
				// Events are tried first, then methods, then properties; a type with no member of
				// that name leaves the type null, and the chain unresolved.
				type = GetClosedConstructedType(typeSymbol.GetMembers(sections[0]).FirstOrDefault() as IEventSymbol ?? (ISymbol)(typeSymbol.GetMembers(sections[0]).FirstOrDefault() as IMethodSymbol) ?? typeSymbol.GetMembers(sections[0]).FirstOrDefault() as IPropertySymbol);
				// Later sections are followed by reflection on the resolved type; the walk stops
				// at the first name the type lacks, keeping the last type found.
				for (var sectionIndex = 1; sectionIndex < sections.Length; sectionIndex++)
				{
					var member = type?.GetMember(sections[sectionIndex]).FirstOrDefault();
					if (member == null) break;
					type = GetClosedConstructedType((member as EventInfo)?.EventHandlerType ?? (member as MethodInfo)?.ReturnType ?? (member as PropertyInfo)?.PropertyType);
				}

				// Only chains of two or more sections that resolve to a type go on.
				if (sections.Length <= 1 || type == null) return false;

			}
			else
			{
				// Takes the last sections.Length + 1 dot-separated pieces, the sections and the
				// filter, so the first piece is the first section, the feature name that
				// GetCompletionContext starts from; for "x.B.C." with two sections this is B, C and
				// the empty filter.
				var sectionTextParts = textBeforeCaret.Split('.').Reverse().Take(sections.Length + 1).Reverse().ToArray();
				// A piece that is not a known feature name gives no completion.
				if (!_sfncLoader.FeatureNameToSfncTypeAndDescription.TryGetValue(sectionTextParts[0], out var firstFeature)) return false;
				// Resolution starts from the feature interface; the loop looks up each section,
				// the first one included, as a public instance member and stops at the first name
				// the current type lacks.
				type = _sfncFeatureTypeToFeatureType[firstFeature.Item1];
				for (var sectionIndex = 0; sectionIndex < sections.Length; sectionIndex++)
				{
					var member = type.GetMember(sections[sectionIndex], BindingFlags.Public | BindingFlags.Instance).FirstOrDefault();
					if (member == null) break;
					type = (member as EventInfo)?.EventHandlerType ?? (member as MethodInfo)?.ReturnType ?? (member as PropertyInfo)?.PropertyType;
					if (type == null) break;
				}

				if (type == null) return false;
			}

			// A delegate type, such as an event's handler type, is replaced by the return type of
			// its Invoke method, so the list shows members of what calling it returns.
			if (typeof(MulticastDelegate).IsAssignableFrom(type) && type.GetMembers().Any(member => member.Name == "Invoke"))
			{
				type = (type.GetMembers().First(member => member.Name == "Invoke") as MethodInfo).ReturnType;
			}
			// Members of the type and of all its interfaces, with accessor and operator methods
			// dropped; MemberComparer keeps one member per name, so overloads give a single item.
			var completionItems = type.GetMembers(BindingFlags.Instance | BindingFlags.Public).Concat(type.GetInterfaces().SelectMany(interfaceType => interfaceType.GetMembers(BindingFlags.Instance | BindingFlags.Public)))
				.Where(memberInfo =>
					(memberInfo.MemberType == MemberTypes.Property ||
					memberInfo.MemberType == MemberTypes.Method ||
					memberInfo.MemberType == MemberTypes.Event) &&
					(!(memberInfo.MemberType == MemberTypes.Method) ||
						(!memberInfo.Name.StartsWith("get_") &&
						!memberInfo.Name.StartsWith("set_") &&
						!memberInfo.Name.StartsWith("add_") &&
						!memberInfo.Name.StartsWith("remove_") &&
						!memberInfo.Name.StartsWith("op_"))))
				.ToHashSet(new MemberComparer())
				.Select(memberInfo =>
					new CompletionItem(memberInfo.Name, _asyncCompletionSource,
						memberInfo.MemberType == MemberTypes.Property ? _propertyCompletionItemIcon :
						memberInfo.MemberType == MemberTypes.Method ? _methodCompletionItemIcon :
						memberInfo.MemberType == MemberTypes.Event ? _eventCompletionItemIcon : _propertyCompletionItemIcon
					))
				.ToList();

			// this is a compromise, because I can't quickly find a faster way to do it
			var abstractTypeName = type.Name;
			// A generic name is rewritten from its backtick form, so Task`1 with argument Int32
			// becomes Task<Int32>.
			if (type.Name.IndexOf("`") > -1)
			{
				abstractTypeName = abstractTypeName.Substring(0, abstractTypeName.IndexOf("`"));
				abstractTypeName += "<";
				string sectionNameSeparator = "";
				foreach (var genericType in type.GenericTypeArguments)
				{
					abstractTypeName += sectionNameSeparator + genericType.Name;
					sectionNameSeparator = ", ";
				}
				abstractTypeName += ">";
			}
			var fakeText = "{Type: "+ abstractTypeName + "}";
			// Display-only type entry, built like the ones in ReadFeatureCompletionItems.
			completionItems.Add(new CompletionItem(fakeText, _asyncCompletionSource, ImageElement.Empty, ImmutableArray<CompletionFilter>.Empty, string.Empty, "", "AAA" + fakeText, fakeText, fakeText, ImmutableArray<ImageElement>.Empty));
			Debug.WriteLine("abstract type - " + type?.Name);
			Debug.WriteLine("concrete type - " + type.FindConstructedTypeOfIUpdateableThroughInterface()?.AsType()?.Name);
			Debug.WriteLine("section ends");

			return true;
		}

		/// <summary>
		/// Must follow a GetCompletionStartDataAsync call that returned true; _sections is read and
		/// cleared here, so the stored chain is used once.
		/// </summary>
		public CompletionContext GetCompletionContext()
		{
			var sections = _sections;
			_sections = null;

			// Nothing lies between the leading word and the final dot, so feature names are
			// offered.
			if (sections.Length == 0) return new CompletionContext(_featureNameCompletions);

			if (sections.Length == 1)
			{
				// The Task list is rebuilt on each call, deduplicated by name and filtered like
				// the other member lists.
				if (_useCommandExecutionCompletion && SfncLoader.FeatureNameToSfncTypeAndDescription[sections[0]].Item1 == "Command")
				{
					var completions = typeof(Task).GetMembers()
						.ToHashSet(new MemberComparer())
						.Where(memberInfo =>
							(memberInfo.MemberType == MemberTypes.Property ||
							memberInfo.MemberType == MemberTypes.Method ||
							memberInfo.MemberType == MemberTypes.Event) &&
							(!(memberInfo.MemberType == MemberTypes.Method) ||
							(!memberInfo.Name.StartsWith("get_") &&
							!memberInfo.Name.StartsWith("set_") &&
							!memberInfo.Name.StartsWith("add_") &&
							!memberInfo.Name.StartsWith("remove_") &&
							!memberInfo.Name.StartsWith("op_"))))
						.Select(memberInfo =>
							new CompletionItem(memberInfo.Name, _asyncCompletionSource,
								memberInfo.MemberType == MemberTypes.Property ? _propertyCompletionItemIcon :
								memberInfo.MemberType == MemberTypes.Method ? _methodCompletionItemIcon :
								memberInfo.MemberType == MemberTypes.Event ? _eventCompletionItemIcon : _propertyCompletionItemIcon
							))
						.ToList();
					// Cleared here and on the path below so the next chain starts without the
					// command flag.
					_useCommandExecutionCompletion = false;

					// this is a compromise, because I can't quickly find a faster way to do it
					var fakeText = "{Type: " + typeof(Task).Name + "}";
					completions.Add(new CompletionItem(fakeText, _asyncCompletionSource, ImageElement.Empty, ImmutableArray<CompletionFilter>.Empty, string.Empty, "", "AAA" + fakeText, fakeText, fakeText, ImmutableArray<ImageElement>.Empty));
					return new CompletionContext(completions.ToImmutableArray());
				}

				_useCommandExecutionCompletion = false;
				// A single known feature gets the precomputed list for its type string; an unknown
				// name gets an empty list.
				return new CompletionContext(_sfncLoader.FeatureNameToSfncTypeAndDescription.TryGetValue(sections[0], out var featureSfncType) 
					? _featureTypeToCompletions[featureSfncType.Item1] : ImmutableArray<CompletionItem>.Empty);
			}

			var currentCompletions = new List<CompletionItem>();
			// A first section that is not a known feature name (a chain that start resolved through
			// the semantic model) gives no items.
			if (!_sfncLoader.FeatureNameToSfncTypeAndDescription.TryGetValue(sections[0], out var firstFeature)) return new CompletionContext(ImmutableArray<CompletionItem>.Empty);
			Type type = _sfncFeatureTypeToFeatureType[firstFeature.Item1];
			// Section 0 is the feature itself, so the member walk starts at index 1.
			var sectionIndex = 1;
			for (; sectionIndex < sections.Length; sectionIndex++)
			{
				var members = type.GetMembers(BindingFlags.Instance | BindingFlags.Public).Concat(type.GetInterfaces().SelectMany(interfaceType => interfaceType.GetMembers(BindingFlags.Instance | BindingFlags.Public)))
					.Where(memberInfo => memberInfo.Name == sections[sectionIndex]).ToArray();
				// An unknown name ends the walk early, leaving sectionIndex short of the length so
				// no items are produced.
				if (members.Count() <= 0) break;

				var selectedMember = members[0];
				// Resolves through the declaring type by name: a property gives its getter's
				// return type, a method the return type of the first method so named, anything
				// else the event handler type.
				type = selectedMember.MemberType == MemberTypes.Property ? selectedMember.DeclaringType.GetProperties().First(memberInfoCandidate => memberInfoCandidate.Name == selectedMember.Name).GetMethod.ReturnType :
					selectedMember.MemberType == MemberTypes.Method ? selectedMember.DeclaringType.GetMethods().First(memberInfoCandidate => memberInfoCandidate.Name == selectedMember.Name).ReturnType :
					selectedMember.DeclaringType.GetEvents().First(memberInfoCandidate => memberInfoCandidate.Name == selectedMember.Name).EventHandlerType;
			}

			// Only a fully resolved chain yields items; with sections Width and Get, Width must be
			// a known feature and Get a member of its interface.
			if (sectionIndex == sections.Length)
			{
				currentCompletions = type.GetMembers(BindingFlags.Instance | BindingFlags.Public).Concat(type.GetInterfaces().SelectMany(interfaceType => interfaceType.GetMembers(BindingFlags.Instance | BindingFlags.Public)))
					.ToHashSet(new MemberComparer())
					.Where(memberInfo =>
						(memberInfo.MemberType == MemberTypes.Property ||
						memberInfo.MemberType == MemberTypes.Method ||
						memberInfo.MemberType == MemberTypes.Event) &&
						(!(memberInfo.MemberType == MemberTypes.Method) ||
						(!memberInfo.Name.StartsWith("get_") &&
						!memberInfo.Name.StartsWith("set_") &&
						!memberInfo.Name.StartsWith("add_") &&
						!memberInfo.Name.StartsWith("remove_") &&
						!memberInfo.Name.StartsWith("op_"))))
					.Select(memberInfo =>
						new CompletionItem(memberInfo.Name, _asyncCompletionSource,
							memberInfo.MemberType == MemberTypes.Property ? _propertyCompletionItemIcon :
							memberInfo.MemberType == MemberTypes.Method ? _methodCompletionItemIcon :
							memberInfo.MemberType == MemberTypes.Event ? _eventCompletionItemIcon : _propertyCompletionItemIcon
						))
					.ToList();
				var fixedTypeName = type.Name;
				// Same backtick rewrite as in GetCompletionStartDataAsync, taken from the last
				// backtick.
				if (fixedTypeName.LastIndexOf("`") > -1)
				{
					fixedTypeName = fixedTypeName.Substring(0, fixedTypeName.LastIndexOf("`"));
					fixedTypeName += "<";
					string sectionNameSeparator = "";
					foreach (var genericType in type.GenericTypeArguments)
					{
						fixedTypeName += sectionNameSeparator + genericType.Name;
						sectionNameSeparator = ", ";
					}
					fixedTypeName += ">";
				}
				var fakeText = "{Type: " + fixedTypeName + "}";
				// Display-only type entry naming the resolved type.
				currentCompletions.Add(new CompletionItem(fakeText, _asyncCompletionSource, ImageElement.Empty, ImmutableArray<CompletionFilter>.Empty, string.Empty, "", "AAA" + fakeText, fakeText, fakeText, ImmutableArray<ImageElement>.Empty));
			}

			return new CompletionContext(currentCompletions.ToImmutableArray());
		}

		public ContainerElement GetDescriptionContainerElement(CompletionItem item)
		{
			// Only feature-name items have a description; the dictionary indexer throws
			// KeyNotFoundException for any other display text.
			return new ContainerElement(ContainerElementStyle.Stacked, _sfncLoader.FeatureNameToSfncTypeAndDescription[item.DisplayText].Item2);
		}
		
		/// <summary>
		/// Treats members as equal when their names match, so overloads and same-named members from
		/// different interfaces collapse to one entry.
		/// </summary>
		private class MemberComparer : IEqualityComparer<MemberInfo>
		{
			public bool Equals(MemberInfo left, MemberInfo right)
            {
				return left.Name == right.Name;
            }

			public int GetHashCode(MemberInfo memberInfo)
            {
				return memberInfo.Name.GetHashCode();
            }
        }
        internal static bool ValidateType(ITypeSymbol typeSymbol)
        {
			// True only for a type named IOpenCamera whose immediate namespace segment is VmbNET;
			// Name holds just the last segment of a nested namespace.
			return typeSymbol.Name == "IOpenCamera" && typeSymbol.ContainingNamespace.Name == "VmbNET";
		}

		/// <summary>
		/// One item per feature name, shared across calls.
		/// </summary>
		ImmutableArray<CompletionItem> _featureNameCompletions;
		/// <summary>
		/// Member lists keyed by feature type string, such as "Integer".
		/// </summary>
		Dictionary<string, ImmutableArray<CompletionItem>> _featureTypeToCompletions;

		/// <summary>
		/// Maps feature type strings to VmbNET interfaces; feature chains are resolved starting
		/// from these.
		/// </summary>
		Dictionary<string, Type> _sfncFeatureTypeToFeatureType;

		/// <summary>
		/// Icons per member kind, used by every member list built here.
		/// </summary>
		private ImageElement _propertyCompletionItemIcon = new ImageElement(new ImageId(new Guid("ae27a6b0-e345-4288-96df-5eaf394ee369"), 2429), "Property icon");
		private ImageElement _methodCompletionItemIcon = new ImageElement(new ImageId(new Guid("ae27a6b0-e345-4288-96df-5eaf394ee369"), 1874), "Method icon");
		private ImageElement _eventCompletionItemIcon = new ImageElement(new ImageId(new Guid("ae27a6b0-e345-4288-96df-5eaf394ee369"), 1142), "Event icon");


		/// <summary>
		/// Holds references only; parsed program text is added to copies of it per request.
		/// </summary>
		private CSharpCompilation _compilation;
		/// <summary>
		/// Chain set by GetCompletionStartDataAsync and consumed by GetCompletionContext.
		/// </summary>
		private string[] _sections;
		/// <summary>
		/// True when the chain is a lone command feature in an Execute(); statement.
		/// </summary>
		private bool _useCommandExecutionCompletion;

		private IAsyncCompletionSource _asyncCompletionSource;
		/// <summary>
		/// Static, so all completers share one loader and each constructor may replace it.
		/// </summary>
		private static SfncLoader _sfncLoader;
	}
}
