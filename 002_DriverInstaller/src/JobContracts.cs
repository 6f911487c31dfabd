using System;
using System.Collections.ObjectModel;
using System.Threading;

/// <summary>
/// What a waiter needs to know of a task: its state, the handle to wait on, and the error it
/// failed with. Job implements it.
/// </summary>
public interface IJob
{
    JobState GetState();

    WaitHandle GetWaitHandle();

    Exception GetException();

    string GetName();
}

/// <summary>
/// Receives the progress of the jobs it starts: started, completed, failed.
/// </summary>
public interface IJobListener
{
    /// <summary>
    /// The job has started running.
    /// </summary>
    void OnJobStarted(Job job);

    /// <summary>
    /// The job has completed without error.
    /// </summary>
    void OnJobCompleted(Job job);

    /// <summary>
    /// The job has failed with the given exception.
    /// </summary>
    void OnJobFailed(Job job, Exception exception);
}

/// <summary>
/// State of a job: Ready before it runs, then Running, then Completed or Failed.
/// </summary>
public enum JobState
{
    Ready,
    Running,
    Completed,
    Failed
}

/// <summary>
/// How a job runs its children: one after another, or all started at once.
/// </summary>
public enum JobMode
{
    Sequential,
    Parallel
}

/// <summary>
/// The child jobs of a job. A job added here gets the owning job as its parent, and loses it
/// again when it is removed.
/// </summary>
public sealed class JobCollection : Collection<Job>
{
    private Job owner;

    public JobCollection(Job owner)
    {
        this.owner = owner;
    }

    /// <summary>
    /// Returns the child job at the given index.
    /// </summary>
    public Job GetJob(int index)
    {
        return this[index];
    }

    protected override void InsertItem(int index, Job item)
    {
        // SetParent throws when the job already has a parent, so the job is not added then.
        item.SetParent(owner);
        base.InsertItem(index, item);
    }

    protected override void SetItem(int index, Job item)
    {
        item.SetParent(owner);
        this[index].SetParent(null);
        base.SetItem(index, item);
    }

    protected override void RemoveItem(int index)
    {
        this[index].SetParent(null);
        base.RemoveItem(index);
    }

    protected override void ClearItems()
    {
        foreach (Job child in this)
        {
            child.SetParent(null);
        }
        base.ClearItems();
    }
}

/// <summary>
/// A job failed; the message is the name of the failed job and the inner exception the error it
/// failed with.
/// </summary>
[Serializable]
public sealed class JobFailedException : BaseException
{
    public JobFailedException(string jobName, Exception innerException) : base(jobName, innerException)
    {
    }
}

/// <summary>
/// A wait for a job ran out of time before the job ended.
/// </summary>
[Serializable]
public sealed class JobTimeoutException : TimeoutException
{
    public JobTimeoutException()
    {
    }
}
