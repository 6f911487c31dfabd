/*
 * Exports, for C# content, the provider through which the editor's completion system obtains
 * FeatureCompletionSource instances.
 */
using System.Collections.Immutable;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Language.Intellisense.AsyncCompletion;
using Microsoft.VisualStudio.Language.Intellisense.AsyncCompletion.Data;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Adornments;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;

namespace FeatureCompletion
{
    [Export(typeof(IAsyncCompletionSourceProvider))]
    [ContentType("CSharp")]
    [Name("Feature completion source")]
    internal class FeatureCompletionSourceProvider : IAsyncCompletionSourceProvider
    {
        /// <summary>
        /// Each call returns a new source, so no state passes between calls.
        /// </summary>
        public IAsyncCompletionSource GetOrCreate(ITextView textView)
            => new FeatureCompletionSource();
    }
}
