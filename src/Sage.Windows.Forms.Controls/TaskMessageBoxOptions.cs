/*
 * Holds the settings an enhanced message box reads before it is shown: the caption for each dialog
 * result, whether a "don't show again" checkbox appears, the identifier that choice is tracked
 * under, whether newer fonts may be used, and the default button. The three shortest constructors
 * fill the caption map with the seven standard localized captions through Initialize. The
 * constructors that take a map copy it instead. Every property is a plain read/write field, except
 * ButtonMap, whose setter copies the dictionary it is given.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Sage.Windows.Forms.Controls
{
    /// <summary>
    /// Specify the options for the enhanced message box.
    /// All properties are optional and will have default values if not set.
    /// </summary>
    public class TaskMessageBoxOptions 
    {
        /// <summary>
        /// Initializes a new instance of the TaskMessageBoxOptions class.
        /// </summary>
        public TaskMessageBoxOptions() 
        {
            // Fills the caption map with the seven default localized captions; VistaFonts keeps
            // its field default of true.
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the TaskMessageBoxOptions class.
        /// </summary>
        /// <param name="dontShowAgain">Allow the dontShowAgain checkbox to be seen</param>
        public TaskMessageBoxOptions(bool dontShowAgain) 
        {
            _dontShowAgain = dontShowAgain;
            Initialize();
        }
        
        /// <summary>
        /// Initializes a new instance of the TaskMessageBoxOptions class.
        /// </summary>
        /// <param name="dontShowAgain">Allow the dontShowAgain checkbox to be seen</param>
        /// <param name="identifier">The dontShowAgain choices are tracked for this id</param>
        public TaskMessageBoxOptions(bool dontShowAgain, string identifier) 
        {
            _dontShowAgain = dontShowAgain;
            _identifier = identifier;
            Initialize();
        }
        
        /// <summary>
        /// Initializes a new instance of the TaskMessageBoxOptions class.
        /// </summary>
        /// <param name="dontShowAgain">Allow the dontShowAgain checkbox to be seen</param>
        /// <param name="identifier">The dontShowAgain choices are tracked for this id</param>
        /// <param name="buttonMap">
        ///     The text to display for each button. 
        ///     If no entry exists for a button, 
        ///     the default localized text will be used
        /// </param>
        public TaskMessageBoxOptions(bool dontShowAgain, string identifier, Dictionary< DialogResult, string > buttonMap) 
        {
            _dontShowAgain = dontShowAgain;
            _identifier = identifier;
            // A null map is rejected here with an ArgumentException carrying a localized message,
            // unlike the two longer constructors, which accept null.
            if ( buttonMap == null )
            {
                throw new System.ArgumentException(Strings.NeedButtonMap);
            }
            // Copying the map means later edits to the caller's dictionary do not reach these
            // options. Initialize is not called, so only the supplied entries are present; for
            // example, a map holding just Yes and No yields a two-entry map.
            _buttonTextMap = new Dictionary< DialogResult, string >(buttonMap);
        }

        /// <summary>
        /// Initializes a new instance of the TaskMessageBoxOptions class.
        /// </summary>
        /// <param name="dontShowAgain">Allow the dontShowAgain checkbox to be seen</param>
        /// <param name="identifier">The dontShowAgain choices are tracked for this id</param>
        /// <param name="buttonMap">
        ///     The text to display for each button. 
        ///     If no entry exists for a button, 
        ///     the default localized text will be used
        /// </param>
        /// <param name="vistaFonts">If true, then the dialog will check for Vista enhanced font support and use it if available.</param>
        public TaskMessageBoxOptions(bool dontShowAgain, string identifier, Dictionary< DialogResult, string > buttonMap, bool vistaFonts) 
        {
            _dontShowAgain = dontShowAgain;
            _identifier = identifier;
            // A null map is allowed here and leaves _buttonTextMap null, so ButtonMap then returns
            // null rather than the default captions.
            if ( buttonMap != null )
            {
                _buttonTextMap = new Dictionary< DialogResult, string >(buttonMap);
            }
            // VistaFonts is taken from the argument here; the constructors that do not take it
            // leave the field at true.
            _vistaFonts = vistaFonts;
        }
        
        /// <summary>
        /// Initializes a new instance of the TaskMessageBoxOptions class.
        /// </summary>
        /// <param name="dontShowAgain">Allow the dontShowAgain checkbox to be seen</param>
        /// <param name="identifier">The dontShowAgain choices are tracked for this id</param>
        /// <param name="buttonMap">
        ///     The text to display for each button. 
        ///     If no entry exists for a button, 
        ///     the default localized text will be used
        /// </param>
        /// <param name="vistaFonts">If true, then the dialog will check for Vista enhanced font support and use it if available.</param>
        /// <param name="defaultButton">Default Button for the MessageBox. If not set, we will intelligently guess.</param>
        public TaskMessageBoxOptions(bool dontShowAgain, string identifier, Dictionary< DialogResult, string > buttonMap, bool vistaFonts, MessageBoxDefaultButton defaultButton) 
        {
            _dontShowAgain = dontShowAgain;
            _identifier = identifier;
            if ( buttonMap != null )
            {
                _buttonTextMap = new Dictionary< DialogResult, string >(buttonMap);
            }
            // Only this constructor sets the default button; all the others leave it at Button1,
            // the zero value of MessageBoxDefaultButton.
            _defaultButton = defaultButton;
            _vistaFonts = vistaFonts;
        }
        
        /// <summary>
        /// Get or set a dictionary that maps a result to its button text.
        /// </summary>
        public Dictionary< DialogResult, string > ButtonMap
        {
            get 
            { 
                // Returns the stored dictionary itself, so adding or changing entries through the
                // getter alters these options directly.
                return _buttonTextMap; 
            }
            set 
            { 
                // The value is copied, so the caller's dictionary stays independent afterwards; a
                // null value makes the Dictionary copy constructor throw ArgumentNullException.
                _buttonTextMap = new Dictionary< DialogResult, string >(value); 
            }
        }
        
        /// <summary>
        /// Get or set a bool that determines whether Vista fonts are used when available.
        /// </summary>
        public bool VistaFonts
        {
            get 
            { 
                return _vistaFonts; 
            }
            set 
            { 
                _vistaFonts = value; 
            }
        }
        
        /// <summary>
        /// Get or set a bool that determines whether a checkbox for "Don't ask again" is shown.
        /// </summary>
        public bool DontShowAgain
        {
            get 
            { 
                return _dontShowAgain; 
            }
            set 
            { 
                _dontShowAgain = value; 
            }
        }
        
        /// <summary>
        /// Get or set an identifier used to store the dont-ask-again choices.
        /// </summary>
        public string Identifier
        {
            get 
            { 
                return _identifier; 
            }
            set 
            { 
                _identifier = value; 
            }
        }
        
        /// <summary>
        /// Get or set the default button for the dialog.
        /// 
        /// If not specified, we will guess based on the number of buttons provided.
        /// </summary>
        public MessageBoxDefaultButton DefaultButton
        {
            get 
            { 
                return _defaultButton; 
            }
            set 
            { 
                _defaultButton = value; 
            }
        }
        
        /// <summary>
        /// Initialize this instance.
        /// </summary>
        private void Initialize() 
        {
            // A fresh dictionary is created each time, so the Add calls below cannot meet a
            // duplicate key and throw. DialogResult.None gets no entry, which leaves seven
            // captions.
            _buttonTextMap = new Dictionary< DialogResult, string >();
            _buttonTextMap.Add(DialogResult.Abort, Strings.Abort );
            _buttonTextMap.Add(DialogResult.Cancel, Strings.Cancel );
            _buttonTextMap.Add(DialogResult.Ignore, Strings.Ignore );
            _buttonTextMap.Add(DialogResult.No, Strings.No );
            _buttonTextMap.Add(DialogResult.Retry, Strings.Retry );
            _buttonTextMap.Add(DialogResult.OK, Strings.OK );
            _buttonTextMap.Add(DialogResult.Yes, Strings.Yes );
        }

        #region private data members

        /// <summary>Store the flag which determines whether we will show the "dont show again" checkbox on this dialog.</summary>
        private bool _dontShowAgain;
        /// <summary>Store the map that associates DialogResults with text to be used on buttons.</summary>
        private Dictionary< DialogResult, string > _buttonTextMap;
        /// <summary>Store the identifier string used to distinguish different dont-show-again selections on the same form.</summary>
        private string _identifier;
        /// <summary>Store the Default Button for the Dialog.</summary>
        private MessageBoxDefaultButton _defaultButton;
        /// <summary>Store flag which determines whether to use Vista Fonts.</summary>
        private bool _vistaFonts = true;
        #endregion // private data members
    
    }
}
