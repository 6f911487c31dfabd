/*
 * Gives hover tips in C# buffers through a provider that creates one source per text buffer. Each
 * source parses the current buffer text into a syntax tree, takes the token under the trigger
 * point and looks its text up in the feature table of an SfncLoader. A match returns the stored
 * description over the span of the syntax node at that point; any other token returns null, so
 * this source shows no tip. Each source also keeps a compilation that references the loaded
 * assemblies and holds only the most recently parsed tree.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.VisualStudio.Core.Imaging;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Language.Intellisense.AsyncCompletion;
using Microsoft.VisualStudio.Language.Intellisense.AsyncCompletion.Data;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Adornments;
using Microsoft.VisualStudio.Utilities;
using VmbNET;

namespace FeatureCompletion
{
    [Export(typeof(IAsyncQuickInfoSourceProvider))]
    [Name("Feature quick info provider")]
    [ContentType("CSharp")]
    [Order(After = "default")]
    internal sealed class FeatureQuickInfoSourceProvider : IAsyncQuickInfoSourceProvider
    {
        public IAsyncQuickInfoSource TryCreateQuickInfoSource(ITextBuffer textBuffer)
        {
            return new FeatureQuickInfoSource(textBuffer);
        }
    }

    internal sealed class FeatureQuickInfoSource : IAsyncQuickInfoSource
    {
        public static SfncLoader SfncLoader
        {
            get
            {
                return _sfncLoader;
            }
        }

        public FeatureQuickInfoSource(ITextBuffer textBuffer)
        {
            _textBuffer = textBuffer;
            // Reuses the completer's loader when it has one, so the embedded table is not parsed a
            // second time. Otherwise a new loader is built, and each new source sets the static
            // field again.
            if (FeatureCompleter.SfncLoader == null)
            {
                _sfncLoader = new SfncLoader();
            }
            else
            {
                _sfncLoader = FeatureCompleter.SfncLoader;
            }

            // It seems IsDynamic assemblies must be removed because they do not have a Location property,
            // something the following statement depends upon.
            var nonDynamicAssemblies = AppDomain.CurrentDomain.GetAssemblies().Where(assembly => !assembly.IsDynamic);
            var assemblies = nonDynamicAssemblies.Select(assembly => MetadataReference.CreateFromFile(assembly.Location));

            _compilation = CSharpCompilation.Create("CompilationAssembly")
                .AddReferences(assemblies)
                .AddReferences(MetadataReference.CreateFromFile(typeof(IVmbSystem).Assembly.Location));
        }

        public void Dispose()
        {
        }

        public async Task<QuickInfoItem> GetQuickInfoItemAsync(IAsyncQuickInfoSession session, CancellationToken cancellationToken)
        {
            // One snapshot is parsed and positioned in, so an edit made meanwhile cannot shift the
            // trigger point away from the parsed tree.
            ITextSnapshot snapshot = _textBuffer.CurrentSnapshot;
            SyntaxTree newTree = SyntaxFactory.ParseSyntaxTree(snapshot.GetText());
            // The compilation holds at most one tree: the first call adds it, and later calls
            // replace the single existing tree, which Single would reject if there were more.
            _compilation = _compilation.SyntaxTrees.Count() == 0
                ? _compilation.AddSyntaxTrees(new[] { newTree })
                : _compilation.ReplaceSyntaxTree(_compilation.SyntaxTrees.Single(), newTree);

            // Value throws if the trigger point cannot be mapped into this snapshot.
            int position = session.GetTriggerPoint(snapshot).Value.Position;
            SyntaxNode root = await newTree.GetRootAsync(cancellationToken);
            // The token's text is the lookup key, but the tip covers the span of the enclosing
            // node that FindNode returns, not just the token.
            SyntaxNode node = root.FindNode(Microsoft.CodeAnalysis.Text.TextSpan.FromBounds(position, position));
            SyntaxToken token = root.FindToken(position);

            Microsoft.CodeAnalysis.Text.TextSpan span = node.Span;

            // The key is the exact token text, so the match is case-sensitive. The tracking span
            // is edge-exclusive, so text typed at its ends does not widen it.
            return await Task.FromResult(
                _sfncLoader.FeatureNameToSfncTypeAndDescription.TryGetValue(token.Text, out (string sfncType, ContainerElement quickInfoContent) description)
                    ? new QuickInfoItem(snapshot.CreateTrackingSpan(new Span(span.Start, span.Length), SpanTrackingMode.EdgeExclusive), description.quickInfoContent)
                    : null);
        }

        private ITextBuffer _textBuffer = null;

        CSharpCompilation _compilation = null;

        private static SfncLoader _sfncLoader = null;

        private ImageElement _featureNameCompletionItemIcon = new ImageElement(new ImageId(new Guid("ae27a6b0-e345-4288-96df-5eaf394ee369"), 2429), "Feature icon");
    }
}
