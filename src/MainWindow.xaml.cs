using Fenbenix;
using Fenbenix.Certificates;
using Fenbenix.Crypto;
using Fenbenix.Helpers;
using Fenbenix.Logging;
using Fenbenix.Registration;
using Fenbenix.Registration.GetSubscription;
using Fenbenix.Silver;
using MelviVex.Sheets;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MelviVex.Server
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        static readonly Logger Log = AppLog.Default.SetSource("MainWindow");

        public bool IsDebugBuild
        {
            get
            {
#if DEBUG
                return true;
#else
                return false;
#endif
            }
        }

        public MainModel Model { get; set; }

        DispatcherTimer mLogTimer;
        ViewSet<ContentControl> mViewSet;
        ViewSet<TextBlock> mViewSetText;

        private string mUpdateUrl;

        public MainWindow()
        {
            InitializeComponent();
        }

        async void Startup(object sender, RoutedEventArgs e)
        {
            MelviVex.Application.Initialize(chainType: DataLayer.LWallet.ChainType.Mainnet);
            mLogTimer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Background, WriteLog, Dispatcher);

            mViewSet = new ViewSet<ContentControl>
            {
                View1,
                View0,
                new GridLengthSpringAnimator(CaptionRow, new GridLength(100)),
                new ColorSpringAnimator(ChromeBorder),
            };

            mViewSetText = new ViewSet<TextBlock>
            {
                Text1,
                Text0,
            };

            Schedule(CheckUpdates, TimeSpan.FromSeconds(5));

            Model = new MainModel();
            DataContext = Model;

            Model.View.Transition += OnViewTransition;

            var rules = MelviVex.Application.Tables.Rules;

            Validation<ErrorModel, ViewModelRule>.For(Model.ErrorModel)
                .UseRule(Model.View.Fields.Password.Value, new ViewModelRule(x => MelviVex.Application.Tables.Accounts.AccountExists))
                .UseRule(Model.View.Fields.Password.Value, new ViewModelRule(x => rules.PassHasValues))
                .UseRule(Model.View.Fields.Password.Value, new ViewModelRule(x => rules.PassHasLowers))
                .UseRule(Model.View.Fields.Password.Value, new ViewModelRule(x => rules.PassHasUppers))
                .UseRule(Model.View.Fields.Password.Value, new ViewModelRule(x => rules.PassHasNumbers))
                .UseRule(Model.View.Fields.Password.Value, new ViewModelRule(x => rules.PassHasNoSpaces))
                .UseRule(Model.View.Fields.Password.Value, new ViewModelRule(x => rules.PassLength8));

            Model.View.SetActive<LockoutView>();
            Model.Lockout.State = LockoutState.Unlock;
            Model.Lockout.TitleCase = CaseType.Lower;

            switch (Browser.ExecutionStartedFrom)
            {
                case Browser.Path.Install:
                    break;

                case Browser.Path.External:

                    await Model.View.CreatePasswordControl(
                        MelviVex.Application.UnlockAccountExists,
                        x => Command.Execute(x, MelviVex.Server.Commands.UnlockCommands.LoginAccount));

                    break;

                case Browser.Path.Internal:
                    HttpServer.Start();
                    break;

                default:
                    break;
            }

            Debug.WriteLine($"{MemoryCache.GetSize() / 1024} KiB");
        }

        void OnViewTransition(object view)
        {
            mViewSet.Show(x => x.Content = view);
            mViewSetText.Show(x => x.Text = (view as Octa.Silver.IHaveTitle)?.Title ?? Title);
        }

        #region Log

        void WriteLog(object sender, EventArgs args)
        {
            if (LogTextBox.Visibility != Visibility.Visible)
                return;

            foreach (var entry in AppLog.Default.Read((int)LogLevelSlider.Value))
                LogTextBox.AppendText(entry + Environment.NewLine);

            if (AutoScrollCheckBox.IsChecked == true)
                LogTextBox.ScrollToEnd();
        }

        #endregion Log

        #region Click Events

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MaximizeRestoreClick(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Normal)
                WindowState = WindowState.Maximized;
            else
                WindowState = WindowState.Normal;
        }

        private void MinimizeClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var captionEnd = Math.Max(Text1.ActualWidth, Text0.ActualWidth)
                + Text1.Margin.Left + Text1.Margin.Right;

            var rightSideWidth = CaptionRightStackPanel.ActualWidth;
            var windowWidth = ActualWidth;

            if (SubBanner.ActualHeight != BannerBorder.ActualHeight)
                SubBanner.Height = BannerBorder.ActualHeight;

            UpdateLogView(LogTextBox.Visibility == Visibility.Visible, false);

            if (rightSideWidth + captionEnd > windowWidth)
            {
                var count = CaptionRightStackPanel.Children.Count;
                for (var i = 0; i < count; i++)
                {
                    var content = CaptionRightStackPanel.Children[i];
                    if (content is Button && content != CloseButton)
                        content.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                var count = CaptionRightStackPanel.Children.Count;
                for (var i = 0; i < count; i++)
                {
                    var content = CaptionRightStackPanel.Children[i];
                    if (content is Button)
                        content.Visibility = Visibility.Visible;
                }

                if (DebugButton.Visibility == Visibility.Visible && !IsDebugBuild)
                    DebugButton.Visibility = Visibility.Collapsed;
            }

            if (ActualWidth >= 880)
            {
                LogLevelSlider.Margin = new Thickness(0, 0, 14, 0);
                LogLevelSlider.Width = 120;
            }
            else
            {
                LogLevelSlider.Margin = new Thickness(0, 0, 0, 0);
                LogLevelSlider.Width = double.NaN;
            }
        }

        private void LogLevelChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (LogLevelSlider.Minimum > LogLevelSlider.Value || LogLevelSlider.Value > LogLevelSlider.Maximum
                || LogLevelSlider.Value != Math.Floor(LogLevelSlider.Value))
            {
                LogLevelSlider.Value = Math.Round((LogLevelSlider.Maximum - LogLevelSlider.Minimum) / 2, 0);
            }
        }

        #endregion Click Events

        void Schedule(Action<Task> action, TimeSpan after)
        {
            Manager.DispatchAsync(action, after);
        }

        async void CheckUpdates(Task t)
        {
            var type = !IsDebugBuild ? (Fenbenix.Registration.Updates.Version.Latest()) : (Fenbenix.Registration.Updates.Version.Canary());
            var data = new VersionRestData { Type = (int)type, Time = Generator.DateTimeOffset };
            var client = new FenbenixRestClient();

            var response = await client.GetUpdateAsync(data);

            if (response.Succeeded)
            {
                var info = response.Content;
                var version = info.Fenbenix_Verstion.Replace("FENBENIX_GUI_", "");

                if (version != Manifest.Version)
                {
                    mUpdateUrl = $"{Manifest.RegistrationSite}/update.html?v={version}";
                    UpdateTextBlock.Visibility = Visibility.Visible;
                }

                if (!info.Valid)
                {
                    BannerBorder.IsEnabled = true;
                    BannerBorder.Visibility = Visibility.Visible;
                }
            }

            Schedule(CheckSubscription, TimeSpan.FromMinutes(Helper.Rand.Next(2 * 60, 8 * 60)));
        }

        async void CheckSubscription(Task t)
        {
            var client = new FenbenixRestClient();
            var sub = new SubscriptionRestData { Username = User.Default.UserName, Time = Generator.DateTimeOffset };
            var crypto = Crypto.Instance;

            var response = await client.GetSubscriptionAsync(sub);

            if (response.Succeeded)
            {
                var info = response.Content;
                var msg = new EndorsementData { S = info.SubKeySig, V = SubKeys.Secondary, T = Generator.DateTimeOffset };
                var fragment = info.Substrate + crypto.GetHexString(Formatter.ToByteArray(msg.V)) + crypto.GetHexString(Formatter.ToByteArray(msg.T));
                var expirationDate = Converter.ToDateTimeOffset(info.ExpirationDate);
                var renewalDate = expirationDate.Subtract(TimeSpan.FromDays(7 * 4));
                var extension = renewalDate.Date.Subtract(Generator.Yesterday);
                var invDay = Generator.DateTime.Date.Subtract(new DateTime(1970, 1, 1)).TotalDays.DivRem(3, out double r) * 3;

                bool verified;

                unsafe
                {
                    fixed (char* p = fragment)
                    {
                        verified = Crypto.Instance.Verify(new IntPtr(p), fragment.Length * sizeof(char), info.SubKey.Base16ToByte(), new IntPtr(info.SubKeySig), Constants.SubscriptionPublicKey);
                    }
                }

                if (verified && extension.TotalDays.Mul(3) > invDay)
                {
                    await TryRenewSub();
                }
            }
        }

        async Task<bool> TryRenewSub()
        {
            var client = new FenbenixRestClient();
            var sub = new SubscriptionRestData() { Username = User.Default.UserName, Time = Generator.DateTimeOffset };
            var response = await client.RenewSubscriptionAsync(sub);

            if (response.Succeeded)
            {
                return true;
            }

            return false;
        }

        private void BannerCloseButton_Click(object sender, RoutedEventArgs e)
        {
            BannerBorder.IsEnabled = false;
            BannerBorder.Visibility = Visibility.Collapsed;
        }

        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(mUpdateUrl) { UseShellExecute = true });
        }

        private void UpdateLogView(bool show, bool resetLogLevel = true)
        {
            if (show)
            {
                LogTextBox.Visibility = Visibility.Visible;
                LogTextBox.IsEnabled = true;

                LogLevelSlider.Visibility = Visibility.Visible;
                LogLevelSlider.IsEnabled = true;

                Dispatcher.Invoke(() =>
                {
                    CaptionRow.Height = new GridLength(1, GridUnitType.Star);
                    LogRow.Height = new GridLength(7, GridUnitType.Star);
                });
            }
            else
            {
                LogTextBox.Visibility = Visibility.Collapsed;
                LogTextBox.IsEnabled = false;
                LogTextBox.Clear();

                LogLevelSlider.Visibility = Visibility.Collapsed;
                LogLevelSlider.IsEnabled = false;

                Dispatcher.Invoke(() =>
                {
                    CaptionRow.Height = new GridLength(3, GridUnitType.Star);
                    LogRow.Height = new GridLength(5, GridUnitType.Star);
                });
            }
        }

        private void DebugClick(object sender, RoutedEventArgs e)
        {
            UpdateLogView(LogTextBox.Visibility != Visibility.Visible);
        }

        private void CloseLogClick(object sender, RoutedEventArgs e)
        {
            UpdateLogView(LogTextBox.Visibility != Visibility.Visible);
        }
    }
}
