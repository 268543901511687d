/*
 * A modal window that reports whether the RC receiver is open and echoes device key presses. On
 * load it subscribes to RCController's command and port-state events and draws the current state
 * at once; on close it unsubscribes. Each command puts the sender's id into a text box and flashes
 * the on-screen button mapped to that code green for about a second. The private constructor makes
 * ShowSettings the only way to open it.
 */
using Dorleria.IA_Testing.RC_Controllers;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using ConnectionClass;
using System.Windows.Controls;
using System;

namespace Dorleria.IA_Testing.Modal_Windows
{
    /// <summary>
    /// Логика взаимодействия для SettingsForm.xaml
    /// </summary>
    public partial class SettingsForm : Window
	{
		// защита конструктора от создания объектов через new
		private SettingsForm()
		{
			InitializeComponent();
		}
		// создание объекта и отображение его как модального окна
		public static void ShowSettings()
		{
			SettingsForm setf = new SettingsForm();
		    // ShowDialog blocks until the window closes, so a new instance is created and disposed
		    // of with each call.
		    setf.ShowDialog();
		}

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RCController.Instance.OnCommand += RCController_Command;
            RCController.Instance.OnPortStateChange += Instance_OnPortStateChange;
            // Calling the handler directly renders the current state without waiting for the next
            // event.
            Instance_OnPortStateChange(this, RCController.Instance.IsInitialized ? ERCControllerState.Open : ERCControllerState.Close);
        }

        /// <summary>
        /// Handlers may be raised off the UI thread, hence the Invoke. The detect button is enabled
        /// only while the receiver is not open.
        /// </summary>
        private void Instance_OnPortStateChange(object sender, ERCControllerState state)
        {
            this.Dispatcher.Invoke(() =>
            {
                BtnControllerInfo.Content = state == ERCControllerState.Open ? "Ресивер определен" : "Определить ресивер";

                if (state == ERCControllerState.Open)
                {
                    // When a port name is known it is appended in parentheses.
                    var controllerInfo = string.IsNullOrEmpty(RCController.Instance.Port) ? "Ресивер определен" : $"Ресивер определен ({RCController.Instance.Port})";
                    receiver_txt.Text = controllerInfo;
                }
                else
                {
                    receiver_txt.Text = "Ресивер не найден";
                }
                BtnControllerInfo.IsEnabled = state != ERCControllerState.Open;
            });
        }

        private void RCController_Command(int rcId, int receiverId, RCCodes code)
        {
            // The id is written on the UI thread, while the switch runs on the calling thread
            // because ExecuteFlash marshals its own UI work. Codes not listed flash nothing.
            this.Dispatcher.Invoke((() => {
                tbKeybordNum.Text = rcId.ToString();
            }));

            switch (code)
            {
                case RCCodes.CODE_VID_000:
                    ExecuteFlash(Btn_8);
                    break;
                case RCCodes.CODE_VID_010:
                    ExecuteFlash(Btn_4);
                    break;
                case RCCodes.CODE_VID_020:
                    ExecuteFlash(Btn_7);
                    break;
                case RCCodes.CODE_VID_030:
                    ExecuteFlash(Btn_Del);
                    break;
                case RCCodes.CODE_VID_040:
                    ExecuteFlash(Btn_9);
                    break;
                case RCCodes.CODE_VID_050:
                    ExecuteFlash(Btn_6);
                    break;
                case RCCodes.CODE_VID_060:
                    ExecuteFlash(Btn_Question);
                    break;
                case RCCodes.CODE_VID_070:
                    ExecuteFlash(Btn_Send);
                    break;
                case RCCodes.CODE_VID_080:
                    ExecuteFlash(Btn_3);
                    break;
                case RCCodes.CODE_VID_090:
                    ExecuteFlash(Btn_Equal);
                    break;
                case RCCodes.CODE_VID_100:
                    ExecuteFlash(Btn_Dot);
                    break;
                case RCCodes.CODE_VID_110:
                    ExecuteFlash(Btn_0);
                    break;
                case RCCodes.CODE_VID_120:
                    ExecuteFlash(Btn_2);
                    break;
                case RCCodes.CODE_VID_130:
                    ExecuteFlash(Btn_5);
                    break;
                case RCCodes.CODE_VID_140:
                    ExecuteFlash(Btn_1);
                    break;
            }
        }

        public void ExecuteFlash(Button btn)
        {
            // The green highlight is applied at once on the UI thread.
            this.Dispatcher.Invoke((() =>
            {
                btn.Background =
                         (SolidColorBrush)new BrushConverter().ConvertFromString("#FF62FF56");
            }));

            // A System.Timers.Timer fires on a thread-pool thread, so the restore step is invoked
            // onto the UI thread. Disabling it in the handler makes it fire once, and each key
            // press creates its own timer.
            Timer timer = new Timer(1000);
            timer.Elapsed += delegate (object sender, ElapsedEventArgs e)
            {
                this.Dispatcher.Invoke(() =>
                {
                    timer.Enabled = false;
                    // Restores a colour from the ListItem_Bckg_Press resource, not the button's
                    // previous background.
                    btn.Background = new SolidColorBrush((System.Windows.Media.Color)Application.Current.Resources["ListItem_Bckg_Press"]);
                });
            };
            timer.Enabled = true;

        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            // Detaches from the RCController singleton so it stops raising events into the closed
            // window.
            Dorleria.IA_Testing.RC_Controllers.RCController.Instance.OnCommand -= RCController_Command;
            RCController.Instance.OnPortStateChange -= Instance_OnPortStateChange;
        }



        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user drag the window by pressing the left button anywhere a child control
            // does not handle the event.
            this.DragMove();
        }
    }
}
