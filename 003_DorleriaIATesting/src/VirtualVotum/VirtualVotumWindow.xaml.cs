/*
 * Shows an on-screen keypad whose key clicks go to VirtualVotumReader with the keypad number from
 * the text box and the key code from the clicked button's Tag. The window opens only once the
 * reader has started, and closing it stops the reader. Each accepted click briefly flashes the
 * button green.
 */
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Dorleria.IA_Testing.RC_Controllers;
using ConnectionClass;
using Dorleria.Protection.Core;

namespace Dorleria.IA_Testing.VirtualVotum
{
    public partial class VirtualVotumWindow
    {
        public VirtualVotumWindow()
        {
            InitializeComponent();
        }

        public static void TryOpen()
        {
            // If the reader fails to start, no window is shown.
            if (!VirtualVotumReader.TryStart())
                return;
            new VirtualVotumWindow().Show();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            VirtualVotumReader.Stop();
        }

        private void Close_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ControllerKey_OnClick(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse(tbKeybordNum.Text, out var num))
                return;
            // Clicks are ignored when the keypad number is not numeric or the button's Tag is not
            // an RCCodes value.
            if (!(sender is Button btn && btn.Tag is RCCodes code))
                return;
            
            VirtualVotumReader.PressKey(num, code);
           
            ExecuteFlash(btn);
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }


        private void ExecuteFlash(Button btn)
        {
            Dispatcher.Invoke(() => btn.Background = (Brush)(new BrushConverter()
                .ConvertFromString("#FF62FF56")));

            // After 200 ms the handler disables the timer and restores the pressed-item background
            // from the app resources; it goes through Dispatcher because System.Timers.Timer
            // raises Elapsed off the UI thread.
            Timer timer = new Timer(200);
            ElapsedEventHandler ev = null;
            ev = delegate 
            { 
                Dispatcher.Invoke(() =>
                {
                    timer.Enabled = false; 
                    btn.Background = new SolidColorBrush((Color) App.Current.Resources["ListItem_Bckg_Press"]); 
                }); 
            };
            timer.Elapsed += ev; 

            timer.Enabled = true;
        }

        private void TbKeybordNum_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed input is rejected unless it parses as an integer, so a single "5" is accepted
            // but "a" or "-" is not.
            e.Handled = string.IsNullOrEmpty(e.Text) || !int.TryParse(e.Text, out _);
        }

        private void IncreaseButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse(tbKeybordNum.Text, out var num))
                return;
            tbKeybordNum.Text = $"{num+1}";
        }

        private void DecreaseButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse(tbKeybordNum.Text, out var num))
                return;
            // This button never takes the number below 1: 2 becomes 1, while 1 stays 1.
            if (num <= 1)
                return;
            tbKeybordNum.Text = $"{num-1}";
        }
    }
}
