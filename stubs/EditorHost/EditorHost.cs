// Stand-in for the editor host's text model (the text buffer, its snapshot, a tracking span and a
// quick-info session), which no package implements outside the editor itself. It holds one fixed
// text. Only the members that the extension and the example host touch do work; the others throw
// NotSupportedException.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Utilities;

namespace EditorHost
{
    /// <summary>A text buffer whose only snapshot holds the given text.</summary>
    public sealed class TextBuffer : ITextBuffer
    {
        private readonly ITextSnapshot currentSnapshot;

        public TextBuffer(string text)
        {
            currentSnapshot = new TextSnapshot(this, text);
        }

        /// <summary>
        /// This stub throws here, whereas the editor's buffer always reports its content type.
        /// </summary>
        IContentType ITextBuffer.ContentType { get { throw new NotSupportedException(); } }
        ITextSnapshot ITextBuffer.CurrentSnapshot { get { return currentSnapshot; } }
        bool ITextBuffer.EditInProgress { get { throw new NotSupportedException(); } }
        /// <summary>
        /// These handlers are dropped and never raised in this stub. Every edit method throws, so
        /// the text never changes anyway.
        /// </summary>
        event EventHandler<SnapshotSpanEventArgs> ITextBuffer.ReadOnlyRegionsChanged { add { } remove { } }
        event EventHandler<TextContentChangedEventArgs> ITextBuffer.Changed { add { } remove { } }
        event EventHandler<TextContentChangedEventArgs> ITextBuffer.ChangedLowPriority { add { } remove { } }
        event EventHandler<TextContentChangedEventArgs> ITextBuffer.ChangedHighPriority { add { } remove { } }
        event EventHandler<TextContentChangingEventArgs> ITextBuffer.Changing { add { } remove { } }
        event EventHandler ITextBuffer.PostChanged { add { } remove { } }
        event EventHandler<ContentTypeChangedEventArgs> ITextBuffer.ContentTypeChanged { add { } remove { } }
        ITextEdit ITextBuffer.CreateEdit(EditOptions options, int? reiteratedVersionNumber, object editTag) { throw new NotSupportedException(); }
        ITextEdit ITextBuffer.CreateEdit() { throw new NotSupportedException(); }
        IReadOnlyRegionEdit ITextBuffer.CreateReadOnlyRegionEdit() { throw new NotSupportedException(); }
        void ITextBuffer.TakeThreadOwnership() { throw new NotSupportedException(); }
        bool ITextBuffer.CheckEditAccess() { throw new NotSupportedException(); }
        void ITextBuffer.ChangeContentType(IContentType newContentType, object editTag) { throw new NotSupportedException(); }
        ITextSnapshot ITextBuffer.Insert(int position, string text) { throw new NotSupportedException(); }
        ITextSnapshot ITextBuffer.Delete(Span deleteSpan) { throw new NotSupportedException(); }
        ITextSnapshot ITextBuffer.Replace(Span replaceSpan, string replaceWith) { throw new NotSupportedException(); }
        bool ITextBuffer.IsReadOnly(int position) { throw new NotSupportedException(); }
        bool ITextBuffer.IsReadOnly(int position, bool isEdit) { throw new NotSupportedException(); }
        bool ITextBuffer.IsReadOnly(Span span) { throw new NotSupportedException(); }
        bool ITextBuffer.IsReadOnly(Span span, bool isEdit) { throw new NotSupportedException(); }
        NormalizedSpanCollection ITextBuffer.GetReadOnlyExtents(Span span) { throw new NotSupportedException(); }
        /// <summary>
        /// This stub throws, whereas the editor's buffer returns a property collection that code
        /// often uses to cache data per buffer.
        /// </summary>
        PropertyCollection IPropertyOwner.Properties { get { throw new NotSupportedException(); } }
    }

    /// <summary>The text of a buffer at one moment.</summary>
    public sealed class TextSnapshot : ITextSnapshot
    {
        private readonly ITextBuffer textBuffer;
        private readonly string text;

        public TextSnapshot(ITextBuffer textBuffer, string text)
        {
            this.textBuffer = textBuffer;
            this.text = text;
        }

        ITextBuffer ITextSnapshot.TextBuffer { get { return textBuffer; } }
        IContentType ITextSnapshot.ContentType { get { throw new NotSupportedException(); } }
        /// <summary>
        /// This stub throws, whereas an editor snapshot always has a version.
        /// </summary>
        ITextVersion ITextSnapshot.Version { get { throw new NotSupportedException(); } }
        int ITextSnapshot.Length { get { return text.Length; } }
        int ITextSnapshot.LineCount { get { throw new NotSupportedException(); } }
        char ITextSnapshot.this[int position] { get { return text[position]; } }
        IEnumerable<ITextSnapshotLine> ITextSnapshot.Lines { get { throw new NotSupportedException(); } }
        string ITextSnapshot.GetText(Span span) { return text.Substring(span.Start, span.Length); }
        string ITextSnapshot.GetText(int startIndex, int length) { return text.Substring(startIndex, length); }
        string ITextSnapshot.GetText() { return text; }
        char[] ITextSnapshot.ToCharArray(int startIndex, int length) { throw new NotSupportedException(); }
        void ITextSnapshot.CopyTo(int sourceIndex, char[] destination, int destinationIndex, int count) { throw new NotSupportedException(); }
        ITrackingPoint ITextSnapshot.CreateTrackingPoint(int position, PointTrackingMode trackingMode) { throw new NotSupportedException(); }
        ITrackingPoint ITextSnapshot.CreateTrackingPoint(int position, PointTrackingMode trackingMode, TrackingFidelityMode trackingFidelity) { throw new NotSupportedException(); }
        ITrackingSpan ITextSnapshot.CreateTrackingSpan(Span span, SpanTrackingMode trackingMode) { return new TrackingSpan(span, trackingMode); }
        ITrackingSpan ITextSnapshot.CreateTrackingSpan(Span span, SpanTrackingMode trackingMode, TrackingFidelityMode trackingFidelity) { throw new NotSupportedException(); }
        ITrackingSpan ITextSnapshot.CreateTrackingSpan(int start, int length, SpanTrackingMode trackingMode) { throw new NotSupportedException(); }
        ITrackingSpan ITextSnapshot.CreateTrackingSpan(int start, int length, SpanTrackingMode trackingMode, TrackingFidelityMode trackingFidelity) { throw new NotSupportedException(); }
        ITextSnapshotLine ITextSnapshot.GetLineFromLineNumber(int lineNumber) { throw new NotSupportedException(); }
        ITextSnapshotLine ITextSnapshot.GetLineFromPosition(int position) { throw new NotSupportedException(); }
        int ITextSnapshot.GetLineNumberFromPosition(int position) { throw new NotSupportedException(); }
        void ITextSnapshot.Write(System.IO.TextWriter writer, Span span) { throw new NotSupportedException(); }
        void ITextSnapshot.Write(System.IO.TextWriter writer) { throw new NotSupportedException(); }
    }

    /// <summary>A span that keeps its place; the text never changes, so it is a fixed span.</summary>
    public sealed class TrackingSpan : ITrackingSpan
    {
        private readonly Span span;
        private readonly SpanTrackingMode trackingMode;

        public TrackingSpan(Span span, SpanTrackingMode trackingMode)
        {
            this.span = span;
            this.trackingMode = trackingMode;
        }

        /// <summary>
        /// This stub throws, whereas the editor's tracking span returns the buffer it was created
        /// on.
        /// </summary>
        ITextBuffer ITrackingSpan.TextBuffer { get { throw new NotSupportedException(); } }
        SpanTrackingMode ITrackingSpan.TrackingMode { get { return trackingMode; } }
        TrackingFidelityMode ITrackingSpan.TrackingFidelity { get { throw new NotSupportedException(); } }
        /// <summary>
        /// This stub pairs the fixed span with whatever snapshot is passed. The editor's tracking
        /// span maps the span into that snapshot's version and throws for a snapshot of another
        /// buffer.
        /// </summary>
        SnapshotSpan ITrackingSpan.GetSpan(ITextSnapshot snapshot) { return new SnapshotSpan(snapshot, span); }
        Span ITrackingSpan.GetSpan(ITextVersion version) { throw new NotSupportedException(); }
        string ITrackingSpan.GetText(ITextSnapshot snapshot) { return snapshot.GetText(span); }
        SnapshotPoint ITrackingSpan.GetStartPoint(ITextSnapshot snapshot) { throw new NotSupportedException(); }
        SnapshotPoint ITrackingSpan.GetEndPoint(ITextSnapshot snapshot) { throw new NotSupportedException(); }
    }

    /// <summary>A quick-info session triggered at one position of the text.</summary>
    public sealed class QuickInfoSession : IAsyncQuickInfoSession
    {
        private readonly int triggerPosition;

        public QuickInfoSession(int triggerPosition)
        {
            this.triggerPosition = triggerPosition;
        }

        ITrackingSpan IAsyncQuickInfoSession.ApplicableToSpan { get { throw new NotSupportedException(); } }
        IEnumerable<object> IAsyncQuickInfoSession.Content { get { throw new NotSupportedException(); } }
        bool IAsyncQuickInfoSession.HasInteractiveContent { get { throw new NotSupportedException(); } }
        QuickInfoSessionOptions IAsyncQuickInfoSession.Options { get { throw new NotSupportedException(); } }
        QuickInfoSessionState IAsyncQuickInfoSession.State { get { throw new NotSupportedException(); } }
        Microsoft.VisualStudio.Text.Editor.ITextView IAsyncQuickInfoSession.TextView { get { throw new NotSupportedException(); } }
        event EventHandler<QuickInfoSessionStateChangedEventArgs> IAsyncQuickInfoSession.StateChanged { add { } remove { } }
        ITrackingPoint IAsyncQuickInfoSession.GetTriggerPoint(ITextBuffer textBuffer) { throw new NotSupportedException(); }
        SnapshotPoint? IAsyncQuickInfoSession.GetTriggerPoint(ITextSnapshot snapshot) { return new SnapshotPoint(snapshot, triggerPosition); }
        Task IAsyncQuickInfoSession.DismissAsync() { throw new NotSupportedException(); }
        PropertyCollection IPropertyOwner.Properties { get { throw new NotSupportedException(); } }
    }
}
