namespace ZensaRix.Shell.Home
{
    /// <summary>
    /// A widget the widget version of the home screen is given to show.
    /// </summary>
    public interface IHomeWidget
    {
    }
}
