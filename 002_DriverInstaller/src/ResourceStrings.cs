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
            resourceManager = new ResourceManager("net.sourceforge.squirrel_sql.client.gui.db.löć", typeof(ResourceStrings).Assembly);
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
        return (Bitmap)GetResourceManager().GetObject("functionlevel", resourceCulture);
    }

    internal static Bitmap GetTableLevelImage()
    {
        return (Bitmap)GetResourceManager().GetObject("tablelevel", resourceCulture);
    }

    internal static Bitmap GetCheckMarkIcon()
    {
        return (Bitmap)GetResourceManager().GetObject("CheckMarkIcon", resourceCulture);
    }

    internal static Bitmap GetCrossIcon()
    {
        return (Bitmap)GetResourceManager().GetObject("CrossIcon", resourceCulture);
    }

    internal static Bitmap GetUnknownIcon()
    {
        return (Bitmap)GetResourceManager().GetObject("UnknownIcon", resourceCulture);
    }

    internal static Bitmap GetBackgroundImage()
    {
        return (Bitmap)GetResourceManager().GetObject("bg", resourceCulture);
    }
}
