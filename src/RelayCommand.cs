/*
 * Adapts two delegates to ICommand: Execute forwards to the action and CanExecute to the
 * predicate. Subscribing to and unsubscribing from CanExecuteChanged use lock-free
 * compare-and-swap loops.
 */
using System;
using System.Windows.Input;

public sealed class RelayCommand : ICommand {
	private Predicate<object> canExecute;

	private Action<object> execute;

	private EventHandler canExecuteChanged;

	public event EventHandler CanExecuteChanged {
		add {
			// Combines with a snapshot and publishes only if the field still holds that snapshot;
			// otherwise it retries with the value another thread wrote, so no concurrent change is
			// lost.
			EventHandler eventHandler = canExecuteChanged;
			while (true) {
				EventHandler eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
				eventHandler = System.Threading.Interlocked.CompareExchange(ref canExecuteChanged, value2, eventHandler2);
				if (eventHandler == eventHandler2) {
					break;
				}
			}
		}
		remove {
			EventHandler eventHandler = canExecuteChanged;
			while (true) {
				EventHandler eventHandler2 = eventHandler;
				EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
				eventHandler = System.Threading.Interlocked.CompareExchange(ref canExecuteChanged, value2, eventHandler2);
				if (eventHandler == eventHandler2) {
					break;
				}
			}
		}
	}

	public RelayCommand(Action<object> execute)
		: this(execute, null) {
	}

	public RelayCommand(Action<object> execute, Predicate<object> canExecute) {
		this.execute = execute;
		this.canExecute = canExecute;
	}

	public bool CanExecute(object parameter) {
		if (canExecute == null) {
			// With no predicate, the command is always executable.
			return true;
		}

		return canExecute(parameter);
	}

	public void Execute(object parameter) {
		// Runs the action without consulting CanExecute first.
		execute(parameter);
	}
}
