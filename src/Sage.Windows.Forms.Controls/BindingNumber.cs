/*
 * Supplies generic handlers for a Windows Forms Binding on a numeric text box, with T as the data
 * source's numeric type. GenericFormat and GenericParse fit the binding's Format and Parse events.
 * They turn T into display text and back, showing null, DBNull and zero as an empty box.
 * GenericValidating and GenericMinMaxValidating are Validating handlers. They cancel and select
 * the text when it does not convert to T or falls outside MinValue and MaxValue.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
namespace Sage.Windows.Forms.Controls
{
    /// <summary>
    /// MinValue and MaxValue start as default(T). Until both are set, GenericMinMaxValidating
    /// accepts only values equal to that default, which is 0 for the numeric types.
    /// </summary>
    public class BindingNumber<T>
    {
        private T minValue;
        public T MinValue
        {
            get
            {
                return minValue;
            }
            set
            {
                minValue = value;
            }
        }

        private T maxValue;
        public T MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                maxValue = value;
            }
        }
        /// <summary>
        /// Format the value to be used to populate text box field
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void GenericFormat(object sender, ConvertEventArgs e)
        {
            // Only conversions to display text are handled; any other DesiredType leaves e.Value
            // unchanged.
            if (e.DesiredType != typeof(string))
                return;
            // If the value is null or 0, then make it easy to read
            // and don't convert to a string.
            int _zero = 0;
            // Zero is detected by its text. Any value whose ToString() is "0", such as int 0 or
            // double 0.0, shows as an empty box.
            if (e.Value == null || e.Value == DBNull.Value || e.Value.ToString() == _zero.ToString())
            {
                e.Value = string.Empty;
                return;
            }
            // If this is a money field, convert the value
            // to a string and include a thousands separator
            // of comma and a decimal place
            if (typeof(T) == typeof(double))
            {
                // The "n" format uses the current culture with two decimals, so 1234.5 shows as
                // 1,234.50 in an en-US culture. e.Value must hold a boxed double, or the unboxing
                // cast throws.
                e.Value = ((double)e.Value).ToString("n");
                return;
            }
            // For any other type, simply convert the value
            // to its string representation
            e.Value = ((T)e.Value).ToString();
        }
        /// <summary>
        /// Parse the text to fill target data type
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void GenericParse(object sender, ConvertEventArgs e)
        {
            // This method is called when the target control property
            // is being queried by the binding.  The source will always
            // be the text box control.
            if (e.DesiredType != typeof(T))
                return;
            // The source type is string.  The value needs
            // to be converted to T.
            // If the value is an empty string, return the DBNull.value.
            if (string.IsNullOrEmpty(e.Value.ToString()))
            {
                // An empty box parses to 0.0 for double, which GenericFormat shows as empty again.
                // Other types get DBNull.
                if (typeof(T) == typeof(double))
                {
                    e.Value = .0;
                    return;
                }
                e.Value = DBNull.Value;
                return;
            }
            //Otherwise there is a value, so convert it
            e.Value = (T)Convert.ChangeType(e.Value.ToString(), typeof(T));
        }
        /// <summary>
        /// Validate the entry falls within Min and Max value bounds
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void GenericMinMaxValidating(object sender, CancelEventArgs e)
        {
            string numberString = string.Empty;
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                numberString = textBox.Text;
                // Validate only if the field contains a value
                if (!string.IsNullOrEmpty(numberString))
                {
                    // Any conversion failure, such as letters or a number too large for T, cancels
                    // the same way as an out-of-range value.
                    try
                    {
                        //Attempt to convert to T
                        T _val = (T)Convert.ChangeType(numberString.ToString(), typeof(T));

                        //Verify value is within specified range
                        //Ensure this value falls between the minvalue and maxvalue limitations for this field
                        int min = Comparer<T>.Default.Compare(_val, minValue);
                        int max = Comparer<T>.Default.Compare(_val, maxValue);
                        // Example with MinValue 1 and MaxValue 100: text 0 gives min -1 and
                        // cancels, 101 gives max 1 and cancels, and 50 passes. Both bounds are
                        // inclusive.
                        if (min < 0 || max > 0)
                            e.Cancel = true;
                    }
                    catch (System.Exception)
                    {
                        e.Cancel = true;
                    }
                }

                // Cancelling Validating keeps focus in the text box, and selecting the whole entry
                // lets the user retype it. An empty box is never cancelled.
                if (e.Cancel)
                {
                    textBox.SelectionStart = 0;
                    textBox.SelectionLength = numberString.Length;
                }
            }

        }
        /// <summary>
        /// Validate the entry can be parsed to a known value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void GenericValidating(object sender, CancelEventArgs e)
        {
            string numberString = string.Empty;
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                numberString = textBox.Text;
                // Validate only if the field contains a value
                if (!string.IsNullOrEmpty(numberString))
                {
                    // Only checks that the text converts to T with the current culture. The
                    // converted value is discarded and its range is not checked.
                    try
                    {
                        //Attempt to convert to T
                        T _val = (T)Convert.ChangeType(numberString.ToString(), typeof(T));
                    }
                    catch (System.Exception)
                    {
                        // If the conversion fails, the user input isn't valid against the current TextBox formatting.
                        // Cancel the event and select the text to provide additional context to the user
                        e.Cancel = true;
                        textBox.SelectionStart = 0;
                        textBox.SelectionLength = numberString.Length;
                    }
                }
            }
        }
    }
}
