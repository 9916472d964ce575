/*
 * A spin control that pairs the inner NumericTextBox with up and down buttons. Every numeric
 * setting and ValueChanged pass straight through to that box, so clamping, formatting and change
 * events all happen there. The buttons, and the Up and Down keys when UseArrowKeys is on, add or
 * subtract Increment through the box's Value setter, so each step is clamped and reformatted like
 * a typed value.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Pokemon_Mystery_Gift_Editor
{
    /// <summary>
    /// Interaktionslogik für NumericUpDown.xaml
    /// </summary>
    [DefaultEvent("ValueChanged")]
    public partial class NumericUpDown
    {
        public NumericUpDown()
        {
            InitializeComponent();
            // Registered with handledEventsToo set to true, so Up and Down still reach OnKeyDown
            // even when the inner text box has already marked the KeyDown handled.
            AddHandler(UIElement.KeyDownEvent, new RoutedEventHandler(HandleKeyDown), true);
        }
        #region Events
        /// <summary>
        /// Handlers are attached to the inner box, so the sender they receive is the
        /// NumericTextBox, and they fire only once that box is loaded.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add
            {
                numericTextBox.ValueChanged += value;
            }
            remove
            {
                numericTextBox.ValueChanged -= value;
            }
        }
        #endregion Events

        #region Properties
        [DefaultValue(0)]
        [Category("Common"), Browsable(true)]
        public double Value
        {
            get
            {
                return numericTextBox.Value;
            }
            set
            {
                numericTextBox.Value = value;
            }
        }

        [Category("Common"), Browsable(true)]
        public NumericTextBox.LimitType Limit
        {
            get
            {
                return numericTextBox.Limit;
            }
            set
            {
                numericTextBox.Limit = value;
            }
        }
        [DefaultValue(0)]
        [Category("Common"), Browsable(true)]
        public double MinValue
        {
            get
            {
                return numericTextBox.MinValue;
            }
            set
            {
                numericTextBox.MinValue = value;
            }
        }
        [DefaultValue(100)]
        [Category("Common"), Browsable(true)]
        public double MaxValue
        {
            get
            {
                return numericTextBox.MaxValue;
            }
            set
            {
                numericTextBox.MaxValue = value;
            }
        }
        [DefaultValue(0)]
        [Category("Common"), Browsable(true)]
        public int DecimalCount
        {
            get
            {
                return numericTextBox.DecimalCount;
            }
            set
            {
                numericTextBox.DecimalCount = value;
            }
        }
        [DefaultValue(true)]
        [Category("Common"), Browsable(true)]
        public bool ThousandSeparator
        {
            get
            {
                return numericTextBox.ThousandSeparator;
            }
            set
            {
                numericTextBox.ThousandSeparator = value;
            }
        }
        [DefaultValue(false)]
        [Category("Common"), Browsable(true)]
        public bool Hexadecimal
        {
            get
            {
                return numericTextBox.Hexadecimal;
            }
            set
            {
                numericTextBox.Hexadecimal = value;
            }
        }
        [DefaultValue(0)]
        [Category("Common"), Browsable(true)]
        public int MinTextWidth
        {
            get
            {
                return numericTextBox.MinTextWidth;
            }
            set
            {
                numericTextBox.MinTextWidth = value;
            }
        }
        /// <summary>
        /// When false, Up and Down go to the base key handling instead of stepping the value.
        /// </summary>
        [DefaultValue(true)]
        [Category("Common"), Browsable(true)]
        public bool UseArrowKeys { get; set; } = true;

        /// <summary>
        /// Stored as an int and added to the double Value, so each step changes the value by a
        /// whole number before clamping.
        /// </summary>
        private int increment = 1;
        [DefaultValue(1)]
        [Category("Common"), Browsable(true)]
        public int Increment
        {
            get
            {
                return increment;
            }
            set
            {
                increment = value;
            }
        }
        #endregion Properties
        #region Event Handlers
        private void buttonUp_Click(object sender, RoutedEventArgs e)
        {
            // A step that passes a limit is clamped by the inner box. For example, Value 98 with
            // Increment 5, MaxValue 100 and MaxLimit ends at 100.
            Value += Increment;
        }

        private void buttonDown_Click(object sender, RoutedEventArgs e)
        {
            // In hexadecimal mode, stepping below zero ends at 0: -1 is written as
            // "FFFFFFFFFFFFFFFF", which parses back to -1 and is then floored or clamped to 0.
            Value -= Increment;
        }

        private void buttonUpDown_LostMouseCapture(object sender, MouseEventArgs e)
        {
            // Returns focus to the text box after a button releases the mouse, so typing continues
            // there and its lost-focus validation still runs.
            numericTextBox.Focus();
        }
        #endregion Event Handlers

        #region Handle Key Down
        private void HandleKeyDown(object sender, RoutedEventArgs e)
        {
            KeyEventArgs keyEventArgs = e as KeyEventArgs;
            if (keyEventArgs.Key == Key.Up || keyEventArgs.Key == Key.Down)
            {
                OnKeyDown(keyEventArgs);
            }
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // With UseArrowKeys on, base handling is skipped for every key, not just the arrows.
            // The click handlers ignore their event arguments, so null is passed.
            if (UseArrowKeys)
            {
                if (e.Key == Key.Up)
                {
                    buttonUp_Click(buttonUp, null);
                    return;
                }
                if (e.Key == Key.Down)
                {
                    buttonDown_Click(buttonDown, null);
                    return;
                }
            }
            else
            {
                base.OnKeyDown(e);
            }
        }
        #endregion Handle Key Down
    }
}
