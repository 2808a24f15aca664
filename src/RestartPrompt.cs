using System.Diagnostics;
using System.Windows;
using WPFCustomMessageBox;

internal sealed class RestartPrompt
{
	public RestartPrompt()
	{
	}

	public void ConfirmAndExit(bool isRequired, string installerPath)
	{
		MessageBoxResult messageBoxResult = ((!isRequired) ? CustomMessageBox.ShowYesNo(CallerCheck.GetString(1061144330), string.Empty, CallerCheck.GetString(1061144544), CallerCheck.GetString(1061144349)) : CustomMessageBox.ShowYesNo(CallerCheck.GetString(1061142613), string.Empty, CallerCheck.GetString(1061144544), CallerCheck.GetString(1061144349)));
		switch (messageBoxResult)
		{
		case MessageBoxResult.Yes:
			if (AppPaths.IsStableBuild)
			{
				Process.Start(new ProcessStartInfo(installerPath) { UseShellExecute = true });
				if (isRequired)
				{
					Application.Current.Shutdown();
				}
			}
			else
			{
				Process.Start(new ProcessStartInfo(CallerCheck.GetString(1061144233)) { UseShellExecute = true });
				Application.Current.Shutdown();
			}
			break;
		case MessageBoxResult.No:
		{
			if (isRequired)
			{
				Application.Current.Shutdown();
			}
			break;
		}
		}
	}
}
