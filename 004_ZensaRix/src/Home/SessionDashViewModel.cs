/*
 * Holds an observable collection of light sessions for a dashboard and takes date-based load
 * requests through ILoadByDate. The injected constructor keeps the app settings and the session
 * query service. The parameterless constructor leaves both null.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SkiaSharp;
using LiveChartsCore;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.VisualElements;
using Prism.Commands;
using Yummy.App;
using Yummy.Performance;
using Yummy.Types;
using Yummy.Client.UI;

namespace ZensaRix.Home
{
    public class SessionDashViewModel : BindableBase, ILoadByDate
    {
        readonly FarmAppSettings farmApp;
        readonly IAppConfig localConfig;
        readonly ILightSessionQuery lightSessionQuery;

        /// <summary>
        /// Initialised inline so bindings get a non-null, empty collection whichever constructor
        /// ran.
        /// </summary>
        public ObservableCollection<LightSession> Sessions { get; private set; } = new ObservableCollection<LightSession>();

        public SessionDashViewModel()
        {
            //for testing
        }

        public SessionDashViewModel(

            FarmAppSettings farmApp,
            ILightSessionQuery lightSessionQuery)
        {
            this.farmApp = farmApp;
            this.lightSessionQuery = lightSessionQuery;
        }

        public DelegateCommand SomeCommand { get; private set; }

        private async void ExecuteSomeCommand()
        {

        }

        /// <summary>
        /// RunQuery is the ILoadByDate entry point that receives the date to load.
        /// </summary>
        public async Task RunQuery(DateTime date)
        {
            throw new NotImplementedException();
        }
    }
}
