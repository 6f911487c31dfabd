using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

[DebuggerNonUserCode()]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
internal sealed class ResourceStrings
{
    private static ResourceManager resourceManager;

    private static CultureInfo resourceCulture;

    internal ResourceStrings()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        if (object.ReferenceEquals(resourceManager, null))
        {
            ResourceManager manager = new ResourceManager("net.sourceforge.squirrel_sql.client.gui.db.löć", typeof(ResourceStrings).Assembly);
            resourceManager = manager;
        }
        return resourceManager;
    }

    internal static CultureInfo GetResourceCulture()
    {
        return resourceCulture;
    }

    internal static void SetResourceCulture(CultureInfo culture)
    {
        resourceCulture = culture;
    }

    internal static string GetDataTypeText()
    {
        return GetResourceManager().GetString("CELL_ModificationModel.DATATYPE", resourceCulture);
    }

    internal static string GetDefaultValueText()
    {
        return GetResourceManager().GetString("CELL_ModificationModel.DEFAULTVALUE", resourceCulture);
    }

    internal static string GetNullabilityText()
    {
        return GetResourceManager().GetString("CELL_ModificationModel.NULLABILITY", resourceCulture);
    }

    internal static Bitmap GetFunctionLevelImage()
    {
        object @object = GetResourceManager().GetObject("functionlevel", resourceCulture);
        return (Bitmap)@object;
    }

    internal static Bitmap GetTableLevelImage()
    {
        object @object = GetResourceManager().GetObject("tablelevel", resourceCulture);
        return (Bitmap)@object;
    }

    internal static Bitmap GetCheckMarkIcon()
    {
        object @object = GetResourceManager().GetObject("CheckMarkIcon", resourceCulture);
        return (Bitmap)@object;
    }

    internal static Bitmap GetCrossIcon()
    {
        object @object = GetResourceManager().GetObject("CrossIcon", resourceCulture);
        return (Bitmap)@object;
    }

    internal static Bitmap GetUnknownIcon()
    {
        object @object = GetResourceManager().GetObject("UnknownIcon", resourceCulture);
        return (Bitmap)@object;
    }

    internal static Bitmap GetBackgroundImage()
    {
        object @object = GetResourceManager().GetObject("bg", resourceCulture);
        return (Bitmap)@object;
    }
}
