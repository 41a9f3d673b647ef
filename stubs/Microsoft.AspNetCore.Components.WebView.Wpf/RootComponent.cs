// Stand-in for Microsoft.AspNetCore.Components.WebView.Wpf.RootComponent and its collection: a
// Blazor component type and the CSS selector of the host page element it renders into.
using System.Collections.ObjectModel;

namespace Microsoft.AspNetCore.Components.WebView.Wpf;

public class RootComponent
{
    public string Selector { get; set; } = string.Empty;

    public Type ComponentType { get; set; } = null!;
}

public class RootComponentsCollection : ObservableCollection<RootComponent>
{
}
