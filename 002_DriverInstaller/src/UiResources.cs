using System.Drawing;
using System.Globalization;
using System.Resources;

/// <summary>
/// The resources of the program's window: the texts looked up by key (none are found when the
/// program carries no resources of that name) and the look of the link cells.
/// </summary>
internal static class UiResources
{
    private static ResourceManager resourceManager;

    /// <summary>
    /// Resources named after this class in the program; a key that is not there gives null.
    /// </summary>
    internal static ResourceManager GetResourceManager()
    {
        if (resourceManager == null)
        {
            resourceManager = new OptionalResourceManager(typeof(UiResources).Name, typeof(UiResources).Assembly);
        }
        return resourceManager;
    }

    /// <summary>
    /// A new view for cells that link to a choice: link-coloured text with a drop-down button.
    /// </summary>
    internal static CellView GetLinkView()
    {
        DropDownButtonCell view = new DropDownButtonCell(DropDownButtonCell.Default);
        view.ForeColor = SystemColors.HotTrack;
        return view;
    }

    /// <summary>
    /// A resource manager that answers null, instead of throwing, when the program has no
    /// resources of its name.
    /// </summary>
    private sealed class OptionalResourceManager : ResourceManager
    {
        public OptionalResourceManager(string baseName, System.Reflection.Assembly assembly)
            : base(baseName, assembly)
        {
        }

        protected override ResourceSet InternalGetResourceSet(CultureInfo culture, bool createIfNotExists, bool tryParents)
        {
            try
            {
                return base.InternalGetResourceSet(culture, createIfNotExists, tryParents);
            }
            catch (MissingManifestResourceException)
            {
                return new ResourceSet(new EmptyResourceReader());
            }
        }
    }

    /// <summary>
    /// Reads no resources.
    /// </summary>
    private sealed class EmptyResourceReader : IResourceReader
    {
        public System.Collections.IDictionaryEnumerator GetEnumerator()
        {
            return new System.Collections.Hashtable().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}
