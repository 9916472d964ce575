/*
 * A text box that holds a double, edited either as decimal text or as hexadecimal text, with
 * optional clamping to a minimum and a maximum. OnKeyDown filters typing and rejects most letter
 * keys with a beep. When focus leaves, UpdateEditText calls ValidateEditText to parse and clamp
 * the text into the value field, then rewrites the text in the configured format; if parsing
 * throws, the text captured on focus is put back. Every configuration setter also calls
 * UpdateEditText, so changing a setting reparses and reformats the text, and ValueChanged is
 * raised only once the control is loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Globalization;

namespace Pokemon_Mystery_Gift_Editor
{
    [DefaultEvent("ValueChanged")]
    public class NumericTextBox : TextBox
    {
        #region Declaration
        /// <summary>
        /// Backing field for Value. Only ValidateEditText and the Value setter assign it, so it can
        /// hold a fraction that the displayed text rounds away.
        /// </summary>
        private double value;
        private LimitType limit;
        private double minValue;
        /// <summary>
        /// Defaults to 100, matching the DefaultValue attribute on MaxValue. It only limits the
        /// value when Limit is MaxLimit or MinMaxLimit.
        /// </summary>
        private double maxValue = 100;
        private int decimalCount;
        private bool hexadecimal;
        /// <summary>
        /// Read only in hexadecimal mode, where it sets the zero-padded width of the text.
        /// </summary>
        private int minTextWidth;
        private bool thousandSeparator = true;
        #endregion
        /// <summary>
        /// Win32 beep from user32, sounded when a key is rejected or a bad entry is reverted.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool MessageBeep(MessageBeepType type);
        #region Enums
        public enum LimitType
        {
            /// <summary>
            /// No Limit
            /// </summary>
            NoLimit,
            /// <summary>
            /// Limit the minimum value
            /// </summary>
            MinLimit,
            /// <summary>
            /// Limit the maximum value
            /// </summary>
            MaxLimit,
            /// <summary>
            /// Limit both min and max values
            /// </summary>
            MinMaxLimit
        }
        private enum MessageBeepType
        {
            Default = -1,
            Ok = 0x00000000,
            Error = 0x00000010,
            Question = 0x00000020,
            Warning = 0x00000030,
            Information = 0x00000040,
        }
        /// <summary>
        /// Text as it was when focus arrived; OnLostFocus restores it when the edited text fails to
        /// parse.
        /// </summary>
        private string oldText = "";
        #endregion Enums
        #region Constructor
        public NumericTextBox()
            : base()
        {
            // Registered with handledEventsToo set to true, so HandleKeyDown still runs for
            // KeyDown events that another handler has already marked handled.
            AddHandler(UIElement.KeyDownEvent, new RoutedEventHandler(HandleKeyDown), true);
            this.Text = "0";
        }
        #endregion Constructor
        #region Events
        public event EventHandler ValueChanged;
        protected virtual void OnValueChanged(EventArgs e)
        {
            // Raising is suppressed until IsLoaded, so values set while the control is being built
            // raise no ValueChanged.
            if (ValueChanged != null && IsLoaded)
                ValueChanged(this, e);
        }
        #endregion Events
        #region Properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public new string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public new int MaxLength
        {
            get
            {
                return base.MaxLength;
            }
        }
        #endregion Properties
        #region Handle Key Down
        /// <summary>
        /// Only Space is forwarded; the KeyDown event is expected to carry KeyEventArgs.
        /// </summary>
        private void HandleKeyDown(object sender, RoutedEventArgs e)
        {
            KeyEventArgs keyEventArgs = e as KeyEventArgs;
            //So the Key Down event works (bug fix)
            //Must handle space press before the TextBox Event KeyPress handles it
            if (keyEventArgs.Key == Key.Space)
            {
                OnKeyDown(keyEventArgs);
            }
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            NumberFormatInfo numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;
            string decimalSeparator = numberFormatInfo.NumberDecimalSeparator;
            string groupSeparator = numberFormatInfo.NumberGroupSeparator;
            string negativeSign = numberFormatInfo.NegativeSign;
            string keyInput = e.Key.ToString();
            //Normally KeyEventArgs can't handle space press
            if (e.Key == Key.Space)
            {
                keyInput = " ";
            }
            // Only keys whose name is one character long can be rejected, which mostly means
            // letter keys and the space mapped above. Names such as D5, NumPad5, Back or OemPeriod
            // are longer, so those keys return here and pass through unfiltered.
            if (keyInput.Length == 0 || keyInput.Length > 1)
                return;
            char c = keyInput.ToCharArray()[0];
            if (Char.IsDigit(c))
                return;
            if (!keyInput.Equals(decimalSeparator) && !keyInput.Equals(groupSeparator))
            {
                if (keyInput.Equals(negativeSign))
                    return;
                // In hexadecimal mode the letters A to F are accepted as digits; every other
                // single-character key falls through to rejection.
                if (hexadecimal)
                {
                    if (keyInput.Equals("A") || keyInput.Equals("B") ||
                        keyInput.Equals("C") || keyInput.Equals("D") || keyInput.Equals("E"))
                        return;
                    if (keyInput.Equals("F"))
                        return;
                }
                if (keyInput.Equals(" "))
                    //There is a space
                {
                    // Before a space is rejected, any spaces already in the text are removed, and
                    // the caret moves back one place if the text got shorter. For example, "12 3"
                    // with the caret at 4 becomes "123" with the caret at 3.
                    int previousLength = Text.Length;
                    int previousSelectionStart = SelectionStart;
                    Text = Text.Replace(" ", "");
                    SelectionStart = previousSelectionStart -
                        (previousLength > Text.Length ? 1 : 0);
                }
                // Marking the event handled keeps the TextBox from inserting the rejected
                // character.
                e.Handled = true;
                MessageBeep(MessageBeepType.Ok);
            }
        }
        #endregion Handle Key Down
        #region ValidateEditText
        /// <summary>
        /// Parses Text into the value field and applies the limits in order: minimum, then maximum,
        /// then the hexadecimal floor of zero. Int64.Parse and Double.Parse throw FormatException
        /// or OverflowException on bad text, which OnLostFocus catches; in that case the value
        /// field is left unchanged.
        /// </summary>
        protected void ValidateEditText()
        {
            if (!String.IsNullOrEmpty(Text))
            {
                double tempValue = 0;
                // Hex text parses as a signed 64-bit number, e.g. "1A" gives 26. Double.Parse uses
                // the current culture and accepts group separators, so formatted text such as
                // "1,234.50" in an English culture reparses.
                if (hexadecimal)
                    tempValue = Int64.Parse(Text, NumberStyles.AllowHexSpecifier);
                else
                    tempValue = Double.Parse(Text);
                // Example: MinValue 10 with Limit MinLimit turns "5" into 10, while with NoLimit
                // the same text stays 5.
                if (tempValue < minValue)
                {
                    if (limit == LimitType.MinLimit || limit == LimitType.MinMaxLimit)
                    {
                        value = minValue;
                        return;
                    }
                }
                if (tempValue > maxValue)
                {
                    if (limit == LimitType.MaxLimit || limit == LimitType.MinMaxLimit)
                    {
                        value = maxValue;
                        return;
                    }
                }
                // Negative hexadecimal results become 0 unless a minimum clamp has already
                // returned. For example, "FFFFFFFFFFFFFFFF" parses as -1 and ends as 0.
                if (tempValue < 0 && hexadecimal)
                {
                    value = 0;
                    return;
                }
                value = tempValue;
            }
            else
            {
                // Empty text becomes MinValue only when a minimum limit is active and MinValue is
                // above zero (e.g. 5 with MinLimit); otherwise it becomes 0.
                value = (minValue > 0 && (limit == LimitType.MinLimit || limit == LimitType.MinMaxLimit)) ? minValue : 0;
            }
        }
        #endregion ValidateEditText
        #region Event Handlers
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            oldText = Text;
        }
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // On failure the reverted text is not reparsed, so Value keeps the number it had
            // before the edit.
            try
            {
                UpdateEditText();
            }
            catch (Exception exception) when (exception is FormatException || exception is OverflowException)
            {
                Text = oldText;
                MessageBeep(MessageBeepType.Ok);
            }
        }
        [DefaultValue(0)]
        [Category("Common"), Browsable(true)]
        public double Value
        {
            get
            {
                return value;
            }
            set
            {
                // An out-of-range value is clamped by UpdateEditText, so reading Value back can
                // differ from what was set. For example, 150 with MaxLimit and MaxValue 100 reads
                // back as 100.
                var old = this.value;
                this.value = value;

                // Text is written as a truncated integer unless decimals are shown, then
                // UpdateEditText reparses and reformats it with the configured decimals.
                Text = hexadecimal ? ((long)Value).ToString("X") : (decimalCount > 0 ? Value.ToString() : ((long)Value).ToString());
                UpdateEditText();
                if (old != value)
                    OnValueChanged(EventArgs.Empty);
            }
        }

        [Category("Common"), Browsable(true)]
        public LimitType Limit
        {
            get
            {
                return limit;
            }
            set
            {
                // Changing the limit reclamps the current text at once. For example, switching to
                // MaxLimit while the text shows "150" and MaxValue is 100 sets Value to 100.
                limit = value;
                UpdateEditText();
            }
        }
        [DefaultValue(0)]
        [Category("Common"), Browsable(true)]
        public double MinValue
        {
            get
            {
                return minValue;
            }
            set
            {
                minValue = value;
                UpdateEditText();
            }
        }
        [DefaultValue(100)]
        [Category("Common"), Browsable(true)]
        public double MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                maxValue = value;
                UpdateEditText();
            }
        }
        [DefaultValue(0)]
        [Category("Common"), Browsable(true)]
        public int DecimalCount
        {
            get
            {
                return decimalCount;
            }
            set
            {
                decimalCount = value;
                UpdateEditText();
            }
        }
        [DefaultValue(true)]
        [Category("Common"), Browsable(true)]
        public bool ThousandSeparator
        {
            get
            {
                return thousandSeparator;
            }
            set
            {
                thousandSeparator = value;
                UpdateEditText();
            }
        }
        [DefaultValue(false)]
        [Category("Common"), Browsable(true)]
        public bool Hexadecimal
        {
            get
            {
                return hexadecimal;
            }
            set
            {
                hexadecimal = value;
                // The text is rewritten in the new base from the truncated value before reparsing;
                // otherwise the old text would be read in the wrong base. For example, 26 becomes
                // "1A" when hexadecimal is switched on and "26" when it is switched off.
                Text = hexadecimal ? ((long)Value).ToString("X") : ((long)Value).ToString();
                UpdateEditText();
            }
        }
        [DefaultValue(0)]
        [Category("Common"), Browsable(true)]
        public int MinTextWidth
        {
            get
            {
                return minTextWidth;
            }
            set
            {
                minTextWidth = value;
                if(hexadecimal)
                    UpdateEditText();
            }
        }
        /// <summary>
        /// Reparses the current text and rewrites it, either as uppercase hexadecimal of the
        /// truncated value or with the custom numeric format built below.
        /// </summary>
        protected void UpdateEditText()
        {
            double oldValue = Value;
            ValidateEditText();
            string format = "";
            if (hexadecimal)
            {
                Text = ((long)Value).ToString("X");
                // Left-pads hex with zeros to MinTextWidth, e.g. value 26 with width 4 shows
                // "001A".
                while (minTextWidth > Text.Length)
                    Text = "0" + Text;
                // Raised when parsing changed the value, for example after the user edits the text
                // or a new limit clamps it.
                if (oldValue != Value)
                    OnValueChanged(EventArgs.Empty);
                return;
            }
            // With ThousandSeparator on and DecimalCount 2 the format is "#,##0.00", so 1234.5
            // shows as "1,234.50" in an English culture. With neither it is "0", which shows 2.6
            // as "3", while the value field keeps 2.6 until the next reparse.
            if (thousandSeparator)
                format = "#,##0";
            else
                format = "0";
            if (decimalCount > 0)
            {
                format += ".";
                {
                    for (int i = 0; i < decimalCount; i++)
                        format += "0";
                }
            }
            Text = Value.ToString(format);
            if (oldValue != Value)
                OnValueChanged(EventArgs.Empty);
        }
        #endregion Event Handlers
    }
}
