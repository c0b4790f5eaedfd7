/*
 * Shows a pop-out submenu with one of three button groups and forwards each press to its owner.
 * setToolMode picks which group canvas is visible. menuClick maps each SubMenuButton by its Name
 * to a submenuClickType and passes that value to submenuClick; after that the submenu hides
 * itself, and the collapse button hides it the same way. RelativePosition places the panel 90
 * units from the left or right edge of its parent Canvas and flips the arrow image and the rounded
 * corners to match.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace com.dormetro.annotator
{
    /// <summary>
    /// Interaction logic for UC_Submenu2.xaml
    /// </summary>
    public partial class UC_Submenu2 : UserControl
    {
        /// <summary>
        /// Kept so that getToolMode can report which group setToolMode last showed.
        /// </summary>
        private SubmenuToolMode m_SubmenuToolMode = SubmenuToolMode.measurement;

        /// <summary>
        /// Must be assigned before any submenu button is clicked, since menuClick calls it without
        /// a null check.
        /// </summary>
        public dele_submenuClick submenuClick = null;
        public enum submenuClickType { ruler, protractor, shade, spotlight, snapFull, snapArea };
        public delegate void dele_submenuClick(submenuClickType sct);


        /// <summary>
        /// Only the setter of RelativePosition applies the layout, so this starting value does not
        /// set any Canvas position by itself.
        /// </summary>
        iwb.MainMenuPosition m_mmpos = iwb.MainMenuPosition.left;

        public UC_Submenu2()
        {
            this.InitializeComponent();

            setToolMode(SubmenuToolMode.measurement);
        }


        public SubmenuToolMode getToolMode()
        {
            return m_SubmenuToolMode;
        }
        public void setToolMode(SubmenuToolMode mode)
        {
            m_SubmenuToolMode = mode;
            // All groups are collapsed first so that only the one for mode is shown; a mode not in
            // the switch leaves all three hidden and Height unchanged.
            measurementCanvas.Visibility = System.Windows.Visibility.Collapsed;
            shadeCanvas.Visibility = System.Windows.Visibility.Collapsed;
            snapCanvas.Visibility = System.Windows.Visibility.Collapsed;

            switch (mode)
            {
                case SubmenuToolMode.measurement:
                    measurementCanvas.Visibility = System.Windows.Visibility.Visible;
                    this.Height = 165;
                    break;
                case SubmenuToolMode.shade:
                    shadeCanvas.Visibility = System.Windows.Visibility.Visible;
                    this.Height = 165;
                    break;
                case SubmenuToolMode.snap:
                    snapCanvas.Visibility = System.Windows.Visibility.Visible;
                    this.Height = 165;
                    break;
            }
        }


        private void menuClick(object sender, RoutedEventArgs e)
        {
            if (sender is wpf_lib.SubMenuButton)
            {
                // Buttons are told apart by their XAML Name, so renaming one in the markup makes
                // its click call no action while still hiding the menu.
                if ((sender as wpf_lib.SubMenuButton).Name == "menuRuler")
                {
                    submenuClick(submenuClickType.ruler);
                }
                else if ((sender as wpf_lib.SubMenuButton).Name == "menuProtractor")
                {
                    submenuClick(submenuClickType.protractor);
                }
                else if ((sender as wpf_lib.SubMenuButton).Name == "menuShade")
                {
                    submenuClick(submenuClickType.shade);
                }
                else if ((sender as wpf_lib.SubMenuButton).Name == "menuSpotlight")
                {
                    submenuClick(submenuClickType.spotlight);
                }
                else if ((sender as wpf_lib.SubMenuButton).Name == "menuSnapFullScreen")
                {
                    submenuClick(submenuClickType.snapFull);
                }
                else if ((sender as wpf_lib.SubMenuButton).Name == "menuSnapSelectedArea")
                {
                    submenuClick(submenuClickType.snapArea);
                }

                // Runs after any SubMenuButton click, even one whose Name matched nothing; unlike
                // Collapsed, Hidden keeps the control's layout space.
                Visibility = System.Windows.Visibility.Hidden;
            }
        }
        private void collapseBtn_Click(object sender, RoutedEventArgs e)
        {
            Visibility = System.Windows.Visibility.Hidden;
        }


        #region Properties
        /// <summary>
        /// Get and Set menu relative to main menu button.
        /// If "RelativePosition" is right, menu buttons will execute a Horizontal Mirror.
        /// If "RelativePosition" is left, menu buttons will not execute any transformation.
        /// The default value is iwb.MainMenuPosition.left.
        /// </summary>
        public iwb.MainMenuPosition RelativePosition
        {
            get { return m_mmpos; }
            set
            {
                m_mmpos = value;
                if (value == iwb.MainMenuPosition.right)
                {
                    // Canvas uses Left over Right when both are set, so the old Left must be
                    // cleared for the Right offset of 90 to take effect.
                    this.ClearValue(Canvas.LeftProperty);
                    Canvas.SetRight(this, 90);
                    collapseBtn.Image = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/image/mainMenu/btn_arrowLeft.png");
                    // The left corners are rounded and the right ones squared, mirroring the left
                    // branch below; InvalidateVisual redraws the shape with the new corners.
                    allCanvasRoundRect.RoundTopLeft = true;
                    allCanvasRoundRect.RoundBottomLeft = true;
                    allCanvasRoundRect.RoundTopRight = false;
                    allCanvasRoundRect.RoundBottomRight = false;
                    allCanvasRoundRect.InvalidateVisual();
                }
                else if (value == iwb.MainMenuPosition.left)
                {
                    // For the same reason, Right is cleared here so that the new Left offset of 90
                    // decides the position.
                    this.ClearValue(Canvas.RightProperty);
                    Canvas.SetLeft(this, 90);
                    collapseBtn.Image = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/image/mainMenu/btn_arrowRight.png");
                    allCanvasRoundRect.RoundTopLeft = false;
                    allCanvasRoundRect.RoundBottomLeft = false;
                    allCanvasRoundRect.RoundTopRight = true;
                    allCanvasRoundRect.RoundBottomRight = true;
                    allCanvasRoundRect.InvalidateVisual();
                }
            }
        }
        #endregion

        private void allCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled keeps clicks on empty parts of the submenu from bubbling
            // to its parents.
            e.Handled = true;
        }
    }
}
