using System;
using System.Collections.Generic;
using System.Linq;

public static class ValueNameMap
{
	private static readonly Dictionary<MessageKind, string> names = new Dictionary<MessageKind, string>
	{
		{
			MessageKind.None,
			null
		},
		{
			MessageKind.Notice,
			CallerCheck.GetString(1061146511)
		},
		{
			MessageKind.Error,
			CallerCheck.GetString(1061146547)
		},
		{
			MessageKind.Info,
			CallerCheck.GetString(1061146534)
		},
		{
			MessageKind.Warning,
			CallerCheck.GetString(1061146583)
		},
		{
			MessageKind.Prompt,
			CallerCheck.GetString(1061146567)
		},
		{
			MessageKind.Caption,
			CallerCheck.GetString(1061146611)
		}
	};

	private static readonly Dictionary<string, MessageKind> values = new Dictionary<string, MessageKind>
	{
		{
			DisplayStrings.NoticeKey,
			MessageKind.Notice
		},
		{
			DisplayStrings.ErrorKey,
			MessageKind.Error
		},
		{
			DisplayStrings.InfoKey,
			MessageKind.Info
		},
		{
			DisplayStrings.WarningKey,
			MessageKind.Warning
		},
		{
			DisplayStrings.PromptKey,
			MessageKind.Prompt
		},
		{
			DisplayStrings.CaptionKey,
			MessageKind.Caption
		}
	};

	public static string ToName(this MessageKind kind)
	{
		return names[kind];
	}

	public static MessageKind ToValue(this string name)
	{
		try
		{
			return values[name];
		}
		catch (Exception)
		{
			return MessageKind.Notice;
		}
	}

	public static string FindName(MessageKind kind)
	{
		string text = values.FirstOrDefault((KeyValuePair<string, MessageKind> p) => p.Value == kind).Key;
		if (text == null)
		{
			return DisplayStrings.CaptionKey;
		}
		return text;
	}
}
