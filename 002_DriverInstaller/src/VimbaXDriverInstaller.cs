using System;
using System.Runtime.Serialization;

[Serializable]
public sealed class UnsupportedTypeException : BaseException
{
    /// <summary>
    /// The message places type.ToString() between two string-table entries.
    /// </summary>
    public UnsupportedTypeException(Type type) : base(string.Concat(StringTable.GetString(289381553), type.ToString(), StringTable.GetString(289381541)))
    {
    }

    /// <summary>
    /// Needed so this [Serializable] exception can be rebuilt on deserialization, which otherwise
    /// fails.
    /// </summary>
    protected UnsupportedTypeException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}

[Serializable]
public class AutoScrollNotSupportedException : ApplicationException
{
    public AutoScrollNotSupportedException(string message) : base(message)
    {
    }

    public AutoScrollNotSupportedException(string message, Exception innerException) : base(message, innerException)
    {
    }

    protected AutoScrollNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}

/// <summary>
/// The program: with arguments it runs the command they give (see InstallerOptions) and returns its
/// error code as the exit code; without arguments it opens the main window.
/// </summary>
public static class VimbaXDriverInstaller
{
    [STAThread]
    public static int Main(string[] args)
    {
        if (args.Length > 0)
        {
            InstallerOptions options = new InstallerOptions(args);
            return new CommandDispatcher(options).Execute();
        }

        System.Windows.Forms.Application.EnableVisualStyles();
        System.Windows.Forms.Application.Run(new MainWindow());
        return 0;
    }
}
