/*
 * Forwards a left-button press anywhere on the control to the owner-assigned setMainMenu callback,
 * passing the control itself, then marks the press handled.
 */
using com.dormetro.wpf_lib;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace com.dormetro.Annotator
{
    /// <summary>
    /// UC_MenuExpandTool.xaml 的互動邏輯
    /// </summary>
    public partial class UC_MenuExpandTool : UserControl
    {
        public dele_setMainMenu setMainMenu;

        public UC_MenuExpandTool()
        {
            InitializeComponent();
        }

        private void allConvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.setMainMenu(this);
            try
            {
                // Handling the preview (tunneling) event keeps child elements from receiving this
                // press.
                e.Handled = true;
            }
            catch (Exception)
            {
            }
        }

        public delegate void dele_setMainMenu(object obj);

    }
}
