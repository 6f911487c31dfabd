/*
 * These tests load the completion and quick info sources from a MEF container built over the
 * assembly that holds SfncLoader. They run those sources over small C# class documents. Each
 * document wraps one statement in a method whose parameter camera is dynamic, and a "|" marks the
 * caret. Complete asks for items only when InitializeCompletion reports ProvidesItems, so null
 * means the source declined and an empty list means it took part with no items. Quick info and
 * description elements are flattened to plain text before substring assertions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading;
using EditorHost;
using FeatureCompletion;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Language.Intellisense.AsyncCompletion;
using Microsoft.VisualStudio.Language.Intellisense.AsyncCompletion.Data;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Adornments;
using Xunit;

public class FeatureCompletionTests
{
    /// <summary>
    /// The container is created once, when the class is first used, and every test reads its
    /// exports from it.
    /// </summary>
    private static readonly CompositionContainer Container = new CompositionContainer(new AssemblyCatalog(typeof(SfncLoader).Assembly));

    // A class document; the caret stands where "|" is written.
    private static (ITextBuffer buffer, int caret) Document(string statement)
    {
        // The statement sits after a 73-character prefix. For "camera.|" the caret index is 73 + 7
        // = 80. That index, taken with the "|" still present, equals the position after removal,
        // because no character before the first "|" is removed.
        string text = "using System;\n\nclass Sample\n{\n    void Run(dynamic camera)\n    {\n        " + statement + "\n    }\n}\n";
        return (new TextBuffer(text.Replace("|", "")), text.IndexOf('|'));
    }

    private static IAsyncCompletionSource Source()
    {
        // Null is passed for the text view, so the source is created without one.
        return Container.GetExportedValue<IAsyncCompletionSourceProvider>().GetOrCreate(null);
    }

    private static List<string> Complete(string statement, IAsyncCompletionSource source = null)
    {
        source = source ?? Source();
        var (buffer, caret) = Document(statement);
        var point = new SnapshotPoint(buffer.CurrentSnapshot, caret);
        // The trigger is always an insertion of '.', whatever character actually precedes the
        // caret.
        var trigger = new CompletionTrigger(CompletionTriggerReason.Insertion, buffer.CurrentSnapshot, '.');
        var start = source.InitializeCompletion(trigger, point, CancellationToken.None);
        // Returning null here, rather than an empty list, lets tests tell a declined request from
        // one with no items.
        if (start.Participation != CompletionParticipation.ProvidesItems) return null;
        // A null session is passed, and .Result blocks until the asynchronous context is ready.
        return source.GetCompletionContextAsync(null, trigger, point, start.ApplicableToSpan, CancellationToken.None).Result
            .ItemList.Select(item => item.DisplayText).ToList();
    }

    private static string TextOf(object element)
    {
        // Nested containers are flattened recursively. Any other element, such as a plain string,
        // contributes nothing to the text.
        if (element is ContainerElement container) return string.Join("", container.Elements.Select(TextOf));
        if (element is ClassifiedTextElement text) return string.Join("", text.Runs.Select(run => run.Text));
        return "";
    }

    [Fact]
    public void SfncLoader_ReadsEveryTypeEnumEntriesAndSelectedFeatures()
    {
        var features = new SfncLoader().FeatureNameToSfncTypeAndDescription;
        // The expected list holds the distinct sfncType values across all features, in sorted
        // order.
        Assert.Equal(new[] { "Boolean", "Command", "Enumeration", "Float", "Integer", "Register", "String" },
            features.Values.Select(feature => feature.sfncType).Distinct().OrderBy(type => type));
        string pixelFormat = TextOf(features["PixelFormat"].quickInfoContent);
        // Each enum entry is on its own line, indented three spaces, with its description in
        // parentheses.
        Assert.Contains("Enum Entries: \n   Mono8 (One 8-bit monochrome value per pixel.)\n   RGB8", pixelFormat);
        Assert.Contains("Category: ImageFormatControl", pixelFormat);
        Assert.Contains("Selects: Gain", TextOf(features["GainSelector"].quickInfoContent));
        Assert.Contains("Visibility: Expert", TextOf(features["ReverseX"].quickInfoContent));
        // Width has no enum entries, so that section must be missing rather than empty.
        Assert.DoesNotContain("Enum Entries", TextOf(features["Width"].quickInfoContent));
    }

    [Fact]
    public void FeatureNamesAfterIdentifierDot_WithDescription()
    {
        var source = Source();
        // A member list first, so that a stale state from it would show in the second request.
        Assert.Contains("Minimum", Complete("camera.Width.|", source));
        var items = Complete("camera.|", source);
        // Every feature name the loader reads must be offered, and the order is ignored.
        Assert.Equal(new SfncLoader().FeatureNameToSfncTypeAndDescription.Keys.OrderBy(name => name), items.OrderBy(name => name));

        // The item is built here rather than taken from the list, so the description is found from
        // its display text alone.
        var item = new CompletionItem("ExposureTime", source);
        string description = TextOf(source.GetDescriptionAsync(null, item, CancellationToken.None).Result);
        Assert.Contains("Type: Float", description);
        Assert.Contains("Category: AcquisitionControl", description);
    }

    [Fact]
    public void MembersOfTheFeatureType_AndTaskAfterCommandExecute()
    {
        var items = Complete("camera.Width.|");
        // A "{Type: ...}" entry names the resolved type next to its members.
        Assert.Contains("{Type: IIntFeature}", items);
        Assert.Contains("Increment", items);
        Assert.Contains("Description", items);

        // The caret sits after the command name and before "Execute();", so the items are members
        // of the Task it returns.
        items = Complete("camera.AcquisitionStart.|Execute();");
        Assert.Contains("{Type: Task}", items);
        Assert.Contains("ContinueWith", items);
    }

    [Fact]
    public void MembersAlongAChain()
    {
        var items = Complete("camera.Width.Value.|");
        Assert.Contains("{Type: Int64}", items);
        Assert.Contains("CompareTo", items);
        // An unknown member still gets participation but yields no items, hence Empty rather than
        // Null.
        Assert.Empty(Complete("camera.Width.Nothing.|"));
    }

    [Fact]
    public void QuickInfoOverAFeatureNameOnly()
    {
        // The caret lies inside "Width", so the applicable span must cover the whole feature name.
        var (buffer, caret) = Document("camera.Wi|dth.Value = 5;");
        var source = Container.GetExportedValue<IAsyncQuickInfoSourceProvider>().TryCreateQuickInfoSource(buffer);
        QuickInfoItem item = source.GetQuickInfoItemAsync(new QuickInfoSession(caret), CancellationToken.None).Result;
        Assert.Equal("Width", item.ApplicableToSpan.GetText(buffer.CurrentSnapshot));
        Assert.Contains("Type: Integer", TextOf(item.Item));

        (buffer, caret) = Document("came|ra.Width.Value = 5;");
        source = Container.GetExportedValue<IAsyncQuickInfoSourceProvider>().TryCreateQuickInfoSource(buffer);
        // The caret is over the dynamic variable rather than a feature name, so no quick info item
        // is produced.
        Assert.Null(source.GetQuickInfoItemAsync(new QuickInfoSession(caret), CancellationToken.None).Result);
    }

    [Fact]
    public void StatementBranches()
    {
        // A complete statement with one known feature gives its type's members; an "=" inside a
        // string literal does not count as an assignment.
        Assert.Contains("{Type: IIntFeature}", Complete("camera.Width(\"a=b\").|Value;"));
        // Completion takes part only where the line before the caret is a bare dotted chain.
        Assert.Null(Complete("int x = camera.|Width;"));
        // A name that the data does not hold has no type to resolve, also before "Execute();".
        Assert.Null(Complete("camera.Unknown.|"));
        Assert.Null(Complete("camera.Unknown.|Execute();"));
        // A chain that the semantic model resolves but that starts with no feature name.
        Assert.Empty(Complete("DateTime.Now.Date.|AddDays(1);"));
        // ... and one whose first section the called member's type does not declare.
        Assert.Null(Complete("Console.Out.|WriteLine(\"x\");"));
        // Here the caret is one section deeper, after a property of the member's returned type.
        Assert.Null(Complete("Console.Out.Encoding.|WebName.Trim();"));
        // A field initializer is in no statement.
        Assert.Null(Complete("}\n    object Field =\n        Foo.Width.|Value;\n    void Other()\n    {"));
    }
}
