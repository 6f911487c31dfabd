/*
 * Reads a C# file, turns a 1-based LINE:COLUMN into a character offset, and loads the completion
 * and quick-info source providers from a MEF catalog of the assembly that holds
 * FeatureCompletion.SfncLoader. The text goes into an EditorHost.TextBuffer, and a completion
 * session is started at the caret as if '.' had just been inserted. If the source takes part, the
 * display texts of its items are printed, then the description of the first item when it has one.
 * The quick-info source is then asked for the same position, and the text under its span and its
 * content are printed, both flattened to plain text by TextOf. A wrong argument count gives exit
 * code 2 and a finished run gives 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading;
using EditorHost;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Language.Intellisense.AsyncCompletion;
using Microsoft.VisualStudio.Language.Intellisense.AsyncCompletion.Data;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Adornments;

/// <summary>
/// Does the editor host's part for the extension: finds its two exports through MEF, opens a C# file
/// in a text buffer and asks for completion (as after typing ".") and quick info at a caret position.
/// Usage: FeatureCompletionHost FILE LINE:COLUMN   (both 1-based; the caret stands before that column)
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: FeatureCompletionHost FILE LINE:COLUMN");
            return 2;
        }
        // CRLF is folded to LF so that every line ends in exactly one character. The offset sum
        // below counts one per line ending, so with "\r\n" it would drift by one for each line
        // before the caret.
        string text = File.ReadAllText(args[0]).Replace("\r\n", "\n");
        int[] lineAndColumn = args[1].Split(':').Select(int.Parse).ToArray();
        // The offset is the lengths of the preceding lines, each plus one for its '\n', plus
        // COLUMN - 1. For the text "ab\ncd" and 2:2 this is (2 + 1) + 1 = 4, so the caret stands
        // before 'd'.
        int position = text.Split('\n').Take(lineAndColumn[0] - 1).Sum(line => line.Length + 1) + lineAndColumn[1] - 1;

        // Only this one assembly is in the catalog, and GetExportedValue throws unless it finds
        // exactly one export of the asked type.
        var container = new CompositionContainer(new AssemblyCatalog(typeof(FeatureCompletion.SfncLoader).Assembly));
        var completionSourceProvider = container.GetExportedValue<IAsyncCompletionSourceProvider>();
        var quickInfoSourceProvider = container.GetExportedValue<IAsyncQuickInfoSourceProvider>();

        ITextBuffer buffer = new TextBuffer(text);
        ITextSnapshot snapshot = buffer.CurrentSnapshot;
        var caret = new SnapshotPoint(snapshot, position);
        var trigger = new CompletionTrigger(CompletionTriggerReason.Insertion, snapshot, '.');

        IAsyncCompletionSource completionSource = completionSourceProvider.GetOrCreate(null);
        CompletionStartData startData = completionSource.InitializeCompletion(trigger, caret, CancellationToken.None);
        if (startData.Participation == CompletionParticipation.ProvidesItems)
        {
            // .Result blocks until the task ends and wraps any fault in an AggregateException. The
            // start data's ApplicableToSpan is passed on unchanged.
            CompletionContext context = completionSource.GetCompletionContextAsync(null, trigger, caret, startData.ApplicableToSpan, CancellationToken.None).Result;
            Console.WriteLine("Completion: " + string.Join(", ", context.ItemList.Select(item => item.DisplayText)));
            if (context.ItemList.Count > 0)
            {
                // Only an AggregateException whose inner exception is a KeyNotFoundException is
                // swallowed here; any other failure ends the program.
                try
                {
                    object description = completionSource.GetDescriptionAsync(null, context.ItemList[0], CancellationToken.None).Result;
                    Console.WriteLine("Description of " + context.ItemList[0].DisplayText + ": " + TextOf(description));
                }
                catch (AggregateException exception) when (exception.InnerException is KeyNotFoundException)
                {
                    // Only feature names carry a description.
                }
            }
        }
        else
        {
            Console.WriteLine("Completion: none");
        }

        using (IAsyncQuickInfoSource quickInfoSource = quickInfoSourceProvider.TryCreateQuickInfoSource(buffer))
        {
            // The session given here only answers GetTriggerPoint for a snapshot, with the
            // position computed above. A null item means there is no quick info at the caret.
            QuickInfoItem quickInfo = quickInfoSource.GetQuickInfoItemAsync(new QuickInfoSession(position), CancellationToken.None).Result;
            Console.WriteLine(quickInfo == null ? "Quick info: none"
                : "Quick info over \"" + quickInfo.ApplicableToSpan.GetText(snapshot) + "\": " + TextOf(quickInfo.Item));
        }
        return 0;
    }

    /// <summary>
    /// Walks ContainerElement trees recursively and joins the runs of each ClassifiedTextElement
    /// without separators. Anything else, including null or a plain string, adds nothing.
    /// </summary>
    private static string TextOf(object element)
    {
        switch (element)
        {
            case ContainerElement container: return string.Join("", container.Elements.Select(TextOf));
            case ClassifiedTextElement text: return string.Join("", text.Runs.Select(run => run.Text));
            default: return "";
        }
    }
}
