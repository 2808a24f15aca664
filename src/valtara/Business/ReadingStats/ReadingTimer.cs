/*
 * Measures reading time per reader controller in one shared instance guarded by a single lock.
 * Only one controller runs at a time, and starting another one stops the current one. Running time
 * is banked into accumulatedTimes whenever its start date is removed by a pause, stop, host
 * deactivation or idle timeout. Each stretch is cut off 900 seconds after the last interaction. A
 * dispatcher timer checks for idleness every 30 seconds, and UserDidInteract resumes only an idle
 * pause.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace valtara.Business.ReadingStats;

internal class ReadingTimer
{
	public const string CONTROLLER_PDF = "PdfReader";

	public const string CONTROLLER_EPUB = "EpubReader";

	/// <summary>
	/// Time more than 900 seconds after the last interaction is never credited, even before the
	/// idle check fires.
	/// </summary>
	private const double IdleTimeoutSeconds = 900.0;

	private const double IdleCheckSeconds = 30.0;

	private static readonly Lazy<ReadingTimer> _instance = new Lazy<ReadingTimer>(() => new ReadingTimer());

	private readonly Dictionary<string, double> accumulatedTimes = new Dictionary<string, double>();

	private readonly Dictionary<string, DateTime> startDates = new Dictionary<string, DateTime>();

	private readonly Dictionary<string, bool> pausedStates = new Dictionary<string, bool>();

	private string currentControllerName;

	private bool isPaused;

	private bool isHostActive = true;

	private bool isIdlePaused;

	private DateTime lastActivityDate;

	private readonly object gate = new object();

	private DispatcherTimer idleTimer;

	public static ReadingTimer Instance => _instance.Value;

	private ReadingTimer()
	{
	}

	public void StartTimer(string controllerName)
	{
		if (string.IsNullOrEmpty(controllerName))
		{
			return;
		}
		lock (gate)
		{
			// Switching controllers banks the previous controller's total and then discards it, so
			// a caller who needs that total must call StopTimer first.
			if (currentControllerName != null && currentControllerName != controllerName)
			{
				StopLocked(currentControllerName);
			}
			currentControllerName = controllerName;
			isPaused = false;
			isIdlePaused = false;
			if (!accumulatedTimes.ContainsKey(controllerName))
			{
				accumulatedTimes[controllerName] = 0.0;
			}
			StartIdleDetectionLocked();
			// While the host is inactive, the controller starts paused; SetHostActive(true)
			// resumes it later.
			if (!isHostActive)
			{
				startDates.Remove(controllerName);
				isPaused = true;
				pausedStates[controllerName] = true;
			}
			else
			{
				// An existing start date is kept, so calling StartTimer again for the running
				// controller does not restart its stretch.
				if (!startDates.ContainsKey(controllerName))
				{
					startDates[controllerName] = DateTime.UtcNow;
				}
				pausedStates[controllerName] = false;
			}
		}
	}

	public double StopTimer(string controllerName)
	{
		if (string.IsNullOrEmpty(controllerName))
		{
			return 0.0;
		}
		lock (gate)
		{
			return StopLocked(controllerName);
		}
	}

	/// <summary>
	/// Returns the total, including the running stretch, and then forgets the controller, so a
	/// second stop returns 0.
	/// </summary>
	private double StopLocked(string controllerName)
	{
		CreditElapsedLocked(controllerName);
		accumulatedTimes.TryGetValue(controllerName, out var total);
		accumulatedTimes.Remove(controllerName);
		startDates.Remove(controllerName);
		pausedStates.Remove(controllerName);
		if (currentControllerName == controllerName)
		{
			currentControllerName = null;
			isPaused = false;
			isIdlePaused = false;
			StopIdleDetectionLocked();
		}
		return total;
	}

	public void SetHostActive(bool active)
	{
		lock (gate)
		{
			isHostActive = active;
			if (active)
			{
				ResumeLocked();
			}
			else
			{
				PauseLocked();
			}
		}
	}

	public void PauseTimer()
	{
		lock (gate)
		{
			PauseLocked();
		}
	}

	private void PauseLocked()
	{
		// Any pause clears the idle flag, so a later interaction does not resume a pause requested
		// by the user or the host.
		isIdlePaused = false;
		if (!isPaused && currentControllerName != null)
		{
			CreditElapsedLocked(currentControllerName);
			startDates.Remove(currentControllerName);
			isPaused = true;
			pausedStates[currentControllerName] = true;
		}
	}

	private double CappedElapsedSeconds(DateTime start)
	{
		DateTime utcNow = DateTime.UtcNow;
		// Clamps now to the last activity plus 900 s. For example, with a start at t=0, last
		// activity at t=100 and a query at t=2000, the result is 1000 seconds.
		DateTime t = lastActivityDate.AddSeconds(IdleTimeoutSeconds);
		if (utcNow > t)
		{
			utcNow = t;
		}
		double totalSeconds = (utcNow - start).TotalSeconds;
		if (!(totalSeconds > 0.0))
		{
			return 0.0;
		}
		return totalSeconds;
	}

	private void CreditElapsedLocked(string controllerName)
	{
		if (startDates.TryGetValue(controllerName, out var start))
		{
			double elapsed = CappedElapsedSeconds(start);
			if (elapsed > 0.0)
			{
				accumulatedTimes.TryGetValue(controllerName, out var accumulated);
				accumulatedTimes[controllerName] = accumulated + elapsed;
			}
		}
	}

	public void ResumeTimer()
	{
		lock (gate)
		{
			ResumeLocked();
		}
	}

	private void ResumeLocked()
	{
		string controllerName = currentControllerName;
		// Resumes only a controller marked as paused; the fresh start date means the paused
		// interval is never credited.
		if (isHostActive && controllerName != null && pausedStates.TryGetValue(controllerName, out var paused) && paused)
		{
			lastActivityDate = DateTime.UtcNow;
			isIdlePaused = false;
			startDates[controllerName] = DateTime.UtcNow;
			isPaused = false;
			pausedStates[controllerName] = false;
		}
	}

	/// <summary>
	/// Unlike StopTimer, this drops the total without crediting or returning it.
	/// </summary>
	public void ResetTimer(string controllerName)
	{
		if (string.IsNullOrEmpty(controllerName))
		{
			return;
		}
		lock (gate)
		{
			accumulatedTimes.Remove(controllerName);
			startDates.Remove(controllerName);
			pausedStates.Remove(controllerName);
			if (currentControllerName == controllerName)
			{
				currentControllerName = null;
				isPaused = false;
				isIdlePaused = false;
				StopIdleDetectionLocked();
			}
		}
	}

	public double GetCurrentTime(string controllerName)
	{
		if (string.IsNullOrEmpty(controllerName))
		{
			return 0.0;
		}
		lock (gate)
		{
			accumulatedTimes.TryGetValue(controllerName, out var total);
			// Adds the running stretch without banking it, so repeated reads do not change any
			// state.
			if (startDates.TryGetValue(controllerName, out var start))
			{
				total += CappedElapsedSeconds(start);
			}
			return total;
		}
	}

	public void UserDidInteract()
	{
		lock (gate)
		{
			lastActivityDate = DateTime.UtcNow;
			if (isIdlePaused)
			{
				isIdlePaused = false;
				ResumeLocked();
			}
		}
	}

	private void StartIdleDetectionLocked()
	{
		lastActivityDate = DateTime.UtcNow;
		if (idleTimer == null)
		{
			idleTimer = new DispatcherTimer
			{
				Interval = TimeSpan.FromSeconds(IdleCheckSeconds)
			};
			// The DispatcherTimer ticks on the dispatcher of the thread that created it, which is
			// the thread that first started a controller.
			idleTimer.Tick += delegate
			{
				CheckIdleTimeout();
			};
		}
		idleTimer.Start();
	}

	private void StopIdleDetectionLocked()
	{
		idleTimer?.Stop();
	}

	private void CheckIdleTimeout()
	{
		lock (gate)
		{
			// Pauses a running controller only after 900 s or more without interaction; the time
			// credited here is already capped at that mark.
			if (currentControllerName != null && !isPaused && (DateTime.UtcNow - lastActivityDate).TotalSeconds >= IdleTimeoutSeconds && !isIdlePaused)
			{
				isIdlePaused = true;
				if (currentControllerName != null && !isPaused)
				{
					CreditElapsedLocked(currentControllerName);
					startDates.Remove(currentControllerName);
					isPaused = true;
					pausedStates[currentControllerName] = true;
				}
			}
		}
	}
}
