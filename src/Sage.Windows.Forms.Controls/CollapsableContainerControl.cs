/*
 * A user control with a header bar, holding a title label and a toggle button, above a body panel
 * that hosts one child control. Clicking the button flips the expanded flag through ExpandedState.
 * Its setter calls UpdateControlState, which shows or hides the body, resizes the whole control,
 * swaps the button image and raises ExpandCollapseButtonClicked with the new height. The body
 * height to restore is kept in _nBodyHeight and is refreshed only while the body panel has a
 * positive height.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Sage.Windows.Forms.Controls
{
    /// <summary>
    /// Custom control which has a header section with the title and an expand button
    /// which can be used to expand or collapse the body section
    /// which has the content inside it.
    /// </summary>    
    public partial class CollapsableContainerControl : UserControl
    {
        #region Constants...

        /// <summary>
        /// Category name that groups the custom properties together in the designer's property
        /// grid.
        /// </summary>
        private const string CONTROL_SETTINGS_CATEGORY = "Collapsable Container Control Settings";

        #endregion

        #region Constructor

        public CollapsableContainerControl()
        {
            InitializeComponent();
        }

        #endregion
        #region public properties...

        [Category(CONTROL_SETTINGS_CATEGORY)]
        [Description("Type the title to be displayed in the header part of the Container control")]
        [Localizable(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string HeaderTitle
        {
            get
            {
                // The title is stored nowhere else: the label's text is the value.
                return lblTitle.Text;
            }
            set
            {
                lblTitle.Text = value;
            }
        }

        /// <summary>
        /// Full height of the body area, including the top and bottom border panels, so that
        /// expanding again can restore the size the control had before it collapsed.
        /// </summary>
        private int _nBodyHeight;

        /// <summary>
        /// Starts expanded, so a fresh control keeps the designer layout until ExpandedState is
        /// set.
        /// </summary>
        private bool _bExpanded = true;
        [Category(CONTROL_SETTINGS_CATEGORY)]
        [Description("Select true if control should to be displayed expanded initially, false otherwise.")]
        [Localizable(true)]
        [RefreshProperties(RefreshProperties.All)]
        public bool ExpandedState
        {
            get
            {
                return _bExpanded;
            }
            set
            {
                // Every assignment runs UpdateControlState, including one from code or the
                // designer that does not change the value, so the event can fire with no visible
                // change.
                _bExpanded = value;

                UpdateControlState();
            }
        }

        #endregion

        #region events

        public event CollapsibleContainerControlEventHandler ExpandCollapseButtonClicked;

        #endregion

        #region public methods...

        /// <summary>
        /// Replaces whatever the body held with ctrl, docked to fill the body; a null argument is
        /// ignored and the current content stays.
        /// </summary>
        public void SetControlInContainer(Control ctrl)
        {
            if (ctrl != null)
            {
                pnlBody.Controls.Clear();
                pnlBody.Controls.Add(ctrl);
                pnlBody.Controls[0].Dock = DockStyle.Fill;
                ctrl.Parent = pnlBody;
            }
        }
        #endregion

        #region Private Members...

        private void UpdateControlState()
        {
            // The measurement is skipped when the panel reports zero height, so the last good
            // value is kept. For example, a 100-pixel body with 1-pixel top and bottom borders
            // gives 102; with a 24-pixel header, expanded Height is 126 and collapsed Height is
            // 24.
            if (pnlBody.Height > 0)
            {
                _nBodyHeight = pnlBody.Height + pnlTopBorder.Height + pnlBottomBorder.Height;
            }

            //update control height based on properties for the control
            if (_bExpanded)
            {
                pnlBody.Visible = true;
                this.Height = pnlHeader.Height + _nBodyHeight;

                // Image index 0 is the expanded look and 1 the collapsed look, so the order of
                // images in imgList must match.
                btnExpandCollapse.ImageIndex = 0;
            }
            else
            {
                pnlBody.Visible = false;
                this.Height = pnlHeader.Height;

                btnExpandCollapse.ImageIndex = 1;
            }
    
            if (ExpandCollapseButtonClicked != null)
            {
                // Subscribers receive the control's new total height and can lay out their own
                // controls around it.
                ExpandCollapseButtonClicked(Height);
            }
        }

        
        #endregion

        #region private events

        private void OnClick_btnExpandCollapse(object sender, EventArgs e)
        {
            // Goes through the property rather than the field so that the full state update and
            // the event run.
            ExpandedState = !_bExpanded;
        }
        #endregion
    }
}
