/*
 * Connects the editor's async completion calls to a FeatureCompleter held in one static field that
 * every instance shares. InitializeCompletion passes the completer the text up to the caret and
 * lets its answer decide whether this source takes part. The two later calls ask the same
 * completer for the items and for one item's description. The first instance creates the completer
 * and hands itself to it as a JoinableTaskContext, and InitializeCompletion runs the completer's
 * async check on that context.
 */
using System;
using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.VisualStudio.Core.Imaging;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Language.Intellisense.AsyncCompletion;
using Microsoft.VisualStudio.Language.Intellisense.AsyncCompletion.Data;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Adornments;
using Microsoft.VisualStudio.Threading;

namespace FeatureCompletion
{
    public class FeatureCompletionSource : JoinableTaskContext, IAsyncCompletionSource
    {
        public FeatureCompletionSource()
        {
            // Only the first instance creates the completer; later instances reuse it, so the
            // context the completer holds is that first instance.
            if (_featureCompleter == null)
            {
                _featureCompleter = new FeatureCompleter(this);
            }
        }

        public CompletionStartData InitializeCompletion(CompletionTrigger trigger, SnapshotPoint triggerLocation, CancellationToken cancellationToken)
        {
            // The text runs from the start of the document, so that positions in it are
            // positions in the document text that the completer parses.
            var spanBeforeCaret = new SnapshotSpan(new SnapshotPoint(triggerLocation.Snapshot, 0), triggerLocation);
            string textBeforeCaret = triggerLocation.Snapshot.GetText(spanBeforeCaret);
            // Run blocks the calling thread until the check finishes. The full document text is
            // wrapped in a Lazy, so it is read from the snapshot only if the completer asks for
            // it.
            if (new JoinableTaskFactory(this).Run<bool>(async () =>
                await _featureCompleter.GetCompletionStartDataAsync(textBeforeCaret, new Lazy<string>(() => triggerLocation.Snapshot.GetText()), cancellationToken)))
            {
                // The applicable span is empty and starts at the caret.
                return new CompletionStartData(CompletionParticipation.ProvidesItems, new SnapshotSpan(triggerLocation, 0));
            }

            return CompletionStartData.DoesNotParticipateInCompletion;
        }

        public async Task<CompletionContext> GetCompletionContextAsync(IAsyncCompletionSession session, CompletionTrigger trigger, SnapshotPoint triggerLocation, SnapshotSpan applicableToSpan, CancellationToken cancellationToken)
        {
            // No session or position is passed here, so the items come from whatever state the
            // completer kept from its earlier calls.
            return await Task.FromResult(_featureCompleter.GetCompletionContext());
        }

        public async Task<object> GetDescriptionAsync(IAsyncCompletionSession session, CompletionItem item, CancellationToken cancellationToken)
        {
            return await Task.FromResult(_featureCompleter.GetDescriptionContainerElement(item));
        }

        /// <summary>
        /// Static, so all sources share one completer and any state it keeps between calls.
        /// </summary>
        private static FeatureCompleter _featureCompleter = null;
    }
}
