using System;
using System.Collections.Generic;

/// <summary>
/// One row of the action menu (ActionMenuWindow): its text, its icon path, the handler it runs after
/// the menu closes, and, when it opens a submenu, the submenu's groups and header text.
/// </summary>
internal sealed class DialogRequest
{
	private readonly Action callback;

	private bool isModal;

	private bool isDefault;

	private bool isVisible;

	private string helpText;

	private string iconName;

	private List<ItemList> actions = new List<ItemList>();

	public DialogRequest(string text, string caption, Action callback)
	{
		Text = text;
		Caption = caption;
		this.callback = callback;
	}

	public string Text { get; }

	private string Caption { get; }

	public string GetCaption()
	{
		return Caption;
	}

	public string GetIconName()
	{
		return iconName;
	}

	public Action GetCallback()
	{
		return callback;
	}

	public bool GetIsModal()
	{
		return isModal;
	}

	public void SetIsModal(bool value)
	{
		isModal = value;
	}

	public bool GetIsDefault()
	{
		return isDefault;
	}

	public void SetIsDefault(bool value)
	{
		isDefault = value;
	}

	/// <summary>True when the row opens a submenu (GetActions) instead of running its callback.</summary>
	public bool GetIsVisible()
	{
		return isVisible;
	}

	public void SetIsVisible(bool value)
	{
		isVisible = value;
	}

	public string GetHelpText()
	{
		return helpText;
	}

	public void SetHelpText(string value)
	{
		helpText = value;
	}

	public List<ItemList> GetActions()
	{
		return actions;
	}

	public void SetActions(List<ItemList> value)
	{
		actions = value;
	}
}
