/*
 * Builds a set of selectable stamp buttons and reports which one is chosen. init renders each
 * symbol in stampSymbols into a bitmap with DrawStamp, wraps that bitmap in a button inside
 * stampPanel, and then selects the first button. Every later click goes through btnClick, which
 * repaints the highlight and passes the button to stampBtnClick. Assign stampBtnClick before
 * calling init, so the caller also hears about that first selection.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace com.dormetro.annotator
{
    /// <summary>
    /// The stamp picker. Each stamp is a button whose Tag (and Image content) is the stamp's
    /// BitmapSource; clicking it hands the button to stampBtnClick.
    /// </summary>
    public partial class UC_StampPlate : UserControl
    {
        public enum StampPlateMode { normal_mode, float_mode };

        public delegate void dele_stampBtnClick(object btn);

        public dele_stampBtnClick stampBtnClick;

        public StampPlateMode plateMode { get; set; }

        const int STAMP_SIZE = 64;
        // the stamps: symbols drawn in red
        static readonly string[] stampSymbols = { "\u2714", "\u2718", "\u2605", "\u2665", "\u263A", "\u2639", "?", "!" };

        /// <summary>
        /// Opaque gray marks the selected stamp; unSelectedColor has alpha 0, so the other buttons
        /// show no fill at all.
        /// </summary>
        SolidColorBrush selectedColor = new SolidColorBrush(Color.FromArgb(255, 120, 120, 120));
        SolidColorBrush unSelectedColor = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

        public UC_StampPlate()
        {
            InitializeComponent();
            plateMode = StampPlateMode.normal_mode;
        }

        /// <summary>
        /// Makes the stamp buttons and chooses the first stamp.
        /// </summary>
        public void init()
        {
            // Clearing first lets init run again without doubling the buttons.
            stampPanel.Children.Clear();
            foreach (string symbol in stampSymbols)
            {
                BitmapSource stamp = DrawStamp(symbol);
                Button stampBtn = new Button();
                // The 64-pixel bitmap sits in a 48-pixel button, so Stretch.Uniform scales it to
                // three quarters and keeps its shape.
                stampBtn.Width = 48;
                stampBtn.Height = 48;
                stampBtn.Margin = new Thickness(1);
                stampBtn.Background = unSelectedColor;
                stampBtn.Tag = stamp;
                stampBtn.Content = new Image() { Source = stamp, Stretch = Stretch.Uniform };
                stampBtn.Click += stampBtn_Click;
                stampPanel.Children.Add(stampBtn);
            }
            // Selecting the first stamp here already fires stampBtnClick if it has been assigned.
            btnClick(stampPanel.Children[0] as Button);
        }

        private BitmapSource DrawStamp(string symbol)
        {
            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                // The font size is 0.8 of STAMP_SIZE, which is 51.2 units, so the glyph has a
                // margin inside the square.
                FormattedText text = new FormattedText(symbol, CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                    new Typeface(new FontFamily("Segoe UI Symbol"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal),
                    STAMP_SIZE * 0.8, Brushes.Red, 1.0);
                // Centers the glyph in the square: a text 40 wide gives x = (64 - 40) / 2 = 12.
                dc.DrawText(text, new Point((STAMP_SIZE - text.Width) / 2, (STAMP_SIZE - text.Height) / 2));
            }
            RenderTargetBitmap rtb = new RenderTargetBitmap(STAMP_SIZE, STAMP_SIZE, 96, 96, PixelFormats.Pbgra32);
            rtb.Render(dv);
            // Freezing makes the bitmap read-only, so WPF can use it from any thread and needs no
            // change notifications.
            rtb.Freeze();
            return rtb;
        }

        private void stampBtn_Click(object sender, RoutedEventArgs e)
        {
            btnClick(sender as Button);
        }

        private void btnClick(Button btn)
        {
            foreach (Button item in stampPanel.Children)
            {
                // Only the passed button gets the gray fill and every other child is reset, so at
                // most one stamp is highlighted at a time.
                item.Background = item == btn ? selectedColor : unSelectedColor;
            }
            if (stampBtnClick != null)
            {
                stampBtnClick(btn);
            }
        }

        private void mainPlateCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled stops it from bubbling up to the plate's parent elements.
            e.Handled = true;
        }
    }
}
