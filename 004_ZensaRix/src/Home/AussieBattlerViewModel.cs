/*
 * Holds a command property and a private export step that builds a date-stamped spreadsheet file
 * name from the organisation code.
 */
using System;
using Prism.Commands;
using Yummy.App;
using Yummy.Types;

namespace ZensaRix.Home
{
    public class AussieBattlerViewModel : BindableBase
    {
        private readonly FarmAppSettings farmApp;
        private readonly IAppConfig localConfig;

        public AussieBattlerViewModel()
        { }

        public AussieBattlerViewModel(FarmAppSettings farmApp, IAppConfig localConfig)
        {
        }

        public DelegateCommand ContractorReportsPreviousFYCommand { get; private set; }

        private async void ExecuteExportProdData()
        {
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            // The name joins the org code, fixed text, a space, the yyyy-MM-dd date and ".xlsx".
            // That date form sorts files by day.
            string fileName = farmApp.Org.Code + "_weekly_financial_report " + today + ".xlsx";


        }



    }
}
