using System;
using System.Threading;

/// <summary>
/// Base class of a task that can run child tasks.
/// </summary>
public abstract class Job : IJob
{
    /// <summary>
    /// Child task instances
    /// </summary>
    private JobCollection children;

    private bool stopRequested;

    private JobState status;

    private IJobListener manager;

    /// <summary>
    /// Name of this task instance
    /// </summary>
    private string name;

    /// <summary>
    /// Number of task instance created
    /// </summary>
    private static int instanceCount = 0;

    private System.Exception exception;

    private IJob parent;

    private int timeout = -1;

    private JobMode mode = JobMode.Sequential;

    private bool blocking = true;

    /// <summary>
    /// Starts signaled, so waiting on a job that has never started returns at once.
    /// </summary>
    private ManualResetEvent waitHandle = new ManualResetEvent(true);

    /// <summary>
    /// Constructor
    /// </summary>
    public Job()
    { 
        // The counter is a plain static increment, so jobs created on several threads can end up
        // with the same default name.
        instanceCount++;
        SetName(StringTable.GetString(289378624) + instanceCount.ToString());
        children = new JobCollection(this);
    }

    static Job()
    {
    }

    public int GetTimeout()
    {
        return timeout;
    }

    public void SetTimeout(int value)
    {
        timeout = value;
    }

    public bool IsBlocking()
    {
        return blocking;
    }

    public void SetBlocking(bool value)
    {
        blocking = value;
    }

    public JobMode GetMode()
    {
        return mode;
    }

    public void SetMode(JobMode value)
    {
        mode = value;
    }

    /// <summary>
    /// Resets the task state before a new execution.
    /// </summary>
    protected virtual void Reset()
    {
        // A running job cannot be reset; Start goes through here, so restarting a running job
        // throws.
        if (status == JobState.Running)
            throw new ConfigurationError();

        stopRequested = false;
        status = JobState.Ready;
        exception = null;

        // Signaled again so waiters are not blocked by an earlier run.
        waitHandle.Set();
    }

    /// <summary>
    /// Perform the task execution
    /// </summary>
    protected abstract void Run();

    /// <summary>
    /// Runs the task and its children.
    /// </summary>
    protected void ExecuteAll()
    {
        bool succeeded = false;

        try
        {
            // The job's own work runs before any child is started.
            Run();

            for (int i = 0; i < GetChildren().Count; i++)
            {
                // Cancel takes effect only between children; a running child is not interrupted.
                if (stopRequested)
                    throw new PluginLoadException();

                GetChildren().GetJob(i).Start(manager);
                // In sequential mode each child must finish and succeed before the next one
                // starts; the first failing child fails this job.
                if (GetMode() == JobMode.Sequential)
                {
                    WaitFor(GetChildren().GetJob(i), GetTimeout());
                    CheckErrors(GetChildren().GetJob(i));
                }
            }

            if (GetMode() == JobMode.Parallel)
            {
                WaitAll(GetChildren(), GetTimeout());
                // In parallel mode child failures are raised only for blocking jobs; otherwise
                // this job completes even if children failed.
                if (IsBlocking())
                    CheckChildren(GetChildren());
            }

            succeeded = true;
        }
        catch (System.Exception e)
        {
            // Exceptions are recorded as this job's failure instead of escaping to the caller.
            OnFailed(e);
        }

        if (succeeded)
            OnCompleted();
    }

    public static void WaitAll(JobCollection tasks, int timeout)
    {
        for (int i = 0; i < tasks.Count; i++)
        {
            WaitFor(tasks.GetJob(i), timeout);
        }
    }

    /// <summary>
    /// Check the input parameters and wait the task conclusion.
    /// </summary>
    /// <param name="task">The task to wait</param>
    /// <param name="timeout">in milliseconds</param>
    public static void WaitFor(IJob task, int timeout)
    {
        // Waiting on a job that was never started is an error, not a no-op.
        if (task.GetState() == JobState.Ready)
            throw new BaseException(StringTable.GetString(289378672));

        if (task.GetState() == JobState.Running)
        {
            // Timeout is in milliseconds and -1 waits forever; expiry throws.
            bool signaled = task.GetWaitHandle().WaitOne(timeout, false);
            if (!signaled)
                throw new JobTimeoutException();
        }
    }

    /// <summary>
    /// Eventually throw an exception of one of the tasks in the queue
    /// </summary>
    /// <param name="tasks"></param>
    public static void CheckChildren(JobCollection tasks)
    {
        for (int i = 0; i < tasks.Count; i++)
        {
            CheckErrors(tasks.GetJob(i));
        }
    }

    /// <summary>
    /// Eventually throw an exception of the task.
    /// </summary>
    /// <param name="task">The task to be validated</param>
    public static void CheckErrors(IJob task)
    {
        if (task.GetState() == JobState.Failed)
            throw new JobFailedException(task.GetName(), task.GetException());
    }

    /// <summary>
    /// Runs the task instance.
    /// </summary>
    protected virtual void Execute()
    {
        this.ExecuteAll();
    }

    /// <summary>
    /// Called before the real task execution.
    /// </summary>
    protected virtual void OnStarting()
    {
        // Cleared before the state becomes Running, so a waiter that sees Running always blocks
        // until completion or failure.
        waitHandle.Reset();
        status = JobState.Running;
        if (manager != null)
            manager.OnJobStarted(this);
    }

    /// <summary>
    /// Called when the task execution is completed correctly. 
    /// </summary>
    protected virtual void OnCompleted()
    {
        status = JobState.Completed;
        waitHandle.Set();
        if (manager != null)
            manager.OnJobCompleted(this);
    }

    /// <summary>
    /// Called when the task execution is completed and something went wrong.
    /// </summary>
    /// <param name="e">The exception occurred</param>
    protected virtual void OnFailed(System.Exception e)
    {
        status = JobState.Failed;
        exception = e;
        waitHandle.Set();
        if (manager != null)
            manager.OnJobFailed(this, e);
    }

    /// <summary>
    /// Performs all the operation for running the task.
    /// </summary>
    public void Start(IJobListener taskManager)
    {
        // Reset must leave the state Ready; anything else is a configuration error.
        this.Reset();
        if (status != JobState.Ready)
            throw new ConfigurationError();

        this.manager = taskManager;

        try
        {
            this.OnStarting();
            this.Execute();
        }
        catch (System.Exception e)
        {
            // A failure in OnStarting or Execute is reported through OnFailed rather than thrown
            // from Start.
            this.OnFailed(e);
        }
    }

    public void Cancel()
    {
        this.stopRequested = true;
    }

    /// <summary>
    /// Child task instances
    /// </summary>
    public JobCollection GetChildren()
    {
        return children;
    }

    /// <summary>
    /// The task status
    /// </summary>
    public JobState GetState()
    {
        return status;
    }

    public string GetName()
    {
        // Returns the job name; it serves as the failure message passed to JobFailedException.
        return name;
    }

    public void SetName(string value)
    {
        name = value;
    }

    /// <summary>
    /// Used to wait the task conclusion
    /// </summary>
    public virtual System.Threading.WaitHandle GetWaitHandle()
    {
        return waitHandle;
    }

    /// <summary>
    /// Eventually the exception thrown during task execution
    /// </summary>
    public System.Exception GetException()
    {
        return exception;
    }

    /// <summary>
    /// Get the parent task
    /// </summary>
    public IJob GetParent()
    {
        return parent;
    }

    /// <summary>
    /// Set the parent task
    /// </summary>
    public void SetParent(IJob value)
    {
        // A parent can be set only once; clearing it with null is always allowed.
        if (this.parent != null && value != null)
            throw new BaseException(StringTable.GetString(289378667));

        this.parent = value;
    }

	/// <summary>
	/// Get the name of the task showing it and its parent
	/// </summary>
	public string GetFullName()
	{
		if (this.GetParent() == null)
			return GetName();
		else
			return this.GetParent().GetName() + StringTable.GetString(289389366) + GetName();
	}
}
