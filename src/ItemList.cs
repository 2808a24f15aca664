/*
 * Wraps a list of DialogRequest items with an add method and an emptiness check.
 */
using System.Collections.Generic;

internal sealed class ItemList
{
	private List<DialogRequest> items = new List<DialogRequest>();

	public ItemList()
	{
	}

	public ItemList(List<DialogRequest> list)
	{
		// A null argument is replaced by an empty list; HasItems still checks for null because the
		// Items setter can assign it.
		Items = list ?? new List<DialogRequest>();
	}

	public List<DialogRequest> Items
	{
		get
		{
			return items;
		}
		set
		{
			items = value;
		}
	}

	public void AddItem(DialogRequest item)
	{
		Items.Add(item);
	}

	public bool HasItems()
	{
		return Items != null && Items.Count > 0;
	}
}
