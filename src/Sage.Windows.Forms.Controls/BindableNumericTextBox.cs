/*
 * Filters keystrokes in a text box so that only digits can be typed, plus, where allowed, the
 * culture's decimal separator, group separator, negative sign and spaces. It also colours the text
 * by sign. The separators and sign are read from the current culture when the control is built.
 * OnKeyPress drops disallowed characters and turns the negative-sign key into a toggle that adds
 * or removes the sign. The Text setter and OnKeyUp switch ForeColor between PositiveColor and
 * NegativeColor depending on whether the text contains the sign anywhere.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace Sage.Windows.Forms.Controls
{
    /// <summary>
    /// This Windows user control is a specialized numeric textbox control that provides
    /// built in support for allowing/disallowing of numbers with space delimiters, group
    /// separators (i.e. : 1,000), decimals, and negative signs.
    /// </summary>
    //The following class attribute sets the default property to Text.
    [DefaultProperty("Text")]
    public class BindableNumericTextBox : TextBox
    {
        /// <summary>
        /// The constructor initializes the separators from the current culture
        /// and the positive color from the current fore color.
        /// </summary>
        public BindableNumericTextBox()
        {
            // Separators and sign come from the culture current at construction; later culture
            // changes do not update them.
            NumberFormatInfo nf = CultureInfo.CurrentCulture.NumberFormat;
            decimalSeparator = nf.NumberDecimalSeparator;
            groupSeparator = nf.NumberGroupSeparator;
            negativeSign = nf.NegativeSign;
            //Default positive color is the current fore color
            this.PositiveColor = this.ForeColor;
            InitializeComponent();
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #region Properties
        public bool AllowSpace
        {
            get { return allowSpace; }
            set { allowSpace = value; }
        }
        public bool AllowNegative
        {
            get { return allowNegative; }
            set { allowNegative = value; }
        }
        public bool AllowGroupSeparator
        {
            get { return allowGroupSeparator; }
            set { allowGroupSeparator = value; }
        }
        public bool AllowDecimal
        {
            get { return allowDecimalSeparator; }
            set { allowDecimalSeparator = value; }
        }
        public Color NegativeColor
        {
            get
            {
                return _negativeColor;
            }
            set
            {
                _negativeColor = value;
            }
        }
        public Color PositiveColor
        {
            get
            {
                return _positiveColor;
            }
            set
            {
                _positiveColor = value;
            }
        }

        /// <summary>
        /// Overrides the TextBox's Text property.
        /// </summary>
        public new string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Text is hidden with new rather than overridden. This colour update therefore
                // runs only when Text is set through a BindableNumericTextBox reference;
                // assignments through a TextBox or Control reference go straight to base.Text.
                base.Text = value;
                // The sign counts wherever it appears, not only as the first character.
                if (base.Text.IndexOf(negativeSign) < 0)
                    this.ForeColor = PositiveColor;
                else
                    this.ForeColor = NegativeColor;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Change the color between Red(-) and Black(+) when there is a negative sign.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Rechecks the sign after every key release, so keyboard edits that bypass the Text
            // setter, such as Delete, still update the colour.
            base.OnKeyUp(e);
            // if the entry does not have a leading negative sign
            if (Text.IndexOf(negativeSign) < 0)
                // always make it be positive color
                this.ForeColor = PositiveColor;
            else
                // else make it be negative color
                this.ForeColor = NegativeColor;
        }
        /// <summary>
        /// Only allow delimiters acccording to props. Backspace is always allowed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // This is going to hack hard the non-breaking space character with just an
            // ordinary space so as to allow a generic space character delimiter using the
            // preceding AllowSpace property.
            if (groupSeparator.Equals(((char)160).ToString()))
                groupSeparator = " ";
            // Each separator is compared to a one-character string, so a separator longer than one
            // character never matches a keystroke.
            string s = e.KeyChar.ToString();
            // If this is a digit, always allow it.
            // UNICODE comprehensive digit check
            if (Char.IsDigit(e.KeyChar))
                return;
            // Is the decimal allowed and is this the decimalSeparator?
            if (allowDecimalSeparator && s.Equals(decimalSeparator))
                return;
            // Is the groupSeparator allowed and is this the groupSeparator?
            if (allowGroupSeparator && s.Equals(groupSeparator))
                return;
            // Negative is allowed and is this the negative sign?
            if (allowNegative && s.Equals(negativeSign))
            {
                // If the minus is being added, add it on the front and position after it.
                if (!(Text.IndexOf(negativeSign) >= 0))
                {
                    // Example: text 12.5 with the caret at 2 becomes -12.5 with the caret at 3,
                    // still right after the 2. Assigning Text here also recolours it.
                    int currPos = this.SelectionStart;
                    Text = negativeSign + Text;
                    this.SelectionStart = currPos + 1;
                }
                else
                    // If the minus is being removed, remove it and reposition.
                {
                    int currPos = this.SelectionStart;
                    // Replace removes every occurrence of the sign, not only a leading one. The
                    // caret moves back one place unless it is already at the start.
                    Text = Text.Replace(negativeSign, "");
                    if (currPos > 0)
                        this.SelectionStart = currPos - 1;
                }

                // The sign key itself is never inserted, because the toggle above has already
                // rewritten the text.
                e.Handled = true;
                return;
            }
            // Allow backspace and the copy (Ctrl+C), paste (Ctrl+V) and cut (Ctrl+X) shortcuts
            if (e.KeyChar == 8 || e.KeyChar == 3 || e.KeyChar == 22 || e.KeyChar == 24)
                return;
            // A plain space is allowed when AllowSpace is set, separately from the group separator
            // check.
            if (allowSpace && e.KeyChar == ' ')
                return;
            // If we got this far, it's not an acceptable input. Mark it handled
            // and it'll be dropped.
            e.Handled = true;
        }

        #endregion
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private Color _positiveColor;
        /// <summary>
        /// Negative text shows in red unless NegativeColor is changed.
        /// </summary>
        private Color _negativeColor = Color.Red;

        // The decimal separator is used to determine whether a decimal value
        // is being entered.
        private string decimalSeparator;
        private string groupSeparator;
        private string negativeSign;
        /// <summary>
        /// All four Allow flags start false, so by default only digits and backspace are accepted.
        /// </summary>
        private bool allowSpace;
        private bool allowNegative;
        private bool allowGroupSeparator;
        private bool allowDecimalSeparator;
        
    }
}
