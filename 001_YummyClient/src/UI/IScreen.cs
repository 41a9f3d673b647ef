/*
 * Read-only description of a navigable screen: order, category, code, title, icon, required
 * permission, selection state and an optional view model, with change notifications.
 */
using System.ComponentModel;

namespace Yummy.Client.UI
{
	public interface IScreen: INotifyPropertyChanged
	{

		public int Order { get; }
		public string Category { get; }
		public string Code { get; }
		public string Title { get; }
		public string IconId { get; }
		public string Permission { get; }
		public bool IsSelected { get; }
		public INavigationAware? ScreenViewModel { get; }
	}
}
