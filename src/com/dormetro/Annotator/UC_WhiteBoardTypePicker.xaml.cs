/*
 * Turns a click on one of the whiteboard type menu items into a call to the wb_type_Click handler,
 * passing the clicked control's Name string. The first two branches pass the same literal name
 * they test for, so every branch hands on the sender's Name. Nothing happens if no handler is
 * assigned.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace com.dormetro.annotator
{
    /// <summary>
    /// Interaction logic for UC_WhiteBoardTypePicker.xaml
    /// </summary>
    public partial class UC_WhiteBoardTypePicker : UserControl
    {
        public UC_WhiteBoardTypePicker()
        {
            this.InitializeComponent();
        }


        private void menuClick(object sender, RoutedEventArgs e)
        {
            // The sender is cast to Control to read its Name, so it must be a Control here.
            if ((sender as Control).Name == "wb_empty_type_select")
            {
                if (this.wb_type_Click != null)
                {
                    wb_type_Click("wb_empty_type_select");
                }
            }
            else if ((sender as Control).Name == "wb_grid_type_select")
            {
                if (this.wb_type_Click != null)
                {
                    wb_type_Click("wb_grid_type_select");
                }
            }
            else
            {
                if (this.wb_type_Click != null)
                {
                    wb_type_Click((sender as Control).Name);
                }
            }
            
        }
        /// <summary>
        /// The argument passed to this handler is the selected item's name, not the control that
        /// was clicked.
        /// </summary>
        public delegate void dele_wb_type_Click(Object sender);
        public dele_wb_type_Click wb_type_Click;
    }
}
