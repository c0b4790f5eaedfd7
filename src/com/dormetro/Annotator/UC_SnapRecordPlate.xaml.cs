/*
 * A control whose buttons each forward a fixed name string to one owner-assigned callback. Each
 * Click handler passes its string to btnClick, which hands it to snapRecordBtnClick, so the owner
 * decides what every button does. The control can also hide itself. It collapses its live menu on
 * OS version 6.1.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Win32;
using System.Runtime.CompilerServices;

namespace com.dormetro.annotator
{
    /// <summary>
    /// Interaction logic for UC_SnapRecordPlate.xaml
    /// </summary>
    public partial class UC_SnapRecordPlate : UserControl
    {
        public delegate void dele_snapRecordBtnClick(object btn);

        /// <summary>
        /// This is a single delegate field, not an event, so assigning a handler replaces any
        /// earlier one.
        /// </summary>
        public dele_snapRecordBtnClick snapRecordBtnClick;

        private iwb.MainMenuPosition m_mmpos;

        public object use_for_defaultColor;
        public UC_SnapRecordPlate()
        {
            InitializeComponent();

            // Both the major and the minor number must match, so only version 6.1 hides the live
            // menu; every other version keeps it.
            if (System.Environment.OSVersion.Version.Major == 6 && System.Environment.OSVersion.Version.Minor == 1)
            { 

                this.liveUI_Menu.Visibility = Visibility.Collapsed;
            }

        }


        public void init()
        {
            
        }

        private void collapseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Hidden, unlike Collapsed, keeps the control's layout space reserved while it is
            // invisible.
            this.Visibility = Visibility.Hidden;
        }

        private void thicknessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        public iwb.MainMenuPosition RelativePosition
        {
            get { return m_mmpos; }
            set
            {

                this.m_mmpos = value;
               
                if (value != iwb.MainMenuPosition.MainMenu_Right)
                {
                }

            }
        }

        private void mainPlateCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled stops it bubbling to parent elements, so clicks on the
            // plate's background don't reach what lies beneath it.
            e.Handled = true;
        }

        private void snapFullBtn_Click(object sender, RoutedEventArgs e)
        {
            btnClick("snapFullBtn");
        }

        private void snapAreaBtn_Click(object sender, RoutedEventArgs e)
        {
            btnClick("snapAreaBtn");
        }

        private void recordFullBtn_Click(object sender, RoutedEventArgs e)
        {
            btnClick("recordFullBtn");
        }

        private void recordAreaBtn_Click(object sender, RoutedEventArgs e)
        {
            btnClick("recordAreaBtn");
        }

        private void LiveFullBtn_Click(object sender, RoutedEventArgs e)
        {
            btnClick("liveFullBtn");
        }

        private void LiveAreaBtn_Click(object sender, RoutedEventArgs e)
        {
            btnClick("liveAreaBtn");
        }
        /// <summary>
        /// If no callback is assigned, the click is dropped. Receivers must match these exact
        /// strings and casing; for example, LiveFullBtn_Click sends "liveFullBtn", with a lowercase
        /// first letter.
        /// </summary>
        private void btnClick(object btnName)
        {
            if (snapRecordBtnClick != null)
            {
                snapRecordBtnClick(btnName);
            }
        }
    }
}
