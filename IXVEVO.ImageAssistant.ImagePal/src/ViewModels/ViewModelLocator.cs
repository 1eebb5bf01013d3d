/*
 * Builds one Microsoft dependency-injection container that holds a single shared instance of each
 * view model for the main window, the three workflows, the configuration tabs and the per-category
 * result tabs. It exposes each instance through a read-only property that XAML can bind to. The
 * first read of Locator runs the private constructor, which registers every type and then builds
 * the provider. After that, every property simply asks that provider for its type. Because every
 * registration is a singleton, repeated reads of a property return the same object, so views bound
 * to it share its state.
 */
using IXVEVO.ImageAssistant.ImagePal.Contracts;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.Services;
using IXVEVO.ImageAssistant.ImagePal.Views;
using Microsoft.Extensions.DependencyInjection;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    public class ViewModelLocator
    {
        #region const
        private const string ANALYZE_IMAGE = "AnalyzeImage";
        private const string MIGRATE_OS = "MigrateOS";
        private const string DOWNLOAD_SOFT_PAQS = "DownloadSoftPaqs";
        private const string GET_DRIVERS = "GetDrivers";
        #endregion

        #region members
        /// <summary>
        /// Static so the registrations outlive any one instance; the constructor also checks it to
        /// avoid registering a second time.
        /// </summary>
        private static ServiceCollection _services;
        /// <summary>
        /// Built once from _services at the end of the constructor and read by every property.
        /// Cleanup disposes it but leaves the reference in place.
        /// </summary>
        private static ServiceProvider _serviceProvider;
        /// <summary>
        /// Assigned by the constructor itself and again by the Locator getter, both times to the
        /// same object.
        /// </summary>
        private static ViewModelLocator _instance;
        #endregion // members

        #region ctor
        /// <summary>
        /// Private, so Locator is the only way to get an instance. Registering only records type
        /// mappings: no view model is created here, because the container builds each singleton on
        /// its first GetService call.
        /// </summary>
        private ViewModelLocator()
        {

            // Setup a service collection to be used for injection later on
            if (_services.IsNotNull()) return;
            // Plain type registrations let the container construct the view model, so each must
            // have a constructor whose parameters the container can resolve;
            // WfAnalyzeImageViewModel, for example, has a parameterless one.
            _services = new ServiceCollection();
            _services.AddSingleton<IMainViewModel, MainViewModel>();

            _services.AddSingleton<EditMyProductsViewModel>();
            _services.AddSingleton<WfAnalyzeImageViewModel>();
            _services.AddSingleton<WfDownloadSoftpaqsViewModel>();
            _services.AddSingleton<WfGetDriversViewModel>();
            _services.AddSingleton<CfgSettingsMainViewModel>();
            _services.AddSingleton<CfgSettingsDownloadViewModel>();
            _services.AddSingleton<CfgSettingsUnpackViewModel>();
            _services.AddSingleton<CfgSettingsProxyViewModel>();
            _services.AddSingleton<CfgSettingsServerViewModel>();
            _services.AddSingleton<CfgSettingsThreadViewModel>();
            _services.AddSingleton<GetSolutionAnalyzeImageViewModel>();
            _services.AddSingleton<GetSolutionDownloadSoftpaqsViewModel>();
            _services.AddSingleton<GetSolutionGetDriversViewModel>();
            _services.AddSingleton<AdvisoriesAnalyzeImageViewModel>();
            _services.AddSingleton<AdvisoriesDownloadSoftPaqsViewModel>();
            _services.AddSingleton<AdvisoriesGetDriversViewModel>();
            // The lambda's argument is the service provider, which is unused here. A singleton
            // factory runs once per provider, so each of these three recommendation view models
            // gets its own DownloadSolutionServiceEx rather than a shared one.
            _services.AddSingleton(vm => new RecommendationsAnalyzeImageViewModel(new DownloadSolutionServiceEx()));
            _services.AddSingleton(vm => new RecommendationsDownloadSoftpaqsViewModel(new DownloadSolutionServiceEx()));
            _services.AddSingleton(vm => new RecommendationsGetDriversViewModel(new DownloadSolutionServiceEx()));
            _services.AddSingleton<DriversAnalyzeImageViewModel>();
            _services.AddSingleton<DriversDownloadSoftPaqsViewModel>();
            _services.AddSingleton<DriversGetDriversViewModel>();
            _services.AddSingleton<SecurityAnalyzeImageViewModel>();
            _services.AddSingleton<SecurityDownloadSoftPaqsViewModel>();
            _services.AddSingleton<SecurityGetDriversViewModel>();
            _services.AddSingleton<FirmwareAnalyzeImageViewModel>();
            _services.AddSingleton<FirmwareDownloadSoftPaqsViewModel>();
            _services.AddSingleton<FirmwareGetDriversViewModel>();
            _services.AddSingleton<BiosSettingsAnalyzeImageViewModel>();
            _services.AddSingleton<BiosSettingsDownloadSoftPaqsViewModel>();
            _services.AddSingleton<BiosSettingsGetDriversViewModel>();
            _services.AddSingleton<QfeAnalyzeImageViewModel>();
            _services.AddSingleton<QfeDownloadSoftPaqsViewModel>();
            _services.AddSingleton<QfeGetDriversViewModel>();
            _services.AddSingleton<SoftwareAnalyzeImageViewModel>();
            _services.AddSingleton<SoftwareDownloadSoftPaqsViewModel>();
            _services.AddSingleton<SoftwareGetDriversViewModel>();
            _services.AddSingleton<SummaryAnalyzeImageViewModel>();
            _services.AddSingleton<SummaryDownloadSoftpaqsViewModel>();
            _services.AddSingleton<SummaryGetDriversViewModel>();
            _services.AddSingleton<NoninteractiveProgressWindowViewModel>();
            _services.AddSingleton(vm => new SupportedPlatformsViewModel(new SupportedPlatformsService()));
            
            // Must come after every AddSingleton call: the provider works from the registrations
            // present when it is built, so a type added to _services after this line could not be
            // resolved.
            _serviceProvider = _services.BuildServiceProvider();

            // Publishing the instance here means the Locator getter's own assignment stores this
            // same object.
            _instance = this;
        }
        #endregion // ctor

        #region properties 

        public static ViewModelLocator Locator
        {
            get
            {
                // Lazy creation: nothing is registered until Locator is first read.
                if (_instance.IsNull())
                    _instance = new ViewModelLocator();

                return _instance;
            }
        }

        /// <summary>
        /// Resolved by its interface to match the IMainViewModel registration. GetService looks up
        /// the exact registered service type and returns null when it is absent, so asking for
        /// MainViewModel directly would not find it.
        /// </summary>
        public IMainViewModel MainViewModel => _serviceProvider.GetService<IMainViewModel>();

        public SoftwareViewModel GetSoftwareViewModel => _serviceProvider.GetService<SoftwareViewModel>();

        public EditMyProductsViewModel EditMyProductsViewModel => _serviceProvider.GetService<EditMyProductsViewModel>();


        // Analyze WorkFlow
        public WfAnalyzeImageViewModel WfAnalyzeImageViewModel => _serviceProvider.GetService<WfAnalyzeImageViewModel>();

        // Download WorkFlow
        public WfDownloadSoftpaqsViewModel WfDownloadSoftpaqsViewModel => _serviceProvider.GetService<WfDownloadSoftpaqsViewModel>();

        // Get WorkFlow
        public WfGetDriversViewModel WfGetDriversViewModel => _serviceProvider.GetService<WfGetDriversViewModel>();

        // Configuration -> Main Tab
        public CfgSettingsMainViewModel CfgSettingsMain => _serviceProvider.GetService<CfgSettingsMainViewModel>();

        // Configuration -> Download Tab
        public CfgSettingsDownloadViewModel CfgSettingsDownload => _serviceProvider.GetService<CfgSettingsDownloadViewModel>();

        // Configuration -> Unpack Tab
        public CfgSettingsUnpackViewModel CfgSettingsUnpack => _serviceProvider.GetService<CfgSettingsUnpackViewModel>();

        // Configuration -> Proxy Tab
        public CfgSettingsProxyViewModel CfgSettingsProxy => _serviceProvider.GetService<CfgSettingsProxyViewModel>();

        // Configuration -> Server Tab
        public CfgSettingsServerViewModel CfgSettingsServer => _serviceProvider.GetService<CfgSettingsServerViewModel>();

        // Configuration -> Thread Tab
        public CfgSettingsThreadViewModel CfgSettingsThread => _serviceProvider.GetService<CfgSettingsThreadViewModel>();

        // Analyze workflow -> Solution tab
        public GetSolutionAnalyzeImageViewModel GetSolutionAnalyzeImage => _serviceProvider.GetService<GetSolutionAnalyzeImageViewModel>();

        // Download workflow -> Solution tab
        public GetSolutionDownloadSoftpaqsViewModel GetSolutionDownloadSoftpaqs => _serviceProvider.GetService<GetSolutionDownloadSoftpaqsViewModel>();

        // Get workflow -> Solution tab
        public GetSolutionGetDriversViewModel GetSolutionGetDrivers => _serviceProvider.GetService<GetSolutionGetDriversViewModel>();

        // Each category tab 
        public AdvisoriesBaseViewModel AnalyzeImageAdvisoriesBase => _serviceProvider.GetService<AdvisoriesAnalyzeImageViewModel>();
        public AdvisoriesBaseViewModel DownloadSoftPaqsAdvisoriesBase => _serviceProvider.GetService<AdvisoriesDownloadSoftPaqsViewModel>();
        public AdvisoriesBaseViewModel GetDriversAdvisoriesBase => _serviceProvider.GetService<AdvisoriesGetDriversViewModel>();
        /// <summary>
        /// SummaryAnalyzeImage keeps its concrete type, while the other two summary properties are
        /// exposed as SummaryBaseViewModel; all three still resolve their concrete registrations.
        /// </summary>
        public SummaryAnalyzeImageViewModel SummaryAnalyzeImage => _serviceProvider.GetService<SummaryAnalyzeImageViewModel>();
        public SummaryBaseViewModel SummaryDownloadSoftPaqs => _serviceProvider.GetService<SummaryDownloadSoftpaqsViewModel>();
        public SummaryBaseViewModel SummaryGetDrivers => _serviceProvider.GetService<SummaryGetDriversViewModel>();

        public RecommendationsAnalyzeImageViewModel RecommendationsAnalyzeImage => _serviceProvider.GetService<RecommendationsAnalyzeImageViewModel>();
        public RecommendationsDownloadSoftpaqsViewModel RecommendationsDownloadSoftpaqs => _serviceProvider.GetService<RecommendationsDownloadSoftpaqsViewModel>();
        public RecommendationsGetDriversViewModel RecommendationsGetDrivers => _serviceProvider.GetService<RecommendationsGetDriversViewModel>();

        /// <summary>
        /// Typed as a shared base class but resolving the concrete per-workflow type, because that
        /// concrete type is the registration key. For example, AnalyzeImageDrivers returns the
        /// DriversAnalyzeImageViewModel singleton viewed as a DriversViewModel.
        /// </summary>
        public DriversViewModel AnalyzeImageDrivers => _serviceProvider.GetService<DriversAnalyzeImageViewModel>();
        public DriversViewModel DownloadSoftPaqsDrivers => _serviceProvider.GetService<DriversDownloadSoftPaqsViewModel>();
        public DriversViewModel GetDriversDrivers => _serviceProvider.GetService<DriversGetDriversViewModel>();

        public SecurityViewModel AnalyzeImageSecurity => _serviceProvider.GetService<SecurityAnalyzeImageViewModel>();
        public SecurityViewModel DownloadSoftPaqsSecurity => _serviceProvider.GetService<SecurityDownloadSoftPaqsViewModel>();
        public SecurityViewModel GetDriversSecurity => _serviceProvider.GetService<SecurityGetDriversViewModel>();

        public FirmwareViewModel AnalyzeImageFirmware => _serviceProvider.GetService<FirmwareAnalyzeImageViewModel>();
        public FirmwareViewModel DownloadSoftPaqsFirmware => _serviceProvider.GetService<FirmwareDownloadSoftPaqsViewModel>();
        public FirmwareViewModel GetDriversFirmware => _serviceProvider.GetService<FirmwareGetDriversViewModel>();

        public BiosSettingsViewModel AnalyzeImageBiosSettings => _serviceProvider.GetService<BiosSettingsAnalyzeImageViewModel>();
        public BiosSettingsViewModel DownloadSoftPaqsBiosSettings => _serviceProvider.GetService<BiosSettingsDownloadSoftPaqsViewModel>();
        public BiosSettingsViewModel GetDriversBiosSettings => _serviceProvider.GetService<BiosSettingsGetDriversViewModel>();

        public QfeViewModel AnalyzeImageQfes => _serviceProvider.GetService<QfeAnalyzeImageViewModel>();
        public QfeViewModel DownloadSoftPaqsQfes => _serviceProvider.GetService<QfeDownloadSoftPaqsViewModel>();
        public QfeViewModel GetDriversQfes => _serviceProvider.GetService<QfeGetDriversViewModel>();

        public SoftwareViewModel AnalyzeImageSoftware => _serviceProvider.GetService<SoftwareAnalyzeImageViewModel>();
        public SoftwareViewModel DownloadSoftPaqsSoftware => _serviceProvider.GetService<SoftwareDownloadSoftPaqsViewModel>();
        public SoftwareViewModel GetDriversSoftware => _serviceProvider.GetService<SoftwareGetDriversViewModel>();

        public SupportedPlatformsViewModel SupportedPlatforms => _serviceProvider.GetService<SupportedPlatformsViewModel>();

        public NoninteractiveProgressWindowViewModel NoninteractiveProgressWindowViewModel => _serviceProvider.GetService<NoninteractiveProgressWindowViewModel>();

        #endregion // properties



        // Dispose the service provider
        public static void Cleanup()
        {
            // Disposes the singletons the provider created that implement IDisposable. Nothing
            // rebuilds the provider afterwards, since _instance and _services both stay set, so
            // later property reads would go to the disposed provider.
            _serviceProvider.Dispose();
        }


    }


}
