/*
 * Callbacks for navigating to and from a view, a data-changed notice by type, and a title.
 */
using System;

namespace Yummy.Client.UI
{
	public interface INavigationAware
	{
		void OnNavigatedTo();

		void OnNavigatedFrom();

		void OnDataChanged(Type t);

		string Title { get; }
	}
}
