/*
 * Builds a window that lays out one numbered button per connected display in a row on a
 * fixed-width canvas. Each showScreenIdentify call clears the canvas and rebuilds the buttons from
 * scratch, and each button carries its zero-based display index in Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace com.dormetro.Annotator
{
    /// <summary>
    /// Interaction logic for SelectScreenWindow.xaml
    /// </summary>
    public partial class SelectScreenWindow : Window
    {

        public SelectScreenWindow()
        {
            InitializeComponent();
            this.Title = String.Empty;
        }

        public void showScreenIdentify()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            screenCanvas.Children.Clear();
            System.Windows.Controls.Button[] buttons = new System.Windows.Controls.Button[Screen.AllScreens.Length];
            for (int i = 0; i < Screen.AllScreens.Length; i++)
            {
                buttons[i] = new System.Windows.Controls.Button();// will be on the container you want
                // Splits the canvas width less 100 among the displays: with the 500-wide canvas
                // and two displays, each button is 200 square and the second one starts at 210.
                buttons[i].Width = (screenCanvas.Width - 100) / Screen.AllScreens.Length;
                buttons[i].Height = buttons[i].Width;
                if (i >= 0)
                {
                    Canvas.SetLeft(buttons[i], i * (buttons[i].Width + 10));
                }
                buttons[i].Tag = i;
                buttons[i].Content = ("Screen " + (i + 1));
                screenCanvas.Children.Add(buttons[i]);
            }
        }

    }
}
