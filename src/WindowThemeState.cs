/*
 * Observable holder for a window's text colour scheme and window state, raising change
 * notifications for bindings.
 */
using System.Windows;
using App.Views;

internal sealed class WindowThemeState : NotifyingModel
{
	public WindowThemeState()
	{
	}

	public TextColorScheme theme
	{
		get
		{
			return this.currentTheme;
		}
		set
		{
			this.currentTheme = value;
			// Unlike windowState, the theme notifies even when the assigned value is unchanged.
			base.RaisePropertyChanged(CallerCheck.GetString(1061100541));
		}
	}

	public WindowState windowState
	{
		get
		{
			return this.currentWindowState;
		}
		set
		{
			if (this.currentWindowState == value)
			{
				return;
			}
			this.currentWindowState = value;
			base.RaisePropertyChanged(CallerCheck.GetString(1061100513));
		}
	}

	private TextColorScheme currentTheme;

	private WindowState currentWindowState;
}
