using System;
using System.ComponentModel;
using System.Threading;

namespace App.Views {
	// https://docs.microsoft.com/en-us/dotnet/desktop/wpf/advanced/how-to-implement-propertychanged-and-propertychanging?view=netframeworkdesktop-4.8
	/// <summary>
	/// Class used for Notifying that when this class variables changes, it should be notified to listeners.
	/// </summary>
	sealed class SectionViewModel : INotifyPropertyChanged {
		PropertyChangedEventHandler changed;
		string sectionName = string.Empty;

		/// <summary>
		/// Constructor of this class.
		/// </summary>
		/// <param name="sectionName">Holds the name of part/table(section categorization for an options group)</param>
		public SectionViewModel(string sectionName) {
			SectionName = sectionName;
		}

		/// <summary>
		/// It holds the name of the section/table
		/// </summary>
		public string SectionName {
			get {
				// The stored name is passed through Translate on every read; the setter stores the raw
				// value.
				return StringExtensions.Translate(sectionName);
			}

			set {
				sectionName = value;

				// Raised even when the new value equals the old one.
				Notify(CallerCheck.anw(1061115317));
			}
		}

		/// <summary>
		/// Adds or removes the PropertyChange event
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged {
			add {
				PropertyChangedEventHandler handler = changed;
				PropertyChangedEventHandler newHandler;
				do {
					newHandler = handler;
					// Lock-free subscribe: retries until no other thread replaced the handler list
					// between read and swap.
					PropertyChangedEventHandler comparison = (PropertyChangedEventHandler)Delegate.Combine(newHandler, value);
					handler = Interlocked.CompareExchange(ref changed, comparison, newHandler);
				} while (!ReferenceEquals(handler, newHandler));
			}

			remove {
				PropertyChangedEventHandler handler = changed;
				PropertyChangedEventHandler newHandler;
				do {
					newHandler = handler;
					// Same retry loop for removal, so concurrent add and remove never lose a
					// handler.
					PropertyChangedEventHandler comparison = (PropertyChangedEventHandler)Delegate.Remove(newHandler, value);
					handler = Interlocked.CompareExchange(ref changed, comparison, newHandler);
				} while (!ReferenceEquals(handler, newHandler));
			}
		}

		/// <summary>
		/// Reads the field twice, so a handler removed on another thread in between can make the
		/// second read null.
		/// </summary>
		void Notify(string prop) {
			if (changed != null) {
				changed(this, new PropertyChangedEventArgs(prop));
			}
		}
	};
}
