/*
 * Application class that receives its logger, launcher and service provider through the
 * constructor. It hands startup to the launcher: the environment is initialized first, then the
 * app bootstraps itself with this instance. On exit it logs a timestamp.
 */
using Microsoft.Extensions.Logging;
using System;

using System.Windows;

using ZensaRix.App;
using Yummy.Client.Employees;
using Yummy.Logging;

namespace ZensaRix
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class BerryFMSApp : Application
	{
		private ILogger<BerryFMSApp> logger;
		private Launcher launcher;

		/// <summary>
		/// The {0} placeholder is filled with DateTime.Now in OnExit.
		/// </summary>
		const string ExitMessage = "{0} Application Exiting";

		public IServiceProvider Services { get; }

		public BerryFMSApp(ILogger<BerryFMSApp> logger, Launcher launcher, IServiceProvider services)
		{
			this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
			// The logger is assigned before InitializeComponent, so the log call just after it has
			// a logger to use.
			InitializeComponent();
			logger.LogInformation("BerryFMSApp was created");
			this.launcher = launcher ?? throw new ArgumentNullException(nameof(launcher));
			Services = services ?? throw new ArgumentNullException(nameof(services));
		}


		protected override async void OnStartup(StartupEventArgs e)
		{
			// The base startup runs before the launcher does its work, and InitializeEnvironment
			// must come before App_Startup.
			base.OnStartup(e);
			// First, make sure Environment and Variables are properly initialized
			launcher.InitializeEnvironment();
			// then bootstrap the app
			launcher.App_Startup(this);
		}

		protected override void OnExit(ExitEventArgs e)
		{
			logger.LogInformation(ExitMessage, DateTime.Now);    // LOG BERRYAPP EXIT
			base.OnExit(e);
		}
	}
}
