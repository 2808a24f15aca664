/*
 * Keeps a set of jobs keyed by Id and decides which of them run, starting at most one queued job
 * while another non-paused one runs. allTasks holds every live job, and runningTasks, the
 * queuedTasks linked list and failedTasks track where each one stands; most edits to them happen
 * under syncRoot. Callers add, enqueue, move, pause or cancel jobs. The jobs report back through
 * OnTaskProgress, which moves them between lists and calls TryStartNext to launch the queue head.
 * Most changes end in NotifyChanged, which raises changed.
 */
using App.Views;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class TaskScheduler2
{
    /// <summary>
    /// The events are private, and subscribers use the Add and Remove method pairs below.
    /// taskStarted fires when a job is enqueued and again when TryStartNext launches it.
    /// </summary>
    private event TaskEventHandler taskStarted;
    private event TaskEventHandler taskCompleted;
    private event TaskEventHandler taskStopped;
    private event TaskEventHandler taskAdded;
    private event TaskEventHandler taskFailed;
    private event TaskEventHandler taskRequeued;
    private event EventHandler changed;
    /// <summary>
    /// Guards the four collections. Monitor locks are re-entrant, and TryStartNext needs that
    /// because it takes this lock again inside itself.
    /// </summary>
    private object syncRoot = new object();
    /// <summary>
    /// Holds every live job by Id, whether running, paused or queued. A failed job leaves this map
    /// and sits only in failedTasks.
    /// </summary>
    private Dictionary<string, IEventSource> allTasks = new Dictionary<string, IEventSource>();
    private Dictionary<string, IEventSource> runningTasks = new Dictionary<string, IEventSource>();
    private LinkedList<IEventSource> queuedTasks = new LinkedList<IEventSource>();
    private LinkedList<IEventSource> failedTasks = new LinkedList<IEventSource>();
    /// <summary>
    /// Global pause: while it is true, TryStartNext starts nothing. NotifyChanged clears it once
    /// allTasks is empty.
    /// </summary>
    private bool paused = false;
    /// <summary>
    /// Set around batch operations so that any TryStartNext call made while it is set does nothing.
    /// </summary>
    private bool suppressTrigger = false;

    private static TaskScheduler2 instance = null;
    /// <summary>
    /// Counts only running entries whose status is not PAUSED. AddTask puts jobs into runningTasks
    /// without checking this limit.
    /// </summary>
    private static readonly int MaxConcurrentTasks = 1;
    public static TaskScheduler2 GetInstance()
    {
        if (instance == null)
        {
            instance = new TaskScheduler2();
        }
        return instance;
    }

    public TaskScheduler2() { }
    public void AddTaskStarted(TaskEventHandler handler)
    {
        this.taskStarted += handler;
    }
    public void RemoveTaskStarted(TaskEventHandler handler)
    {
        this.taskStarted -= handler;
    }
    public void AddTaskCompleted(TaskEventHandler handler)
    {
        this.taskCompleted += handler;
    }
    public void RemoveTaskCompleted(TaskEventHandler handler)
    {
        this.taskCompleted -= handler;
    }

    public void AddTaskStopped(TaskEventHandler handler)
    {
        this.taskStopped += handler;
    }
    public void RemoveTaskStopped(TaskEventHandler handler)
    {
        this.taskStopped -= handler;
    }
    public void AddTaskAdded(TaskEventHandler handler)
    {
        this.taskAdded += handler;
    }
    public void RemoveTaskAdded(TaskEventHandler handler)
    {
        this.taskAdded -= handler;
    }
    public void AddTaskFailed(TaskEventHandler handler)
    {
        this.taskFailed += handler;
    }
    public void RemoveTaskFailed(TaskEventHandler handler)
    {
        this.taskFailed -= handler;
    }
    public void AddTaskRequeued(TaskEventHandler handler)
    {
        this.taskRequeued += handler;
    }
    public void RemoveTaskRequeued(TaskEventHandler handler)
    {
        this.taskRequeued -= handler;
    }
    public void AddChanged(EventHandler handler)
    {
        this.changed += handler;
    }
    public void RemoveChanged(EventHandler handler)
    {
        this.changed -= handler;
    }
    public bool IsPaused()
    {
        return this.paused;
    }
    private void SetPaused(bool value)
    {
        this.paused = value;
    }
    /// <summary>
    /// Runs a job directly instead of through the queue. A job that is already running is ignored.
    /// A known PAUSED job with the same Id goes back to running and gets BeginUpdate, and the
    /// passed object stays unregistered. Any other known job is detached and replaced by the new
    /// object.
    /// </summary>
    public void AddTask(IEventSource task, bool enabled)
    {
        if (task == null)
        {
            return;
        }
        String key = task.Id;
        if (this.runningTasks.ContainsKey(key))
        {
            return;
        }
        lock (this.syncRoot)
        {
            // A job added again leaves the failed list, so GetTaskCount doesn't count it twice.
            this.RemoveFailedTask(key);
            if (this.allTasks.ContainsKey(key))
            {
                IEventSource existing = this.allTasks[key];
                this.queuedTasks.Remove(existing);
                if (existing.DownloadStatus == ReadingState.PAUSED)
                {
                    this.runningTasks.Add(key, existing);
                    existing.BeginUpdate();
                    this.NotifyChanged();
                    return;
                }
                existing.RemoveProgressHandler(this.OnTaskProgress);
                this.allTasks.Remove(key);
                this.allTasks.Add(key, task);
            }
            else
            {
                this.allTasks.Remove(key);
                this.allTasks.Add(key, task);
            }
            task.AddProgressHandler(this.OnTaskProgress);
            this.runningTasks.Add(key, task);
        }
        this.taskAdded?.Invoke(this, task);
        task.SetEnabled(enabled);
        this.NotifyChanged();
    }
    /// <summary>
    /// Moves a job between lists according to the kind of event it reports. Finished and Canceled
    /// drop it everywhere and detach the handler. ErrorOcurred does the same but files the job in
    /// failedTasks. Updated only takes it off running and puts it at the queue head, keeping the
    /// handler. Each of these four then calls TryStartNext.
    /// </summary>
    private void OnTaskProgress(object sender, ValueChangedEventArgs args)
    {
        if (sender is IEventSource)
        {
            IEventSource task = (IEventSource)sender;
            switch (args.GetValue())
            {
                case JobEventKind.Finished:
                    lock (this.syncRoot)
                    {
                        this.runningTasks.Remove(task.Id);
                        this.allTasks.Remove(task.Id);
                        this.queuedTasks.Remove(task);
                    }
                    this.taskCompleted?.Invoke(this, task);
                    task.RemoveProgressHandler(this.OnTaskProgress);
                    this.TryStartNext();
                    this.NotifyChanged();
                    break;
                case JobEventKind.Canceled:
                    lock (this.syncRoot)
                    {
                        this.runningTasks.Remove(task.Id);
                        this.allTasks.Remove(task.Id);
                        this.queuedTasks.Remove(task);
                    }
                    this.taskStopped?.Invoke(this, task);
                    task.RemoveProgressHandler(this.OnTaskProgress);
                    this.TryStartNext();
                    this.NotifyChanged();
                    break;
                case JobEventKind.ErrorOcurred:
                    {
                        task.Refresh();
                        lock (this.syncRoot)
                        {
                            this.runningTasks.Remove(task.Id);
                            this.allTasks.Remove(task.Id);
                            this.queuedTasks.Remove(task);
                            // Dropping any earlier failed entry with this Id first keeps
                            // failedTasks to one entry per Id.
                            this.RemoveFailedTask(task.Id);
                            this.failedTasks.AddLast(task);
                        }
                        this.taskStopped?.Invoke(this, task);
                        task.RemoveProgressHandler(this.OnTaskProgress);
                        this.TryStartNext();
                        this.NotifyChanged();
                        break;
                    }
                case JobEventKind.Updated:
                    lock (this.syncRoot)
                    {
                        // The job stays in allTasks, so it still counts as live and GetTask still
                        // finds it. The head position makes it the next job TryStartNext picks.
                        this.runningTasks.Remove(task.Id);
                        if (!this.queuedTasks.Contains(task))
                        {
                            this.queuedTasks.AddFirst(task);
                        }
                    }
                    this.taskRequeued?.Invoke(this, task);
                    this.TryStartNext();
                    this.NotifyChanged();
                    break;
                // Progress (and resume) is reported through taskFailed and does not change any list.
                case JobEventKind.ProgressChanged:
                    this.taskFailed?.Invoke(this, task);
                    break;
            }
        }
    }
    /// <summary>
    /// Queues a job without running it directly. Running jobs are ignored. A known job is only
    /// replaced when its status is FAILED; otherwise the call returns inside the lock, before any
    /// handler is attached or any event is raised.
    /// </summary>
    public void EnqueueTask(IEventSource task, bool enabled)
    {
        if (task == null)
        {
            return;
        }
        String key = task.Id;
        if (this.runningTasks.ContainsKey(key))
        {
            return;
        }
        lock (this.syncRoot)
        {
            this.RemoveFailedTask(key);
            if (this.allTasks.ContainsKey(key))
            {
                if (this.allTasks[key].DownloadStatus != ReadingState.FAILED)
                {
                    return;
                }
                this.allTasks.Remove(key);
            }
            this.allTasks.Add(key, task);
            if (!this.queuedTasks.Contains(task))
            {
                // enabled puts the job at the head of the queue (download first).
                if (enabled) this.queuedTasks.AddFirst(task); else this.queuedTasks.AddLast(task);
            }
        }
        task.AddProgressHandler(this.OnTaskProgress);
        this.taskStarted?.Invoke(this, task);
        this.TryStartNext();
        this.NotifyChanged();
    }
    /// <summary>
    /// Cancels a live job, or else drops a failed entry with the key. For a live job, the lists are
    /// updated and the handler detached before Cancel runs, so the scheduler's state is already
    /// final when the job acts on the cancel.
    /// </summary>
    public void RemoveTask(string key) //Cancel
    {
        if (this.allTasks.ContainsKey(key))
        {
            IEventSource task = this.allTasks[key];
            lock (this.syncRoot)
            {
                this.runningTasks.Remove(key);
                this.allTasks.Remove(key);
                this.queuedTasks.Remove(task);
            }
            task.RemoveProgressHandler(this.OnTaskProgress);
            task.Cancel();
            this.taskStopped?.Invoke(this, task);
            this.TryStartNext();
            this.NotifyChanged();
        }
        else if (this.RemoveFailedTask(key))
        {
            this.NotifyChanged();
        }
    }
    public void RemoveAllTasks()
    {
        // With suppressTrigger set, removing the running job doesn't start a queued job that the
        // loop is about to remove anyway. ToList takes a copy because RemoveTask changes allTasks
        // while the loop runs.
        suppressTrigger = true;
        try
        {
            foreach (String key in allTasks.Keys.ToList())
                this.RemoveTask(key);
        }
        finally { suppressTrigger = false; }
        lock (this.syncRoot)
        {
            this.failedTasks.Clear();
        }
        this.SetPaused(false);
        this.NotifyChanged();
    }
    /// <summary>
    /// Despite its name, this method pauses the job. The job's PAUSED event then requeues it at the
    /// head of the queue; suppressTrigger keeps that event from resuming it straight away.
    /// </summary>
    public void StartTask(string key) //Pause
    {
        if (this.allTasks.ContainsKey(key))
        {
            suppressTrigger = true;
            try { this.allTasks[key].Pause(); }
            finally { suppressTrigger = false; }
        }
    }
    public void PauseAll()
    {
        // Setting paused before the loop keeps any TryStartNext reached while jobs pause from
        // starting a queued job. The values are copied first so the loop doesn't depend on
        // runningTasks staying unchanged during each Pause.
        this.SetPaused(true);
        foreach (IEventSource task in this.runningTasks.Values.ToList())
        {
            task.Pause();
        }
        this.NotifyChanged();
    }
    public void ResumeAll()
    {
        this.SetPaused(false);
        this.TryStartNext();
        this.NotifyChanged();
    }
    public void MoveTask(string key, int position) //move position
    {
        lock (this.syncRoot)
        {
            IEventSource task = this.queuedTasks.FirstOrDefault(c => c.Id == key);
            if (task == null)
            {
                return;
            }
            List<IEventSource> list = this.queuedTasks.ToList();
            list.Remove(task);
            // The position is clamped after the job is taken out. For example, with queue A, B, C,
            // MoveTask("A", 10) clamps 10 to 2 and gives B, C, A, while a negative position puts
            // the job first.
            position = Math.Max(0, Math.Min(position, list.Count));
            list.Insert(position, task);
            this.queuedTasks = new LinkedList<IEventSource>(list);
        }
        this.NotifyChanged();
    }
    /// <summary>
    /// Moves a queued job to the head. Unless the scheduler is globally paused, it also pauses
    /// every running job so that the head can start. Under a global pause the job only moves, and
    /// TryStartNext returns early.
    /// </summary>
    public void PrioritizeTask(string key)
    {
        bool flag;
        lock (this.syncRoot)
        {
            flag = this.queuedTasks.Any(c => c.Id == key);
        }
        if (!flag)
        {
            return;
        }

        if (!IsPaused())
        {
            // suppressTrigger keeps the pauses from launching a job before the move. Moving
            // afterwards keeps the prioritized job ahead of any job that a pause sends back to the
            // queue head.
            suppressTrigger = true;
            try
            {
                foreach (IEventSource task in this.runningTasks.Values.ToList())
                {
                    task.Pause();
                }
            }
            finally { suppressTrigger = false; }
        }
        this.MoveTask(key, 0);
        this.TryStartNext();
        this.NotifyChanged();
    }
    public IEventSource GetTask(string key)
    {
        IEventSource task;
        if (this.allTasks.TryGetValue(key, out task))
        {
            return task;
        }
        return null;
    }
    public List<IEventSource> GetActiveTasks() // Trả về list task running
    {
        lock (this.syncRoot)
        {
            return this.runningTasks.Values.ToList();
        }
    }
    public List<IEventSource> GetPendingTasks() // Trả về list task queueing
    {
        lock (this.syncRoot)
        {
            return this.queuedTasks.ToList();
        }
    }
    public List<IEventSource> GetFinishedTasks() //Trả về list task error
    {
        lock (this.syncRoot)
        {
            return this.failedTasks.ToList();
        }
    }
    /// <summary>
    /// allTasks already holds running, paused and queued jobs, so the total is every live job plus
    /// the failed ones.
    /// </summary>
    public int GetTaskCount() // Trả về số lượng task error và queueing
    {
        lock (this.syncRoot)
        {
            return this.allTasks.Count + this.failedTasks.Count;
        }
    }
    /// <summary>
    /// Unlike RemoveAllTasks, this raises no taskStopped events. Handlers are detached under the
    /// lock, and Cancel runs afterwards on a copy, outside the lock.
    /// </summary>
    public void ResetTasks() // Clear all
    {
        List<IEventSource> list;
        lock (this.syncRoot)
        {
            this.runningTasks.Clear();
            this.queuedTasks.Clear();
            this.failedTasks.Clear();
            foreach (IEventSource task in this.allTasks.Values)
            {
                task.RemoveProgressHandler(this.OnTaskProgress);
            }
            list = this.allTasks.Values.ToList();
            this.allTasks.Clear();
        }
        foreach (IEventSource task in list)
        {
            task.Cancel();
        }
        this.SetPaused(false);
        this.NotifyChanged();
    }
    public List<string> GetTaskKeys() //Lấy list key
    {
        return this.allTasks.Keys.ToList();
    }
    public bool ContainsTask(string key)
    {
        return this.allTasks.ContainsKey(key);
    }
    /// <summary>
    /// Returns true only when a matching entry existed and was removed. Only the first entry with
    /// the Id is looked at.
    /// </summary>
    private bool RemoveFailedTask(string key) //Remove tasker error
    {
        IEventSource currentTasker = this.failedTasks.FirstOrDefault(c => c.Id == key);
        return currentTasker != null && this.failedTasks.Remove(currentTasker);
    }
    /// <summary>
    /// Clears the global pause once no live jobs remain, so jobs added later aren't held back by an
    /// earlier PauseAll, then raises changed.
    /// </summary>
    private void NotifyChanged()
    {
        bool flag;
        lock (this.syncRoot)
        {
            flag = this.allTasks.Count == 0;
        }
        if (this.IsPaused() & flag)
        {
            this.SetPaused(false);
        }
        this.changed?.Invoke(this, EventArgs.Empty);
    }
    /// <summary>
    /// Starts at most one job, the queue head. It needs no global pause, no suppression, and fewer
    /// than MaxConcurrentTasks running entries that are not PAUSED. For example, with one PAUSED
    /// job in runningTasks the count is 0, so the head still starts.
    /// </summary>
    private void TryStartNext() //Trigger tasker queueing
    {
        if (this.IsPaused() || suppressTrigger) // nếu đang pause all thì không trigger
        {
            return;
        }
        lock (this.syncRoot)
        if (this.queuedTasks.Count > 0)
        {
            if (runningTasks.Values.Count(t => t.DownloadStatus != ReadingState.PAUSED) >= MaxConcurrentTasks)
            {
                return;
            }
            lock (this.syncRoot)
            {
                // Both branches add the head to runningTasks. A PAUSED head then gets BeginUpdate,
                // and any other head gets SetEnabled(false).
                IEventSource currentTasker = this.queuedTasks.First.Value;
                this.queuedTasks.RemoveFirst();
                if (currentTasker.DownloadStatus == ReadingState.PAUSED)
                {
                    this.runningTasks.Add(currentTasker.Id, currentTasker);
                    currentTasker.BeginUpdate();
                }
                else
                {
                    this.runningTasks.Add(currentTasker.Id, currentTasker);

                    currentTasker.SetEnabled(false);
                }
                IEventSource runningTask;
                // taskStarted is raised only if this same object is still the running entry for
                // its Id, and its handlers run while syncRoot is held.
                if (this.taskStarted != null && this.runningTasks.TryGetValue(currentTasker.Id, out runningTask) && runningTask == currentTasker)
                {
                    this.taskStarted(this, currentTasker);
                }
            }
        }
    }
    public delegate void TaskEventHandler(TaskScheduler2 scheduler, IEventSource task);
}
