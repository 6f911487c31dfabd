using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Queue of operations: they are run in the order they were queued, each to its end even when an
/// earlier one failed, and stay queued afterwards so their results can be read.
/// </summary>
public sealed class DependencyResolver
{
    private List<ResolvedReference> operations = new List<ResolvedReference>();

    public DependencyResolver()
    {
    }

    /// <summary>
    /// Queues an operation.
    /// </summary>
    public void Add(ResolvedReference operation)
    {
        operations.Add(operation);
    }

    /// <summary>
    /// Returns the queued operations in the order they run.
    /// </summary>
    public ResolvedReference[] GetOperations()
    {
        return operations.ToArray();
    }

    /// <summary>
    /// Returns the operation queued last for the device, or null when none is.
    /// </summary>
    public ResolvedReference FindByDevice(Component device)
    {
        for (int i = operations.Count - 1; i >= 0; i--)
        {
            if (operations[i].getDevice() == device)
            {
                return operations[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Runs all queued operations. An exception ends only its own operation and is recorded as its
    /// result.
    /// </summary>
    /// <param name="rebootRequired">Set when any operation needs a reboot.</param>
    public void RunAll(out bool rebootRequired)
    {
        rebootRequired = false;
        foreach (ResolvedReference operation in operations)
        {
            Trace.WriteLine(string.Format("Running {0}", operation.GetDisplayName()));
            Trace.Indent();
            try
            {
                bool operationReboot = false;
                try
                {
                    operation.BeginInstall();
                    operation.Run(out operationReboot);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                    operation.SetFailure(ex);
                }
                finally
                {
                    operation.ReleaseResources();
                }
                if (operationReboot)
                {
                    rebootRequired = true;
                }
            }
            finally
            {
                Trace.Unindent();
            }
        }
    }
}
