/*
 * Builds an on-screen keyboard in code: the constructor fills keyRows with five rows of buttons
 * whose Tag holds what each key sends, and each click hands a SendKeys string to UserKeyPressed
 * subscribers. Character keys keep a plain/shifted pair and are relabelled whenever Shift or Caps
 * changes. Shift lasts for one character and is then released, while Caps stays on until clicked
 * again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace com.dormetro.annotator
{
    /// <summary>
    /// The on-screen keyboard. Each key pressed raises UserKeyPressed with the key written
    /// the way System.Windows.Forms.SendKeys takes it.
    /// </summary>
    public partial class UC_Keyboard : UserControl
    {
        public delegate void KeyboardDelegate(object sender, MyKeyboardEventArgs e);
        /// <summary>
        /// Raised once per click of a character or special key; the Shift, Caps and X keys raise
        /// nothing.
        /// </summary>
        public event KeyboardDelegate UserKeyPressed;

        public class MyKeyboardEventArgs : EventArgs
        {
            public MyKeyboardEventArgs(string keyboardKeyPressed)
            {
                KeyboardKeyPressed = keyboardKeyPressed;
            }

            /// <summary>The key, in SendKeys syntax</summary>
            public string KeyboardKeyPressed { get; private set; }
        }

        /// <summary>
        /// Width of a one-unit key and height of every key, in device-independent pixels; the width
        /// arguments below are multiples of it, so Backspace at 2 is 80 wide.
        /// </summary>
        const double KEY_SIZE = 40;
        // characters SendKeys reads as commands; sent as themselves in braces
        const string SENDKEYS_SPECIAL_CHARS = "+^%~(){}[]";

        List<Button> charKeys = new List<Button>();
        List<ToggleButton> shiftKeys = new List<ToggleButton>();
        bool isShift = false;
        bool isCapsLock = false;

        public UC_Keyboard()
        {
            InitializeComponent();

            // Both strings given to CharKeys must be the same length, because the shifted
            // character is read at the same index as the plain one.
            AddRow(CharKeys("`1234567890-=", "~!@#$%^&*()_+"), SpecialKey("Backspace", "{BACKSPACE}", 2));
            AddRow(SpecialKey("Tab", "{TAB}", 1.5), CharKeys("qwertyuiop[]", "QWERTYUIOP{}"), CharKeys("\\", "|", 1.5));
            AddRow(ToggleKey("Caps", 1.75, capsKey_Click), CharKeys("asdfghjkl;'", "ASDFGHJKL:\""), SpecialKey("Enter", "{ENTER}", 2.25));
            AddRow(ToggleKey("Shift", 2.25, shiftKey_Click), CharKeys("zxcvbnm,./", "ZXCVBNM<>?"), ToggleKey("Shift", 2.75, shiftKey_Click));
            AddRow(SpecialKey("Esc", "{ESC}", 1.5), SpecialKey("Space", " ", 7), SpecialKey("Del", "{DELETE}", 1.5),
                SpecialKey("\u2190", "{LEFT}", 1), SpecialKey("\u2191", "{UP}", 1), SpecialKey("\u2193", "{DOWN}", 1), SpecialKey("\u2192", "{RIGHT}", 1), CloseKey());
        }

        /// <summary>
        /// Flattens the key groups, in argument order, into one horizontal StackPanel and adds it
        /// under the rows already in keyRows.
        /// </summary>
        private void AddRow(params IEnumerable<ButtonBase>[] keyGroups)
        {
            StackPanel row = new StackPanel() { Orientation = Orientation.Horizontal };
            foreach (IEnumerable<ButtonBase> keys in keyGroups)
            {
                foreach (ButtonBase key in keys)
                {
                    row.Children.Add(key);
                }
            }
            keyRows.Children.Add(row);
        }

        private ButtonBase NewKey(ButtonBase key, string label, double width)
        {
            key.Width = KEY_SIZE * width;
            key.Height = KEY_SIZE;
            // Without focus, clicking a key does not take keyboard focus away from the element
            // that has it.
            key.Focusable = false;
            key.Content = new TextBlock() { Text = label };
            return key;
        }

        /// <summary>One key for each character of keys, shiftedKeys holding the characters with Shift</summary>
        private IEnumerable<ButtonBase> CharKeys(string keys, string shiftedKeys, double width = 1)
        {
            List<ButtonBase> result = new List<ButtonBase>();
            for (int i = 0; i < keys.Length; i++)
            {
                Button key = (Button)NewKey(new Button(), keys[i].ToString(), width);
                // A two-item array of plain and shifted text, read back by charKey_Click and
                // SetShift.
                key.Tag = new string[] { keys[i].ToString(), shiftedKeys[i].ToString() };
                key.Click += charKey_Click;
                charKeys.Add(key);
                result.Add(key);
            }
            return result;
        }

        private IEnumerable<ButtonBase> SpecialKey(string label, string sendKeysCode, double width)
        {
            Button key = (Button)NewKey(new Button(), label, width);
            key.Tag = sendKeysCode;
            key.Click += specialKey_Click;
            return new ButtonBase[] { key };
        }

        /// <summary>Closes the keyboard the way the window's tools close: off its canvas, so the toolbar button adds it again</summary>
        private IEnumerable<ButtonBase> CloseKey()
        {
            Button key = (Button)NewKey(new Button(), "X", 1);
            key.Click += (s, e) => (Parent as Panel).Children.Remove(this);
            return new ButtonBase[] { key };
        }

        private IEnumerable<ButtonBase> ToggleKey(string label, double width, RoutedEventHandler click)
        {
            ToggleButton key = (ToggleButton)NewKey(new ToggleButton(), label, width);
            key.Click += click;
            // Only keys labelled Shift are tracked, so that both Shift keys show the same checked
            // state.
            if (label == "Shift")
            {
                shiftKeys.Add(key);
            }
            return new ButtonBase[] { key };
        }

        private bool IsUpper(string[] pair)
        {
            // A letter is shifted when exactly one of Shift and Caps is on, so Caps plus Shift on
            // 'a' gives 'a'; any other character follows Shift alone, so Caps plus '1' still gives
            // '1'.
            return char.IsLetter(pair[0][0]) ? isShift != isCapsLock : isShift;
        }

        private void SetShift(bool shift)
        {
            isShift = shift;
            foreach (ToggleButton key in shiftKeys)
            {
                // A ToggleButton flips its own state on click; setting it here keeps both Shift
                // keys matching isShift, including after the automatic release.
                key.IsChecked = shift;
            }
            foreach (Button key in charKeys)
            {
                string[] pair = (string[])key.Tag;
                (key.Content as TextBlock).Text = IsUpper(pair) ? pair[1] : pair[0];
            }
        }

        private void charKey_Click(object sender, RoutedEventArgs e)
        {
            string[] pair = (string[])(sender as Button).Tag;
            string ch = IsUpper(pair) ? pair[1] : pair[0];
            // A character SendKeys reads as a command is sent in braces, so '+' goes out as {+}
            // and '(' as {(}.
            KeyPressed(SENDKEYS_SPECIAL_CHARS.Contains(ch) ? "{" + ch + "}" : ch);
            // Releasing Shift after one character makes it a one-shot modifier.
            if (isShift)
            {
                SetShift(false);
            }
        }

        private void specialKey_Click(object sender, RoutedEventArgs e)
        {
            KeyPressed((string)(sender as Button).Tag);
        }

        private void shiftKey_Click(object sender, RoutedEventArgs e)
        {
            SetShift(!isShift);
        }

        private void capsKey_Click(object sender, RoutedEventArgs e)
        {
            // Takes the toggle's new checked state, then SetShift(isShift) relabels the keys
            // without changing Shift.
            isCapsLock = (sender as ToggleButton).IsChecked == true;
            SetShift(isShift);
        }

        private void KeyPressed(string sendKeysCode)
        {
            if (UserKeyPressed != null)
            {
                UserKeyPressed(this, new MyKeyboardEventArgs(sendKeysCode));
            }
        }
    }
}
