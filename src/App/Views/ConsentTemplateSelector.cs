/*
 * Chooses a data template per item: ConsentData items get one resource-keyed template, and every
 * other item gets a second one.
 */
using valtara.Business.Consent.Model;
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
	internal sealed class ConsentTemplateSelector : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// FindResource is called on the container, so the lookup walks up from that element
			// through its resource scopes to the application resources.
			FrameworkElement element = container as FrameworkElement;
			if (item is ConsentData)
			{
				return element.FindResource(CallerCheck.anw(1061104397)) as DataTemplate;
			}
			return element.FindResource(CallerCheck.anw(1061104443)) as DataTemplate;
		}
	}
}
