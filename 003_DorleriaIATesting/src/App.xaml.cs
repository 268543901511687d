/*
 * Starts the testing application in two phases. Main builds App, whose constructor does the work
 * that must finish before the WPF message loop, and Run then raises OnStartup for the interactive
 * part. The constructor exits when a window titled WindowName is found, makes sure the database
 * and catalog files exist, shows the splash screen, and builds the Unity container with
 * localization, data access, a unit of work and protection services. OnStartup applies theme
 * brushes, updates the database, resolves the main window and shows it only after a successful
 * login. The container field carries state between the phases, and null there means startup
 * failed.
 */
using ConnectionClass;
using Dorleria.IA_Testing.Database;
using Dorleria.IA_Testing.Modal_Windows;
using Dorleria.IA_Testing.Notifications.Delayed;
using Dorleria.IA_Testing.Protection;
using Dorleria.IA_Testing.Tickets_processing.ExportImport;
using Dorleria.NetExam.Common;
using Dorleria.NetExam.Infrastructure.EF.Shared.Common;
using Dorleria.NetExam.Infrastructure.IoC;
using Dorleria.NetExam.Infrastructure.LiteDB;
using Dorleria.Protection.Core.Services.ProtectionService;
using Dorleria.Protection.Core.Services.SecurityChecker;
using Dorleria.Protection.Guardant.Wrappers;
using Dorleria.Protection.WindowsSecurityChecker.Guardant.Services.SecurityChecker;
using Dorleria.Toolkit.Localization;
using Dorleria.Toolkit.Notifications;
using Dorleria.Toolkit.Win32;
using Dorleria.Toolkit.WPF;
using Dorleria.Toolkit.WPF.Extensions;
using Dorleria.Toolkit.WPF.Localization;
using Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Dorleria.Protection.WindowsSecurityChecker.Guardant;

namespace Dorleria.IA_Testing
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : DorleriaApplication
    { 
        public static Uri DefaultImage { get; } = new Uri(CommonConfiguration.DefaultImagePath, UriKind.Relative);

        /// <summary>
        /// The bitmap is created once, in the static initializer, and shared by every user of the
        /// property.
        /// </summary>
        public static ImageSource AuthorizationImage { get; } = new BitmapImage(new Uri(CommonConfiguration.AuthorizationImagePath, UriKind.Relative));

        private readonly IUnityContainer m_container;

        /// <summary>
        /// Shown in the constructor and closed in OnStartup after the main window has been
        /// resolved.
        /// </summary>
        private readonly SplashScreen m_spashScreen;

        /// <summary>
        /// The cast throws if the running Application is not an App.
        /// </summary>
        internal new static App Current
        {
            get
            {
                return ((App)Application.Current);
            }
        }

        internal new MainWindow MainWindow
        {
            get
            {
                return ((MainWindow)(base.MainWindow));
            }
            private set
            {
                base.MainWindow = value;
            }
        }
        /// <summary>
        /// Serves both as the key for the single-instance check in CurrentExist and as the caption
        /// of the container error message box.
        /// </summary>
        public const string WindowName = "Теоретический экзамен в ГИБДД. Cистема электронного тестирования";

        public App()
        {

            // Runs before any file, splash or container work, so a second launch leaves nothing
            // behind and exits with code 0.
            if (CurrentExist)
            {
                Environment.Exit(0);
                return;
            }

            NLoggerWrapper.Log("is update exists {0}", ConnectionBuilder.UpdateExists);

            // Before the splash, so that its message is not hidden behind it, and before the
            // container, whose unit of work opens the database file.
            InvalidateDbFile();

            m_spashScreen = new SplashScreen(CommonConfiguration.SplashPath);

            m_spashScreen.Show(false, true);

            // Returns null when the unit of work cannot be created; protection is then skipped and
            // OnStartup shuts down.
            var container = InitializeUnityContainer();

            if (container != null)
            {
                RegisterProtection(container);
            }

            m_container = container;

            System.Diagnostics.Trace.WriteLine("UI Thread: " + Thread.CurrentThread.ManagedThreadId);

            var language = Language.Instance;

            Toolkit.Localization.LocalizationService locProvider = new Toolkit.Localization.LocalizationService(language);
            NLoggerWrapper.Log($"{locProvider.GetType().FullName} initialized.");

            Toolkit.WPF.Localization.LocalizationService wpflocProvider = new Toolkit.WPF.Localization.LocalizationService(language);
            NLoggerWrapper.Log($"{wpflocProvider.GetType().FullName} initialized.");
        }
        /// <summary>
        /// Makes sure the database file exists. A missing file is replaced by the update file when
        /// there is one; otherwise the user is told and the process exits. An update file next to
        /// an existing database is left for the content update, which deletes it when done. Where
        /// no official catalog is installed yet, the one that ships beside the program is put in
        /// place; an installed catalog is left as it is.
        /// </summary>
        private void InvalidateDbFile()
        { 
            // The database file takes priority over everything below: if it is missing and cannot
            // be restored from the update file, the process ends before the catalog is checked.
            if (!File.Exists(ConnectionBuilder.DatabaseFile))
            {
                bool restored = false;
                if (ConnectionBuilder.UpdateExists)
                {
                    File.Move(ConnectionBuilder.UpdateFileName, ConnectionBuilder.DatabaseFile);
                    restored = true;
                }

                if (!restored)
                {
                    MsgWindow.Show((string)LocalizableString.Create("Common.DBIsNotFound", "База данных не найдена."), "", EMsgWindowType.Informaton);
                    Environment.Exit(0);
                    return;
                } 
            }

            // The catalog is copied from the program's base directory, and the folder is created
            // first because File.Copy does not create missing directories.
            if (!File.Exists(KnownConfiguration.s_catalogFilePath))
            {
                Directory.CreateDirectory(KnownConfiguration.s_applicationDataRootFolderPath);
                File.Copy(Path.Combine(AppContext.BaseDirectory, CommonConfiguration.DatabaseName), KnownConfiguration.s_catalogFilePath);
            }
        }
        /// <summary>
        /// Registrations must come first, because resolving ISecurityChecker at the end picks up
        /// the instance registered here and starts its check during construction of App.
        /// </summary>
        private static void RegisterProtection(UnityContainer container)
        {
            container.RegisterEagerSingleton<Dorleria.Protection.Core.Services.FeatureResolver.IFeatureResolver<uint>, Protection.IATestingFeatureResolver>();
            container.RegisterEagerSingleton<Dorleria.Protection.Core.Wrappers.IProtectionWrapper<uint, uint>, GuardantProtectionWrapper>();
            container.RegisterInstance<ISecurityChecker>(new GuardantWindowSecurityChecker());
            container.RegisterEagerSingleton<IProtectionService<uint, uint>, ProtectionService<uint, uint>>();
            container.RegisterEagerSingleton<Protection.IProtectionService, Protection.ProtectionService>();

            container.Resolve<ISecurityChecker>().ActivateSecurityCheck();
        }

        /// <summary>
        /// Order matters: the data layer is initialized with the connection string before
        /// IUnitOfWorkFactory is resolved, and Replication and CategoryMapper are registered only
        /// once a unit of work exists. Any exception from creating the unit of work is shown to the
        /// user and turns into a null result.
        /// </summary>
        private static UnityContainer InitializeUnityContainer()
        {
            var container = new UnityContainer();

            container
                .RegisterInstance<ILocalizationProvider>(Language.Instance)
                .RegisterInstance<ILocalizationService>(new Toolkit.WPF.Localization.LocalizationService(Language.Instance))
                .RegisterInstance<IUnityContainer>(container)
                .RegisterInstance<IDelayedNotificationService>(NotificationService<MessageBoxDelayedProvider>.Default);
            container.BuildUpStatic(typeof(ObjectFactory));
            container.RegisterSelfAsIoC();

            IIoCRegistrator registrator = container.AsRegistrator();
            string connectionString = ConnectionBuilder.CreateConnectionString();
            DALInitializer.Initialize(registrator, connectionString);

            try
            {
                container.RegisterInstance(container.Resolve<IUnitOfWorkFactory>().Create());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, App.WindowName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return null;
            }

            container
                .RegisterEagerSingleton<Replication>()
                .RegisterEagerSingleton<CategoryMapper>();
            return container;
        }

        private static bool CurrentExist
        {
            get
            {
                return User32.ActivateWindowByWindowName(WindowName);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("Good bye!");

            base.OnExit(e);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Theme resources are registered first so that the main window and login dialog
            // resolved later can use these brushes.
            ChangeTheme();
 
            // A null container means InitializeUnityContainer failed and has already reported the
            // error.
            if (m_container == null)
            {
                Current.Shutdown();
                return;
            }

            // The database update runs before MainWindow is resolved, so the window is built
            // against the updated data.
            PrepareDatabase();

            this.MainWindow = m_container.Resolve<MainWindow>();
            // The splash fades out over 500 ms while the login dialog opens.
            m_spashScreen.Close(TimeSpan.FromMilliseconds(500));

            if (!Authenticate())
            {
                Current.Shutdown();
                return;
            }
            this.MainWindow.Show();

            base.OnStartup(e);
        }

        private static bool Authenticate()
        {
            // ShowDialog returns a nullable bool; a null result counts as a failed login.
            return new Authentication.AuthenticationForm().ShowDialog().GetValueOrDefault();
        }
        private void PrepareDatabase()
        {
            DbUpdater.TryUpdateDb(m_container);
        }

        [STAThread]
        public static void Main()
        {
            // App is constructed before InitializeComponent, so all checks in the constructor run
            // before App.xaml is loaded.
            var app = new App();
            app.InitializeComponent();
            app.Run();
        }
        private void ChangeTheme()
        {
            this.RegisterResource("/Resources/" + CommonConfiguration.ThemeStyleName + "/Colours_Brushes.xaml", false);
            this.RegisterResource("/Resources/" + CommonConfiguration.ThemeStyleName + "/TestEditing_Brushes.xaml", false);
        }
    }
}
