/*
 * Widens Button controls at run time so their text fits, through two designer extender properties,
 * AdjustSize and MinimumWidth. Three hashtables keyed by the button hold the AdjustSize flag, the
 * TextChanged handler attached to the button, and the width it must not drop below. Setting
 * AdjustSize to true does three things: it records the flag, stores the button's current width as
 * its minimum and, outside design mode, hooks TextChanged. Each later text change measures the new
 * text with an auto-sized Label and resizes the button. Setting AdjustSize to false removes the
 * flag and unhooks the handler, but leaves the stored minimum width in place.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Collections;

namespace Sage.Windows.Forms.Controls
{
    /// <summary>
    /// Summary description for AdjustButtonSizeExtender.
    /// </summary>
    [ProvideProperty("AdjustSize", typeof(Control))]
    [ProvideProperty("MinimumWidth", typeof(Control))]
    public class AdjustButtonSizeExtender : System.ComponentModel.Component,
        System.ComponentModel.IExtenderProvider
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        //This will be our collection of controls to apply extender to.  
        //The Key of the table will be the control, and the value will be whether or
        //not the control is in the collection (true or false)
        private Hashtable _htAdjustSize = new Hashtable();

        //We need to track the EventHandler added to each extended control/button so we can 
        //remove the event handler when removing the control from the collection
        private Hashtable _htEventHandlers = new Hashtable();

        //We need to track the minimum width for each extended control/button so we can 
        //make sure the width of the button is no less than this amount.
        private Hashtable _htMinimumWidth = new Hashtable();

        /// <summary>
        /// Adds itself to the given container, so disposing the container also disposes this
        /// extender. A null container is rejected before anything is registered.
        /// </summary>
        public AdjustButtonSizeExtender(System.ComponentModel.IContainer container)
        {
            /// <summary>
            /// Required for Windows.Forms Class Composition Designer support
            /// </summary>
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            container.Add(this);
            InitializeComponent();
        }

        public AdjustButtonSizeExtender()
        {
            /// <summary>
            /// Required for Windows.Forms Class Composition Designer support
            /// </summary>
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. The hashtables and any TextChanged
            // subscriptions on buttons are left as they are.
            if(disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion

        #region IExtenderProvider Interface

        /// <summary>
        /// This function will determine whether our extender can extend the control
        /// </summary>
        /// <param name="extendee"></param>
        /// <returns></returns>
        public bool CanExtend(object extendee)
        {
            // Only Button instances get the extended properties. SetAdjustSize casts the extendee
            // to Button, so any other type reaching it would throw InvalidCastException.
            if (extendee is Button)
                return true;
            return false;
        }

        #region Extender Properties

        // These two methods are the Getter/Setter methods for our Extender property named AdjustSize.
        // We could have developers call these methods directly to set/get the property for the control, but
        // to be more in sync with day-to-day programming we will use attributes instead.  The attributes in turn
        // will call these functions to set/get the extended property.
        //
        // .NET naming standards dictate for extender functions (which get added to the control they are extending)
        // that the Set-er methods begin with Set and the Get-ter methods begin with Get
        //

        /// <summary>
        /// This function returns the value of the extended property for this control
        /// </summary>
        /// <param name="extendee"></param>
        /// <returns></returns>
        public bool GetAdjustSize(object extendee)
        {
            //If our Hashtable contains extendee (the control the developer/user wants to extend
            //then return it's value back to the developer/user.  Otherwise return false since they
            //didn't set a value anywhere.
            if (_htAdjustSize != null && _htAdjustSize.Contains(extendee))
            {
                // The stored value is always true, because SetAdjustSize removes the entry instead
                // of storing false.
                return (bool)_htAdjustSize[extendee];
            }
            else
            {
                return false;
            }
        }

        //This function will return the MinimumWidth of our button
        public int GetMinimumWidth(object extendee)
        {
            if (_htMinimumWidth != null && _htMinimumWidth.Contains(extendee))
            {
                return (int)_htMinimumWidth[extendee];
            }
            else
            {
                // Zero means no minimum, matching SetMinimumWidth, which deletes the entry when
                // given zero.
                return 0;
            }
        }

        /// <summary>
        /// This function will set our property value for the extendee (the Button control)
        /// </summary>
        /// <param name="extendee"></param>
        /// <param name="bAdjustSize"></param>
        public void SetAdjustSize(object extendee, bool bAdjustSize)
        {
            Button b;

            //Type cast our extendee into a Button
            b = (Button)extendee;

            //Whether developer/user is setting our property to true/false we need to
            //remove the event handler if it already exists on the control.  If the user
            //sets the property to true, we will want to add our event handler to the 
            //flow
            
            //Remove the property if it exists, then add if they are setting it to true
            if (bAdjustSize == false)
            {
                //Remove the property from our Hashtable if it exists
                if (_htAdjustSize.Contains(extendee))
                {
                    _htAdjustSize.Remove(extendee);
                }
                //Remove the event handler from the control if it exists
                if (_htEventHandlers.Contains(extendee))
                {
                    // The stored delegate is unsubscribed and its entry removed, so a later
                    // SetAdjustSize(true) can hook the button again.
                    b.TextChanged -= (EventHandler)_htEventHandlers[extendee];
                    _htEventHandlers.Remove(extendee);
                }
            }
            else
            {
                //Add our TextChanged event handler to the button so we can set
                //our width based on the size of the text.
                if (b != null && !_htEventHandlers.Contains(extendee) && !DesignMode)
                {
                    // The handler is attached at most once per button, because its entry in
                    // _htEventHandlers blocks a second subscription. In design mode no handler is
                    // attached, so the designer never resizes buttons, though the flag below is
                    // still stored.
                    EventHandler eh;

                    eh = new EventHandler(OnTextChanged);
                    _htEventHandlers[extendee] = eh;
                    b.TextChanged += eh;
                }

                //Track the property by adding/updating our Hashtable
                if (_htAdjustSize != null)
                {
                    // Every call with true, not only the first, also overwrites the minimum width
                    // with the button's current width. A button already widened by its text
                    // therefore becomes the new floor.
                    _htAdjustSize[extendee] = bAdjustSize;
                }

                //The first time we extend this item, store the width of the button as the initial width (since
                //we'll use this as our minimum width)
                SetMinimumWidth(extendee, b.Width);
            }
        }

        /// <summary>
        /// This function sets the extender property for the minimum width for the button
        /// </summary>
        /// <param name="extendee"></param>
        /// <param name="nWidth"></param>
        public void SetMinimumWidth(object extendee, int nWidth)
        {
            // Zero clears the entry, so GetMinimumWidth falls back to 0 and any calculated width
            // is applied. Other values, including negative ones, are stored as given.
            if (nWidth == 0)
            {
                if (_htMinimumWidth.Contains(extendee))
                {
                    _htMinimumWidth.Remove(extendee);
                }
            }
            else
            {            
                if (_htMinimumWidth != null)
                {
                    _htMinimumWidth[extendee] = nWidth;
                }
            }
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// This function will handle the TextChanged event for our extended controls
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextChanged(object sender, EventArgs e)
        {
            // Resizing happens only while the button's AdjustSize entry is present.
            if (GetAdjustSize(sender))
                CalculateWidth(sender);
        }

        /// <summary>
        /// This function will calculate the optimal width for the control's text
        /// </summary>
        /// <param name="sender"></param>
        private void CalculateWidth(object sender)
        {
            // Example: if the label measures 64 pixels, nWidth is 74. With a minimum of 75 the
            // button keeps its size; with a minimum of 60 it becomes 74 wide at its current
            // height, even if it was wider before. The button never drops below its minimum, but
            // it can shrink towards its text.
            Button sourceButton;
            int nWidth;
            Label label;

            // A sender that is not a Button is ignored.
            sourceButton = sender as Button;
            if (sourceButton == null)
                return;

            //Create a dummy label to calculate the width of the text.
            label = new Label();
            // With AutoSize on, the label's Width follows its text once Text is set. The label is
            // never shown, so it serves only to measure the text.
            label.AutoSize = true;
            label.Font = sourceButton.Font;

            //Set our label's text to the button's text so we can determine the
            //width based on the text.
            label.Text = sourceButton.Text;

            //Set initial width
            nWidth = label.Width + 10;
            label.Dispose();

            //Don't set the width unless the calculated width is greater than the
            //minimum width, because we don't want to make a button smaller than that.
            if (GetMinimumWidth(sender) < nWidth)
            {
                //Set button's width to the calculated width.
                sourceButton.Size = new Size(nWidth, sourceButton.Height);
            }
        }

        #endregion
    }
}
