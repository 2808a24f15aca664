/*
 * Wraps a name for list display, exposing both the raw name and its translation, and raises
 * PropertyChanged when the name is set.
 */
using System.ComponentModel;

namespace App.Views
{
	internal sealed class LocalizableItem : INotifyPropertyChanged
	{
		private string name;

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
				OnPropertyChanged(CallerCheck.anw(1061143885));
			}
		}

		public string LocalizedName
		{
			get
			{
				string text = StringExtensions.Translate(name);
				// An empty or null translation falls back to the raw name so the item never
				// displays blank.
				if (text == string.Empty || text == null)
				{
					return name;
				}
				return StringExtensions.Translate(name);
			}
		}

		public LocalizableItem(string name)
		{
			// Assigning through the property raises PropertyChanged, though no handler can be
			// attached yet inside the constructor.
			Name = name;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
