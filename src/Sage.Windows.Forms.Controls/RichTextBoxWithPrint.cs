/*
 * RichTextBox that prints its whole text, or only its selection, letting the rich edit control lay
 * out each page. An optional context menu item opens a print dialog; on OK a lazily created
 * PrintDocument raises BeginPrint, which sets the start position, then PrintPage once per page.
 * Each page sends EM_FORMATRANGE for the remaining range and stores the returned next position in
 * _charsPrinted, which decides whether another page follows.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Runtime.InteropServices;

namespace Sage.Windows.Forms.Controls
{
	public class RichTextBoxWithPrint : RichTextBox
	{
		#region Strings

		private string PRINTING_OPTIONS_CATEGORY = Strings.PrintingOptions;
        private string PRINT_MENU_ITEM = Strings.Print;
		#endregion

		
        /// <summary>
        /// Struct fields keep declaration order under the C# default sequential layout, which
        /// Marshal.StructureToPtr relies on to match the native RECT, CHARRANGE and FORMATRANGE.
        /// </summary>
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        private struct CHARRANGE
        {
            public int cpMin;
            public int cpMax;
        }

        private struct FORMATRANGE
        {
            public IntPtr hdc;
            public IntPtr hdcTarget;
            public RECT rc;
            public RECT rcPage;
            public CHARRANGE chrg;
        }

        
        /// <summary>
        /// Scales the hundredths of an inch used by print bounds into twips for EM_FORMATRANGE: a
        /// 100-unit margin becomes 1440.
        /// </summary>
        private const double anInch = 14.4;
        private ContextMenu _contextMenu;
        private PrintDocument _printDocument;
        private PrintDialog _printDialog;
        private bool _bProvideContextMenu;
        /// <summary>
        /// Index of the next character to print, carried from BeginPrint through each PrintPage
        /// call.
        /// </summary>
        private int _charsPrinted;
        
        // Constants
        const int WM_USER = 0x0400;
        const int EM_FORMATRANGE = (WM_USER + 57);

        [DllImport("USER32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

        /// <summary>
        /// This method is used for printing the RTF formatted text.
        /// </summary>
        /// <param name="charFrom">used to the Index by which necessary to start printing</param>
        /// <param name="charTo">used to the Index by which necessary to End printing.</param>
        /// <param name="e">PrintPageEventArgs</param>
        /// <returns>Returns the printed Char</returns>
        public int Print(int charFrom, int charTo, PrintPageEventArgs e)
        {
            // Calculate the area to render and print
            RECT rectToPrint;

            // Margin bounds become the area the text is laid into; page bounds below give the full
            // page size.
            rectToPrint.Top = (int)(e.MarginBounds.Top * anInch);
            rectToPrint.Bottom = (int)(e.MarginBounds.Bottom * anInch);
            rectToPrint.Left = (int)(e.MarginBounds.Left * anInch);
            rectToPrint.Right = (int)(e.MarginBounds.Right * anInch);

            // Calculate the size of the page
            RECT rectPage;

            rectPage.Top = (int)(e.PageBounds.Top * anInch);
            rectPage.Bottom = (int)(e.PageBounds.Bottom * anInch);
            rectPage.Left = (int)(e.PageBounds.Left * anInch);
            rectPage.Right = (int)(e.PageBounds.Right * anInch);

            // The device context stays locked from GetHdc until ReleaseHdc, so no Graphics drawing
            // may happen between them.
            IntPtr hdc = e.Graphics.GetHdc();

            FORMATRANGE fmtRange;
            // cpMin is the first character and cpMax the end of the range to format.
            fmtRange.chrg.cpMax = charTo;
            fmtRange.chrg.cpMin = charFrom;
            fmtRange.hdc = hdc;
            // The printer context serves as both render and measuring target, so line breaks match
            // the printed page.
            fmtRange.hdcTarget = hdc;
            fmtRange.rc = rectToPrint;
            fmtRange.rcPage = rectPage;

            IntPtr res = IntPtr.Zero;

            IntPtr wparam = IntPtr.Zero;
            // A nonzero wParam makes the control draw the text, not only measure it.
            wparam = new IntPtr(1);

            IntPtr lparam = IntPtr.Zero;
            // The struct is copied to unmanaged memory because the message takes a pointer; it is
            // freed right after the synchronous SendMessage.
            lparam = Marshal.AllocCoTaskMem(Marshal.SizeOf(fmtRange));
            Marshal.StructureToPtr(fmtRange, lparam, false);

            res = SendMessage(this.Handle, EM_FORMATRANGE, wparam, lparam);
            SendMessage(this.Handle, EM_FORMATRANGE, IntPtr.Zero, IntPtr.Zero);

            Marshal.FreeCoTaskMem(lparam);
            e.Graphics.ReleaseHdc(hdc);

            // The result is the index of the first character that did not fit, which becomes the
            // next page's start.
            return res.ToInt32();
        }

		#region Properties

		[Description("For displaying Context Menu for Printing select true otherwise false.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]		
		[Localizable(true)]
		[Category("Printing Options")]
		public bool ProvideContextMenu
		{
			get
			{
				return _bProvideContextMenu;
			}
			set
			{
				_bProvideContextMenu = value;
				CreateContextMenu();
			}	
		}
        
		#endregion

        /// <summary>
        /// This method creates the context menu with the menu item named "Print"
        /// this menu item calls OnPrint() method for printing.
        /// </summary>
        #region "Context Menu"

        private void CreateContextMenu()
        {
            // Only a true value builds the menu, and only the first time, so later calls reuse the
            // same menu.
            if (ProvideContextMenu == true)
            {
                if (_contextMenu == null)
                {
                    _contextMenu = new ContextMenu();
                    _contextMenu.MenuItems.Clear();
                    // The Print item runs OnPrint, which shows the print dialog.
                    _contextMenu.MenuItems.Add(new MenuItem(PRINT_MENU_ITEM, new System.EventHandler(this.OnPrint)));
                }
                // Assigning replaces any ContextMenu already set on the control.
                this.ContextMenu = _contextMenu;

            }
            else if (_contextMenu != null && this.ContextMenu == _contextMenu)
            {
                this.ContextMenu = null;
            }
        }

        #endregion

        /// <summary>
        /// This method creates new instances of PrintDocument and PrintDialog classes if it
        /// is null.
        /// Note: PrintDocument and PrintDialog classes are in System.Drawing.Printing namespace.
        /// </summary>
        #region "Printing methods and Events"
        private void InitializePrintDocument()
        {
            // Handlers are attached only when the document is created, so repeated prints never
            // attach them twice.
            if (_printDocument == null)
            {
                _printDocument = new PrintDocument();
                RegisterPrintEvents();
            }
            if (_printDialog == null)
            {
                _printDialog = new PrintDialog();
            }
            // The dialog is pointed at the document so printer choices apply to it.
            _printDialog.Document = _printDocument;
        }

        /// <summary>
        /// This method initializes the PrintDocument and calls the Print method of PrintDocument
        /// </summary>
        private void InvokePrint()
        {
            InitializePrintDocument();

            if (_printDialog != null)
            {
                // Nothing prints unless the user confirms; PrintDocument.Print then raises
                // BeginPrint and one PrintPage per page.
                if (_printDialog.ShowDialog() == DialogResult.OK)
                {
                    _printDocument.Print();
                }
            }
        }

        /// <summary>
        /// This method assigns eventhandlers and method prototypes to the events of PrintDocument.
        /// </summary>
        private void RegisterPrintEvents()
        {
            if (_printDocument != null)
            {
                _printDocument.BeginPrint += new PrintEventHandler(this.OnBeginPrint);
                _printDocument.PrintPage += new PrintPageEventHandler(this.OnPrintPage);
            }
        }

        /// <summary>
        /// This method unassigns the eventhandlers assigned by RegisterPrintEvents()
        /// </summary>
        private void UnRegisterPrintEvents()
        {
            if (_printDocument != null)
            {
                // Removing a new delegate for the same target and method detaches the one added
                // earlier, since delegates compare by target and method.
                _printDocument.BeginPrint -= new PrintEventHandler(this.OnBeginPrint);
                _printDocument.PrintPage -= new PrintPageEventHandler(this.OnPrintPage);
            }

        }

        /// <summary>
        /// This method calls the InvokePrint() method for initilization and printing.
        /// This method is associated with the Context Menu
        /// </summary>
        /// <param name="sender">represents the sender object</param>
        /// <param name="e">represents the event arguments of the OnPrint event</param>
        private void OnPrint(object sender, System.EventArgs e)
        {
            this.InvokePrint();
            
        }


        /// <summary>
        /// This method is for getting the selected text and assigning the starting index of the Char to
        /// the global variable _charsPrinted which is used in OnPrintPage method.
        /// This method is associated with the PrintDocument classes BeginPrint event.
        /// </summary>
        private void OnBeginPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            // With a selection, printing starts at its first character; otherwise at the start of
            // the text.
            if (this.SelectionLength > 0)
            {
                _charsPrinted = this.SelectionStart;
            }
            else
            {
                _charsPrinted = 0;
            }

        }

        /// <summary>
        /// This method is for calling the Print(int, int, PrintPageEventArgs e) method
        /// which prints the rtf formattext. In OnBeginPrint method the global var _charsPrinted
        /// is assigned to the start value of the char. then the variable is initialzed to the 
        /// return value of the Print(int, int, PrintPageEventArgs) method,which represents
        /// the total chars of the text that have been typeset.
        /// This method is associated with the PrintDocument classes PrintPage event.
        /// </summary>
        private void OnPrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            int lLastChar = 0;

            // End of the range: for SelectionStart 10 and SelectionLength 40 printing stops before
            // index 50; without a selection it is TextLength.
            if (this.SelectionLength > 0)
            {
                lLastChar = this.SelectionStart + this.SelectionLength;
            }
            else
            {
                lLastChar = this.TextLength;
            }

            // An empty control prints nothing and the page is cancelled.
            if (lLastChar <= 0)
            {
                e.Cancel = true;
                return;
            }

            // Example: with 5000 characters and 1800 fitting on page one, _charsPrinted becomes
            // 1800, less than 5000, so another page is requested from 1800.
            _charsPrinted = Print(_charsPrinted, lLastChar, e);

            if (_charsPrinted < lLastChar)
            {
                e.HasMorePages = true;
            }
            else
            {
                e.HasMorePages = false;
            }

        }

        #endregion

        /// <summary>
        /// This method releases the resources obtained
        /// </summary>
        #region "Unmangaged Resource Cleanup"

        protected override void Dispose(bool disposing)
        {
            // Only on explicit disposal are the menu and print document handlers released; base
            // disposal runs either way.
            if (disposing)
            {
                if (_contextMenu != null)
                {
                    _contextMenu.MenuItems.Clear();
                    _contextMenu.Dispose();
                }
                // unregister the events so that there are no memory leaks present.
                this.UnRegisterPrintEvents();
            }

            base.Dispose(disposing);
        }

        #endregion

    }
}
