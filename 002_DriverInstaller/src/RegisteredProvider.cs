/*
 * Collects registered driver providers, configures grid header cells, a byte-array editor and a
 * text label, and defines a plugin-load exception and a byte keystream transform.
 * RegisteredProvider reads registry entries through DriverFileHelper and matches each entry to a
 * file in the supplied packages. If no package holds the file, it falls back to reading the file
 * text directly. Lookup failures are written to Trace instead of being thrown. Every user-visible
 * string comes from StringTable by numeric id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Header = SourceGrid.Cells.Views.Header;
using Resizable = SourceGrid.Cells.Controllers.Resizable;

public sealed class RegisteredProvider : ProviderBase
{
    // ── Static constructor: publish unique identification info ────────────
    public static readonly Guid ProviderId;
    public static readonly string ProviderName;
    /// <summary>
    /// Runs once per type initialization, so the friendly name is registered with ComponentCatalog2
    /// before any instance exists.
    /// </summary>
    static RegisteredProvider()
    {
        ProviderId = new Guid(StringTable.GetString(289405243));
        ProviderName = StringTable.GetString(289405262);

        ComponentCatalog2.SetFriendlyName(ProviderId, ProviderName);
    }

    // ── Protected constructor (factory-only) ─────────────────────────────
    protected RegisteredProvider() : base(ProviderId) { }

    // ── Get the display name of the component ────────────────────────────
    public override string Title()
    {
        return StringTable.GetString(289377544);
    }

    // ── Get the description of the component ─────────────────────────────
    public override string Summary()
    {
        return StringTable.GetString(289405297);
    }

    // ── Detect and initialize instances of this component ────────────────
    public static RegisteredProvider[] ResolveProviders(PackageNode[] packages)
    {
        // Never throws for detection errors, because DetectProviders catches them; an empty array
        // means nothing was found or reading the registry failed.
        return DetectProviders(packages).ToArray();
    }

    private static List<RegisteredProvider> DetectProviders(PackageNode[] packages)
    {
        List<RegisteredProvider> providers = new List<RegisteredProvider>();
        // If reading the registry entries fails, this outer catch logs the error and returns an
        // empty list.
        try
        {
            DriverFileHelper helper = new DriverFileHelper(ProviderId);
            DriverFileHelper.RegistryEntry[] entries;
            // The helper is disposed even when GetEntries throws; the entries are then used after
            // the helper is gone.
            try { entries = helper.GetEntries(); }
            finally { helper.Dispose(); }

            foreach (DriverFileHelper.RegistryEntry entry in entries)
            {
                // A failure on one entry is logged and skips only that entry, since Add is reached
                // only on success.
                try
                {
                    RegisteredProvider provider = new RegisteredProvider();
                    provider.LoadEntry(entry);

                    ComClassInfo driverFile = null;
                    // The first package that returns a match wins; later packages are not
                    // searched.
                    foreach (PackageNode package in packages)
                    {
                        driverFile = package.FindFileAtPath(ProviderId, entry.GetInfPath());
                        if (driverFile != null)
                            break;
                    }

                    if (driverFile != null)
                    {
                        provider.owner = driverFile;
                    }
                    else
                    {
                        // With no package match, the file text is checked for either marker before
                        // its version is read; entries without a marker are added with owner left
                        // null.
                        string fileText = DriverFileHelper.ReadText(entry.GetInfPath());
                        if (fileText != null && (fileText.Contains(StringTable.GetString(289405334)) || fileText.Contains(StringTable.GetString(289405314))))
                        {
                            // A version string that Version cannot parse throws here, so the entry
                            // is dropped by the catch below.
                            Version version = new Version(DriverFileHelper.GetDriverVersion(entry.GetInfPath()));
                            provider.owner = new ComClassInfo(ProviderId, entry.GetDriverName(), entry.GetInfPath(), version, null);
                        }
                    }

                    // Entries are added even when no owner was found, leaving owner null.
                    providers.Add(provider);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format(StringTable.GetString(289405366), entry.GetName()));
                    Trace.WriteLine(ex.ToString());
                }
            }
        }
        catch (Exception ex)
        {
            Trace.WriteLine(StringTable.GetString(289405414));
            Trace.WriteLine(ex.ToString());
        }
        return providers;
    }
}
public class GridHeaderView : GridBase
{
    public GridHeaderView() : this(null) { }

    public GridHeaderView(object value) : base(value)
    {
        // SetResizable(true) adds ResizeBoth only if that shared instance is not already attached.
        SetView(Header.Default);
        AddController(HeaderController.Default);
        AddController(ContextMouseHandler.Default);
        SetResizable(true);
    }

    public bool IsResizeBoth()
    {
        // Compares against the shared ResizeBoth instance, so any other Resizable controller reads
        // as false.
        return FindController(typeof(Resizable)) == Resizable.ResizeBoth;
    }

    public void SetResizable(bool resizable)
    {
        // The early return stops the controller from being added twice or removed when it is
        // absent.
        if (resizable == IsResizeBoth())
            return;

        if (resizable)
        {
            AddController(Resizable.ResizeBoth);
            return;
        }
        RemoveController(Resizable.ResizeBoth);
    }
}
[ToolboxItem(false)]
public sealed class BinaryEditorDescriptor : EditorBase2
{
    public BinaryEditorDescriptor() : base(typeof(byte[])) { }

    public static readonly BinaryEditorDescriptor Instance = new BinaryEditorDescriptor();

    protected override Control CreateControl()
    {
        BinaryEditorControl control = new BinaryEditorControl();
        control.SetBorderStyle(DevAge.Drawing.BorderStyle.None);
        // The formatter converts between Image values and byte arrays for the control.
        control.SetFormatter(new ImageByteConverter(typeof(Image)));
        return control;
    }

    public BinaryEditorControl GetEditorControl()
    {
        return (BinaryEditorControl)Control();
    }

    /// <summary>
    /// A null value stays null, an Image is converted to bytes, and a byte array passes through;
    /// any other type throws.
    /// </summary>
    public override object GetEditedValue()
    {
        object value = GetEditorControl().GetValue();
        if (value == null)
            return null;

        if (value is Image image)
        {
            ImageByteConverter converter = new ImageByteConverter(typeof(Image));
            return converter.ValueToObject(image, typeof(byte[]));
        }

        if (value is byte[] bytes)
            return bytes;

        throw new AutoScrollNotSupportedException(StringTable.GetString(289355154));
    }

    public override void SetEditedValue(object value)
    {
        GetEditorControl().SetValue(value);
        GetEditorControl().GetTextBox().SelectAll();
    }

    public override string FormatValue(object value)
    {
        // Returns null for every value, so this editor never supplies display text.
        return null;
    }

    protected override void ProcessKeyChar(char key) { }
}
[Serializable]
public sealed class PluginLoadException : BaseException
{
    public PluginLoadException() : base(StringTable.GetString(289378743)) { }
}
internal static class KeystreamCipher
{
    /// <summary>
    /// Changes data in place and returns the same array. The key needs at least three bytes.
    /// </summary>
    public static byte[] XorWithKeystream(byte[] key, byte[] data)
    {
        byte seed = key[1];
        int length = data.Length;
        // Addition binds tighter than ^, so this is (length + 11) ^ (seed + 7); with length 5 and
        // seed 0 it gives 16 ^ 7 = 23.
        byte previous = (byte)(length + 11 ^ (uint)(seed + 7));

        // Key bytes 0 and 2 form a 16-bit value, plus previous shifted left by three: 0x0201 plus
        // 23 << 3 gives 513 + 184 = 697.
        uint state = (uint)(key[0] | (uint)key[2] << 8) + (uint)((uint)previous << 3);
        ushort stream = 0;

        for (int index = 0; index < length; index++)
        {
            // A linear congruential step runs on each even index. Its upper 16 bits give the low
            // byte for that index and the high byte for the next one.
            if ((index & 1) == 0)
            {
                state = state * 214013u + 2531011u;
                stream = (ushort)(state >> 16);
            }

            byte streamByte = (byte)stream;
            stream >>= 8;

            byte current = data[index];
            // Each output byte also depends on the previous input byte, because previous keeps the
            // byte read before it is overwritten.
            data[index] = (byte)(current ^ (uint)seed ^ (uint)(previous + 3) ^ streamByte);
            previous = current;
        }
        return data;
    }
}
public sealed class TextLabel : GridHeaderConfig
{
    public TextLabel(string text) : base()
    {
        // Wraps the text in a value model and attaches it to the model inherited from
        // GridHeaderConfig.
        GetModel().AddModel(new CellValueModel(text));
    }
}
