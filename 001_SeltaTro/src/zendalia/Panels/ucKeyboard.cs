/*
 * An on-screen keyboard panel that builds up a string from a grid of touch keys, showing it in an
 * edit box under a caption header. Touch keys, and physical keys passed in through ProcessKey or
 * ProcessSpecialKey, all go through one preview handler. That handler edits Entry under an
 * optional Mask and MaxLength and raises OnEnter or OnCancel. Mode picks a numeric or QWERTY
 * layout, and the QWERTY layout can swap to a symbol layout and back with its SYM and ABC keys.
 * Each layout rebuild clears the grid and keeps the two right-hand columns for BACKSPACE, CANCEL
 * and ENTER.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

using SeltaTro;
using SeltaTro.Controls;
using SeltaTro.Forms;


namespace zendalia.Panels
{
	public class ucKeyboard	: System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;

        private string _Mask;
        private KeyboardMode _Mode;

        /// <summary>
        /// In Numeric mode these are laid out into Columns - 2 = 3 columns, giving 1 2 3 / 4 5 6 /
        /// 7 8 9 / - 0 . over four rows; an empty string would leave a blank cell.
        /// </summary>
        private string[] NumberKeys = {  "1",
											"2",
											"3",
											"4",
											"5",
											"6",
											"7",
											"8",
											"9",
											"-",
											"0",
											"." };

        /// <summary>
        /// With 12 columns, ten keys go on each row, so Z to ',' fill columns 0 to 7 of row 3, to
        /// the left of SYM and SPACE.
        /// </summary>
        private string[] AlphaKeys = {
											"1",
											"2",
											"3",
											"4",
											"5",
											"6",
											"7",
											"8",
											"9",
											"0",
											"Q",
											"W",
											"E",
											"R",
											"T",
											"Y",
											"U",
											"I",
											"O",
											"P",
											"A",
											"S",
											"D",
											"F",
											"G",
											"H",
											"J",
											"K",
											"L",
											".",
											"Z",
											"X",
											"C",
											"V",
											"B",
											"N",
											"M",
											","};

        /// <summary>
        /// At ten per row, the 29 symbols fill rows 0 and 1 and nine cells of row 2, leaving row 3
        /// to ABC and SPACE.
        /// </summary>
        private string[] SymbolKeys = {
											"{",
											"}",
											"(",
											")",
											"&",
											"*",
											"+",
											"-",
											"/",
											"?",
											"!",
											"@",
											"[",
											"]",
											"<",
											">",
											":",
											";",
											"%",
											"$",
											"#",
											"^",
											"'",
											"~",
											"|",
											"\"",
											"=",
											"\\",
											"_"
											};


		/// <summary>
		/// OnCancel is raised by the CANCEL key and by Escape in HandleKeyPress; OnEnter by the
		/// ENTER key, by Return through ProcessKey or ProcessSpecialKey, and by Enter in
		/// HandleKeyPress.
		/// </summary>
		public event KeyPressDelegate OnCancel;
		public event KeyPressDelegate OnEnter;

		public delegate void KeyPressDelegate(object sender);

        private SeltaTro.Controls.HeaderControl headerControl1;
        private SeltaTro.Controls.EditBox editBox1;
        private SeltaTro.Controls.CustomKeyboard customKeyboard1;
        public string Caption
        {
            set { headerControl1.Text = value; }
            get { return headerControl1.Text; }
        }

        /// <summary>
        /// Reads and writes the edit box text directly, so the box is the only copy of the entry.
        /// </summary>
        public string Entry
        {
            set { editBox1.Text = value; }
            get { return editBox1.Text; }
        }

        /// <summary>
        /// In a mask, '#' takes a digit, '@' an uppercase letter and '*' either; any other
        /// character is a literal that FillMask writes itself. Setting a mask clears Entry, sets
        /// MaxLength to the mask length and prefills leading literals; setting null or empty clears
        /// Entry but leaves MaxLength as it was.
        /// </summary>
        public string Mask
        {
            set 
            {
            		_Mask = value;
					Entry = string.Empty;

					if ( !string.IsNullOrEmpty(value) )
					{
						MaxLength = Mask.Length;
						FillMask();
					}
            	}
            
            get
            { return _Mask; }
        }

        /// <summary>
        /// Zero or less means no limit; it is checked in the preview handler, so it applies to
        /// touch keys and ProcessKey but not to HandleKeyPress.
        /// </summary>
        public int MaxLength { set; get; }

        public KeyboardMode Mode
        {
            // Rebuilds the grid at once, so a layout switched to symbols returns to the base
            // layout of the chosen mode.
            set 
            {   
            	_Mode = value;

				UpdateKeyboard();

            }
            get { return _Mode; }
        }
        public enum KeyboardMode
        {
            Qwerty,
            Numeric
        }

        public ucKeyboard()
		{
			InitializeComponent();

            Entry = string.Empty;

            Mode = KeyboardMode.Qwerty;
			UpdateKeyboard();
        }

        /// <summary>
        /// Anything loaded here is replaced the next time Mode is set or SYM or ABC is pressed,
        /// since each rebuild clears the keys.
        /// </summary>
        public void LoadCustomKeyboard( string Filename )
        {
            if ( File.Exists(Filename) )
                customKeyboard1.LoadFromFile(Filename);
        }

        /// <summary>
        /// Sends focus back to the edit box when the key grid is pressed.
        /// </summary>
        private void customKeyboard1_MouseDown(object sender, MouseEventArgs e)
        {
            editBox1.Focus();
        }

       /// <summary>
       /// Maps Return and Backspace to keyboard keys so they follow the same rules as the on-screen
       /// keys; other key codes are passed on with nothing set here.
       /// </summary>
       public void ProcessSpecialKey( KeyEventArgs e )
        {
            KeyboardKey key = new KeyboardKey();

            if (e.KeyCode == Keys.Return)
            {
                key.SpecialKey = KeyboardKey.SpecialKeyCode.ENTER;
            }
            if (e.KeyCode == Keys.Back)
            {
                key.SpecialKey = KeyboardKey.SpecialKeyCode.BACKSPACE;
            }

            KeyPreviewArgs args = new KeyPreviewArgs(key);
            customKeyboard1_OnKeyPreview(args);
        }

       /// <summary>
       /// Carriage return becomes ENTER, code 8 becomes BACKSPACE, and any other character becomes
       /// a one-character keystroke, which is then subject to MaxLength and Mask like a touch key.
       /// </summary>
       public void ProcessKey( KeyPressEventArgs e )
       {
            KeyboardKey key = new KeyboardKey();

            if (e.KeyChar == '\r')
            {
                key.SpecialKey = KeyboardKey.SpecialKeyCode.ENTER;
            }
            else if (e.KeyChar == (char)8)
            {
                key.SpecialKey = KeyboardKey.SpecialKeyCode.BACKSPACE;
            }
            else
            {
                key.KeyStrokes = string.Format("{0}", e.KeyChar);
            }

            KeyPreviewArgs args = new KeyPreviewArgs(key);
            customKeyboard1_OnKeyPreview(args);
        }

        /// <summary>
        /// Layout switches, ENTER, ESCAPE, CLEAR and BACKSPACE are handled and return before the
        /// length check, so they still work on a full entry; anything else is appended, either
        /// freely or checked against the mask.
        /// </summary>
        private void customKeyboard1_OnKeyPreview(KeyPreviewArgs args)
        {
            // Set first so it holds on every return path below.
            args.Ignore = true;

            if (args.key.SpecialKey == KeyboardKey.SpecialKeyCode.F1)
            {
                AddSymbolKeys();
                return;
            }

            if (args.key.SpecialKey == KeyboardKey.SpecialKeyCode.F2)
            {
                AddAlphaKeys();
                return;
            }

            if (args.key.SpecialKey == KeyboardKey.SpecialKeyCode.ENTER)
            {
                if (OnEnter != null)
                    OnEnter(this);
                return;
            }

            if (args.key.SpecialKey == KeyboardKey.SpecialKeyCode.ESCAPE)
            {
                if (OnCancel != null)
                    OnCancel(this);
                return;
            }

            if (args.key.SpecialKey == KeyboardKey.SpecialKeyCode.CLEAR)
            {
                // Leading mask literals are written again, so a mask such as "(###)" shows "("
                // after CLEAR.
                Entry = string.Empty;
                FillMask();
                return;
            }

            // On an empty entry, Backspace is not handled here and goes on to the append steps
            // below.
            if (( args.key.SpecialKey == KeyboardKey.SpecialKeyCode.BACKSPACE ) && !string.IsNullOrEmpty(Entry))
            {
                Entry = Entry.Substring(0, Entry.Length - 1);
                return;
            }
            
            if (MaxLength > 0 && Entry.Length >= MaxLength)
                return;

            // Process Masking

			if ( string.IsNullOrEmpty(Mask) )
			{
				// With no mask in Numeric mode, a first '.' becomes "0."; "12" then '.' gives
				// "12.", and a further '.' is dropped because a dot already sits past index 0.
				if ( (args.key.KeyStrokes == ".") && (Mode == KeyboardMode.Numeric) )
				{
					if (Entry.IndexOf('.') > 0)
						return;

					if (Entry.Length == 0)
					{
						Entry += "0.";
						return;
					}

					Entry += '.';
					return;
				}

				Entry += args.key.KeyStrokes;

				return;
			}

            // Write any literals at the current position first, so a key typed after Backspace
            // removed a literal is checked against the next input character.
            FillMask();

            // Reached when literals filled the rest of the mask, e.g. a mask ending in ')'.
            if (Entry.Length >= Mask.Length)
                return;

			// Determine mask character for current position
            char mask = Mask[Entry.Length];

            Trace.WriteLine(string.Format("Mask character: {0}", mask));

            if (string.IsNullOrEmpty(args.key.KeyStrokes))
                return;

			// Determine key pressed 
            char key = args.key.KeyStrokes[0];

            Trace.WriteLine(string.Format("Key pressed: {0}", key));

			// With mask "##-##", after "12" the trailing FillMask adds '-' to give "12-", so the
			// next digit lands at position 3. A key that fails its test leaves Entry unchanged.
			if (  mask == '#' && key >= '0' && key <= '9' )
				Entry += key;

			if (mask == '@' && key >= 'A' && key <= 'Z')
				Entry += key;

			if (mask == '*' )
				if ( (key >= '0' && key <= '9') ||
                     (key >= 'A' && key <= 'Z'))
                    Entry += key;

			FillMask();
        }

        /// <summary>
        /// Appends literal mask characters from the end of Entry until it reaches an input position
        /// ('#', '@', '*') or the end of the mask. With mask "(###)", an empty entry gets "(" and
        /// "(123" gets ")".
        /// </summary>
        public void FillMask()
		{

			if ( string.IsNullOrEmpty(Mask) )
				return;

			if (Entry.Length < Mask.Length)
			{
                Trace.WriteLine("Fill mask");

				// Determine character for current position
                char mask = Mask[Entry.Length];

                Trace.WriteLine(string.Format("Mask character: {0}", mask));

			    while ( (mask != '#') && (mask != '@')  && ( mask != '*' ) && ( Mask.Length > Entry.Length ) )
			    {
			        Entry += mask;

				    // Keeps the next read inside the mask when the literal just written was its
				    // last character.
				    if ( Mask.Length > Entry.Length )
					    mask = Mask[Entry.Length];
                }

			}
        }
 
        /// <summary>
        /// Numeric uses 5 columns (3 for digits plus 2 for special keys) and QWERTY uses 12 (10
        /// plus 2).
        /// </summary>
        private void UpdateKeyboard()
        {
            customKeyboard1.Rows = 4;
            
            if (Mode == KeyboardMode.Numeric)
            {
                customKeyboard1.Columns = 5;
                AddNumberKeys();
            }
            else
            {
                customKeyboard1.Columns = 12;
				AddAlphaKeys();

            }

        }

		/// <summary>
		/// Stacks BACKSPACE, CANCEL and ENTER in rows 0 to 2 of the two rightmost columns, so
		/// Columns must be set before it runs. Row 3 of those columns is left for SPACE.
		/// </summary>
		private void AddSpecialKeys()
		{
            // Add special keys
            KeyboardKey key = new KeyboardKey();

            key.Caption = "BACKSPACE";
            key.SpecialKey = KeyboardKey.SpecialKeyCode.BACKSPACE;
            key.Row = 0;
            key.Column = customKeyboard1.Columns - 2;
            key.Width = 2;
            customKeyboard1.Keys.Add(key);

            key = new KeyboardKey();

            key.Caption = "CANCEL";
            key.SpecialKey = KeyboardKey.SpecialKeyCode.ESCAPE;
            key.Row = 1;
            key.Column = customKeyboard1.Columns - 2;
            key.ButtonColor = Color.DarkRed;
            key.ButtonColorPressed = Color.Red;
            key.BorderColor = Color.White;
            key.TextColor = Color.White;
            key.Width = 2;
            customKeyboard1.Keys.Add(key);

            key = new KeyboardKey();

            key.Caption = "ENTER";
            key.SpecialKey = KeyboardKey.SpecialKeyCode.ENTER;
            key.Row = 2;
            key.Column = customKeyboard1.Columns - 2;
            key.ButtonColor = Color.DarkGreen;
            key.ButtonColorPressed = Color.Lime;
            key.BorderColor = Color.White;
            key.TextColor = Color.White;
            key.Width = 2;
            customKeyboard1.Keys.Add(key);

		}
	        
		private void AddNumberKeys()
		{
			int row = 0;
			int column = 0;

			try
			{
				// EndUpdate is in finally, so it runs even if adding a key throws.
				customKeyboard1.BeginUpdate();

				customKeyboard1.Keys.Clear();

				// Add special keys

				AddSpecialKeys();

				// Add number keys
				KeyboardKey key;

				for ( int i=0 ; i<NumberKeys.Length; i++ )
				{
					if ( string.IsNullOrEmpty(NumberKeys[i]) )
					{
						column++;
					}
					else
                    {
                        key = new KeyboardKey();
                        key.KeyStrokes = NumberKeys[i];
                        key.Row = row;
                        key.Column = column++;


                        customKeyboard1.Keys.Add(key);
                    }
                        // Wraps after Columns - 2 cells, keeping character keys out of the
                        // special-key columns.
                        if (column >= customKeyboard1.Columns - 2)
                    {
                        column = 0;
						row++;
					}

				}

			}
			finally
			{
				customKeyboard1.EndUpdate();
			}
		}

		private void AddAlphaKeys()
		{
			int row = 0;
			int column = 0;

			try
			{
				customKeyboard1.BeginUpdate();

				customKeyboard1.Keys.Clear();

				// Add special keys

				AddSpecialKeys();

				// Add alpha numeric keys
				KeyboardKey key;

				for ( int i=0 ; i<AlphaKeys.Length; i++ )
				{
					if ( string.IsNullOrEmpty(AlphaKeys[i]) )
					{
						column++;
					}
					else
					{
						key = new KeyboardKey();
						key.KeyStrokes = AlphaKeys[i];
						key.Row = row;
						key.Column = column++;


						customKeyboard1.Keys.Add(key);
					}
					if ( column >= customKeyboard1.Columns  - 2 )
					{
						column = 0;
						row++;
					}

				}

				// Add symbols button
				key = new KeyboardKey();
				key.Caption = "SYM";
				key.SpecialKey = KeyboardKey.SpecialKeyCode.F1;
				key.Row = 3;
				// At Columns - 4 and two cells wide, SYM takes columns 8 and 9 of the 12-column
				// grid, just left of SPACE.
				key.Column = customKeyboard1.Columns - 4;
				key.Width = 2;
				customKeyboard1.Keys.Add(key);

				key = new KeyboardKey();
				key.Caption = "SPACE";
				key.KeyStrokes = " ";
				key.Row = 3;
				key.Column = customKeyboard1.Columns - 2 ;
				key.Width = 2;
				customKeyboard1.Keys.Add(key);

            }
            finally
            {
                customKeyboard1.EndUpdate();
            }
        }

        /// <summary>
        /// Uses the current column count, so it matches the 12-column grid that holds the SYM key.
        /// </summary>
        private void AddSymbolKeys()
		{
			int row = 0;
			int column = 0;

			try
			{
				customKeyboard1.BeginUpdate();

				customKeyboard1.Keys.Clear();

				// Add special keys
				AddSpecialKeys();

				// Add symbol keys
				KeyboardKey key;

				for ( int i=0 ; i<SymbolKeys.Length; i++ )
				{
					if ( string.IsNullOrEmpty(SymbolKeys[i]) )
					{
						column++;
					}
					else
					{
						key = new KeyboardKey();
						key.KeyStrokes = SymbolKeys[i];
						key.Row = row;
						key.Column = column++;


						customKeyboard1.Keys.Add(key);
					}
					if ( column >= customKeyboard1.Columns - 2 )
					{
						column = 0;
						row++;
					}

				}

				// Add alpha button
				key = new KeyboardKey();
				key.Caption = "ABC";
				key.SpecialKey = KeyboardKey.SpecialKeyCode.F2;
				key.Row = 3;
				key.Column = customKeyboard1.Columns - 4;
				key.Width = 2;
				customKeyboard1.Keys.Add(key);


				key = new KeyboardKey();
				key.Caption = "SPACE";
				key.KeyStrokes = " ";
				key.Row = 3;
				key.Column = customKeyboard1.Columns - 2;
				key.Width = 2;
				customKeyboard1.Keys.Add(key);

			}
			finally
			{
				customKeyboard1.EndUpdate();
			}
		}

		public void FocusEditor()
		{
			if ( !editBox1.Focused )
				editBox1.Focus();
		}

		/// <summary>
		/// Appends straight to Entry without the Mask or MaxLength checks used by ProcessKey.
		/// Qwerty accepts ASCII 32 to 126 and Numeric accepts digits and '.', so control codes are
		/// never appended. Any exception is shown in an error dialog.
		/// </summary>
		public void HandleKeyPress(KeyPressEventArgs e)
		{
			try
			{
				// Main character pressed
				if ( Mode == KeyboardMode.Qwerty )
				{
					if ( (e.KeyChar >= ' ') && (e.KeyChar <= 126) )
						Entry += e.KeyChar;
				}
				else // Numeric 
				{
					if ( e.KeyChar == '.' || ( e.KeyChar >= '0' && e.KeyChar <= '9' ))
						Entry += e.KeyChar;
				}

				// Enter key pressed
				if ( e.KeyChar == 13 && OnEnter != null )
					OnEnter(this);

				// Backspace keypressed

				if ( (e.KeyChar == 8) && (!string.IsNullOrEmpty(Entry)) )
					Entry = Entry.Substring(0, Entry.Length-1);

				// Escape key pressed

				if ( e.KeyChar == 27 && OnCancel != null )
					OnCancel(this);
			}
			catch ( Exception ex )
			{
				ErrorDialog.ShowException(ex);
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary>
		/// Docking starts from the last control added, so the header docks to the top, the edit box
		/// goes below it and the key grid fills the rest. The grid's 3 columns set here are
		/// replaced by UpdateKeyboard in the constructor.
		/// </summary>
		private void InitializeComponent()
		{
            this.customKeyboard1 = new CustomKeyboard();
            this.editBox1 = new SeltaTro.Controls.EditBox();
            this.headerControl1 = new SeltaTro.Controls.HeaderControl();
            this.SuspendLayout();
            // 
            // customKeyboard1
            // 
            this.customKeyboard1.BackColor = System.Drawing.Color.Gainsboro;
            this.customKeyboard1.Columns = 3;
            this.customKeyboard1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.customKeyboard1.Location = new System.Drawing.Point(0, 116);
            this.customKeyboard1.Name = "customKeyboard1";
            this.customKeyboard1.Radius = 8;
            this.customKeyboard1.Rows = 4;
            this.customKeyboard1.Size = new System.Drawing.Size(547, 258);
            this.customKeyboard1.Spacing = 2;
            this.customKeyboard1.TabIndex = 4;
            this.customKeyboard1.TechPassword = null;
            this.customKeyboard1.Text = "customKeyboard1";
            this.customKeyboard1.Timer = 0;
            this.customKeyboard1.UserPassword = null;
            this.customKeyboard1.OnKeyPreview += new CustomKeyboard.KeyPreviewHandler(this.customKeyboard1_OnKeyPreview);
            // 
            // editBox1
            // 
            this.editBox1.BackColor = System.Drawing.Color.White;
            this.editBox1.BorderColor = System.Drawing.Color.Black;
            this.editBox1.BorderWidth = 0;
            this.editBox1.Caption = null;
            this.editBox1.CursorStyle = SeltaTro.Controls.CursorStyle.None;
            this.editBox1.DataType = SeltaTro.Controls.EditBox.EditValueType.String;
            this.editBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.editBox1.Font = new System.Drawing.Font("Arial", 18F);
            this.editBox1.Keyboard = SeltaTro.Controls.EditBox.KeypoardType.None;
            this.editBox1.Location = new System.Drawing.Point(0, 62);
            this.editBox1.Name = "editBox1";
            this.editBox1.PasswordChar = '\0';
            this.editBox1.SelectionLength = 0;
            this.editBox1.SelectionStart = 0;
            this.editBox1.Size = new System.Drawing.Size(547, 54);
            this.editBox1.TabIndex = 1;
            // 
            // headerControl1
            // 
            this.headerControl1.ArrowColor = System.Drawing.Color.Green;
            this.headerControl1.ArrowColorDisabled = System.Drawing.Color.DarkGray;
            this.headerControl1.ArrowColorPressed = System.Drawing.Color.Chartreuse;
            this.headerControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
            this.headerControl1.BorderColor = System.Drawing.Color.Black;
            this.headerControl1.BorderWidth = 0;
            this.headerControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerControl1.Font = new System.Drawing.Font("Arial", 20F, System.Drawing.FontStyle.Bold);
            this.headerControl1.ForeColor = System.Drawing.Color.White;
            this.headerControl1.HighlightColor = System.Drawing.Color.White;
            this.headerControl1.Icon = null;
            this.headerControl1.Location = new System.Drawing.Point(0, 0);
            this.headerControl1.Name = "headerControl1";
            this.headerControl1.Offset = 1;
            this.headerControl1.Orientation = SeltaTro.Controls.HeaderControl.ButtonBarOrientation.Horizontal;
            this.headerControl1.SelectedItemIndex = 0;
            this.headerControl1.ShadowColor = System.Drawing.Color.DimGray;
            this.headerControl1.ShowCloseButton = false;
            this.headerControl1.Size = new System.Drawing.Size(547, 62);
            this.headerControl1.TabIndex = 0;
            this.headerControl1.Text = "headerControl1";
            this.headerControl1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            // 
            // ucKeyboard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.customKeyboard1);
            this.Controls.Add(this.editBox1);
            this.Controls.Add(this.headerControl1);
            this.Name = "ucKeyboard";
            this.Size = new System.Drawing.Size(547, 374);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
