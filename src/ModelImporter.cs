/*
 * Parses a JSON text into a title and a list of ReaderState groups. The constructor reads the
 * root's item array, builds one ReaderState per item from ten integer fields and one text field,
 * then walks that item's entries, each holding a paging object and a properties object. An entry
 * is kept only when its properties title equals KeyTable.Keys[2], Keys[4], or Keys[0] together
 * with a flag that IsMeaningful reports as true; each match becomes a ConfigurationData in the
 * group's ChapterEntries. Groups with no kept entry are dropped, and the constructor leaves
 * ExtraGroups empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

internal sealed class ModelImporter
{
	public string Title;

	/// <summary>
	/// Filled in the order of the JSON item array, and only with groups that kept at least one
	/// entry.
	/// </summary>
	public List<ReaderState> Groups = new List<ReaderState>();

	public List<ReaderState> ExtraGroups = new List<ReaderState>();

	public ModelImporter(string jSonString)
	{
		// Malformed text makes JObject.Parse throw; a missing item array casts to null, and the
		// foreach below then throws NullReferenceException.
		JObject root = JObject.Parse(jSonString);
		JArray items = (JArray)root[CallerCheck.anw(1061121504)];
		Title = (string)root.GetValue(CallerCheck.anw(1061121309));
		foreach (JObject item in items)
		{
			// The int casts throw when a property is missing, null or not convertible, which
			// aborts the whole import, while a missing TextValue just becomes null.
			ReaderState state = new ReaderState
			{
				IntValue01 = (int)item.GetValue(CallerCheck.anw(1061121292)),
				IntValue02 = (int)item.GetValue(CallerCheck.anw(1061121342)),
				IntValue03 = (int)item.GetValue(CallerCheck.anw(1061121325)),
				IntValue04 = (int)item.GetValue(CallerCheck.anw(1061121371)),
				IntValue05 = (int)item.GetValue(CallerCheck.anw(1061121355)),
				IntValue07 = (int)item.GetValue(CallerCheck.anw(1061121403)),
				IntValue06 = (int)item.GetValue(CallerCheck.anw(1061121387)),
				IntValue08 = (int)item.GetValue(CallerCheck.anw(1061121179)),
				IntValue09 = (int)item.GetValue(CallerCheck.anw(1061121162)),
				IntValue10 = (int)item.GetValue(CallerCheck.anw(1061121210)),
				TextValue = (string)item.GetValue(CallerCheck.anw(1061121192))
			};
			// An item without this entries array also fails with NullReferenceException.
			foreach (JObject entry in (JArray)item[CallerCheck.anw(1061121223)])
			{
				JObject paging = (JObject)entry[CallerCheck.anw(1061121224)];
				JObject properties = (JObject)entry[CallerCheck.anw(1061126288)];
				// A missing properties object makes this call throw before any branch is tried;
				// entries whose title matches no branch are skipped silently.
				string text = (string)properties.GetValue(CallerCheck.anw(1061121277));
				if (text == KeyTable.Keys[2])
				{
					// Here every flag goes through IsMeaningful, and a null answer falls back to
					// false through ??, so absent or unreadable flags never throw.
					state.ChapterEntries.Add(new ConfigurationData
					{
						Title = text,
						ItemLimit = AppUtilities.ToInt32OrMinusOne((string)paging.GetValue(CallerCheck.anw(1061121525))),
						PageIndex = AppUtilities.ToInt32OrMinusOne((string)paging.GetValue(CallerCheck.anw(1061121250))),
						PageSize = AppUtilities.ToInt32OrMinusOne((string)paging.GetValue(CallerCheck.anw(1061121258))),
						TotalCount = AppUtilities.ToInt32OrMinusOne((string)paging.GetValue(CallerCheck.anw(1061121054))),
						Subtitle = (string)properties.GetValue(CallerCheck.anw(1061126278)),
						IsVisible = AppUtilities.IsMeaningful((string)properties.GetValue(CallerCheck.anw(1061121025))) ?? false,
						IsReadOnly = AppUtilities.IsMeaningful((string)properties.GetValue(CallerCheck.anw(1061121074))) ?? false,
						IsPreferred = AppUtilities.IsMeaningful((string)properties.GetValue(CallerCheck.anw(1061121058))) ?? false,
						can = AppUtilities.IsMeaningful((string)properties.GetValue(CallerCheck.anw(1061121109))) ?? false,
						IsSelected = AppUtilities.IsMeaningful((string)properties.GetValue(CallerCheck.anw(1061121114))) ?? false,
						RetryCount = AppUtilities.ToInt32OrMinusOne((string)properties.GetValue(CallerCheck.anw(1061121102))),
						Label = (string)properties.GetValue(CallerCheck.anw(1061121138)),
						Code = (string)properties.GetValue(CallerCheck.anw(1061121121)),
						Offset = AppUtilities.ToInt32OrMinusOne((string)properties.GetValue(CallerCheck.anw(1061118869))),
						Message = (string)properties.GetValue(CallerCheck.anw(1061118872))
					});
				}
				else if (text == KeyTable.Keys[4])
				{
					// This branch casts the flags straight to bool, so a missing or non-boolean
					// value throws instead of defaulting to false, and it leaves IsSelected,
					// RetryCount, Label and Code at ConfigurationData's defaults.
					state.ChapterEntries.Add(new ConfigurationData
					{
						Title = text,
						ItemLimit = AppUtilities.ToInt32OrMinusOne((string)paging.GetValue(CallerCheck.anw(1061121525))),
						PageIndex = AppUtilities.ToInt32OrMinusOne((string)paging.GetValue(CallerCheck.anw(1061121250))),
						PageSize = AppUtilities.ToInt32OrMinusOne((string)paging.GetValue(CallerCheck.anw(1061121258))),
						TotalCount = AppUtilities.ToInt32OrMinusOne((string)paging.GetValue(CallerCheck.anw(1061121054))),
						Subtitle = (string)properties.GetValue(CallerCheck.anw(1061126278)),
						IsVisible = (bool)properties.GetValue(CallerCheck.anw(1061121025)),
						IsReadOnly = (bool)properties.GetValue(CallerCheck.anw(1061121074)),
						IsPreferred = (bool)properties.GetValue(CallerCheck.anw(1061121058)),
						can = (bool)properties.GetValue(CallerCheck.anw(1061121109)),
						Offset = AppUtilities.ToInt32OrMinusOne((string)properties.GetValue(CallerCheck.anw(1061118869))),
						Message = (string)properties.GetValue(CallerCheck.anw(1061118872))
					});
				}
				else if (text == KeyTable.Keys[0] && AppUtilities.IsMeaningful((string)properties.GetValue(CallerCheck.anw(1061118857))) == true)
				{
					// Reached only when the extra flag is true, since both false and null fail the
					// == true test; unlike the other branches, Message comes from CallerCheck.anw
					// instead of the JSON, and IsActive and Category are filled as well.
					state.ChapterEntries.Add(new ConfigurationData
					{
						Title = text,
						ItemLimit = AppUtilities.ToInt32OrMinusOne((string)paging.GetValue(CallerCheck.anw(1061121525))),
						PageIndex = AppUtilities.ToInt32OrMinusOne((string)paging.GetValue(CallerCheck.anw(1061121250))),
						PageSize = AppUtilities.ToInt32OrMinusOne((string)paging.GetValue(CallerCheck.anw(1061121258))),
						TotalCount = AppUtilities.ToInt32OrMinusOne((string)paging.GetValue(CallerCheck.anw(1061121054))),
						Subtitle = (string)properties.GetValue(CallerCheck.anw(1061126278)),
						IsVisible = AppUtilities.IsMeaningful((string)properties.GetValue(CallerCheck.anw(1061121025))) ?? false,
						IsReadOnly = AppUtilities.IsMeaningful((string)properties.GetValue(CallerCheck.anw(1061121074))) ?? false,
						IsPreferred = AppUtilities.IsMeaningful((string)properties.GetValue(CallerCheck.anw(1061121058))) ?? false,
						can = AppUtilities.IsMeaningful((string)properties.GetValue(CallerCheck.anw(1061121109))) ?? false,
						IsSelected = AppUtilities.IsMeaningful((string)properties.GetValue(CallerCheck.anw(1061121114))) ?? false,
						RetryCount = AppUtilities.ToInt32OrMinusOne((string)properties.GetValue(CallerCheck.anw(1061121102))),
						Label = (string)properties.GetValue(CallerCheck.anw(1061121138)),
						Code = (string)properties.GetValue(CallerCheck.anw(1061121121)),
						Offset = AppUtilities.ToInt32OrMinusOne((string)properties.GetValue(CallerCheck.anw(1061118869))),
						Message = CallerCheck.anw(1061118905),
						IsActive = AppUtilities.IsMeaningful((string)properties.GetValue(CallerCheck.anw(1061118857))) ?? false,
						Category = (string)properties.GetValue(CallerCheck.anw(1061145656))
					});
				}
			}
			// For example, an item with three entries whose titles match no key keeps zero entries
			// and is not added.
			if (state.ChapterEntries.Count() > 0)
			{
				Groups.Add(state);
			}
		}
	}
}
