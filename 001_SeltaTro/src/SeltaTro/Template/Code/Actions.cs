/*
 * Names the integer step action codes and turns each into the caption the step editor shows. Pairs
 * of constants with one value are aliases of one code. GetCaption switches on a single name per
 * value, because C# rejects two case labels with the same constant. Any integer it does not list
 * falls to the default and comes back as its decimal digits. No constant here is 10, 11 or any of
 * 27 to 33.
 */
namespace SeltaTro.Template.Code
{
    /// <summary>
    /// Step action codes, as stored in the "Action" column of the Steps table and offered by
    /// StepEditor. Sequence and MacroRunner name the same codes differently, so a code may have
    /// two names.
    /// </summary>
    public static class Actions
    {
        /// <summary>
        /// These values are written into stored steps, so renumbering one changes what existing
        /// steps do. As const fields they are also copied into each compiled caller, so every
        /// caller must be rebuilt after a change.
        /// </summary>
        public const int AddAlpha = 0;
        public const int Keyboard = 0;
        public const int ManualEntry = 1;
        public const int NumericKeyboard = 1;
        public const int Gallery = 2;
        public const int Picklist = 3;
        public const int Fetch = 4;
        public const int DynamicGallery = 4;
        public const int Clear = 5;
        public const int Assign = 6;
        public const int IfSet = 7;
        public const int IsSet = 7;
        public const int Load = 8;
        public const int Save = 9;
        /// <summary>
        /// The codes jump from 9 to 12, so a step holding 10 or 11 shows its digits as a caption.
        /// </summary>
        public const int Confirm = 12;
        public const int PowerOutput = 13;
        public const int SetOutput = 13;
        /// <summary>
        /// IfActive and Input both hold 14; GetCaption labels it "Is Active".
        /// </summary>
        public const int IfActive = 14;
        public const int Input = 14;
        public const int Gross = 15;
        public const int Tare = 16;
        public const int Net = 17;
        public const int HiresNet = 18;
        public const int AutoTare = 19;
        public const int ManualTare = 20;
        public const int Zero = 21;
        public const int Lookup = 22;
        public const int LookupRow = 23;
        public const int Abort = 24;
        public const int Goto = 25;
        public const int Gosub = 26;
        /// <summary>
        /// Codes 27 to 33 are not defined; numbering resumes at 34, where Message and Dialog are
        /// one code.
        /// </summary>
        public const int Message = 34;
        public const int Dialog = 34;
        /// <summary>
        /// Each Math_ name has a short alias with the same value, here from 35 to 40 and again at
        /// 53, 54 and 58.
        /// </summary>
        public const int Math_Abs = 35;
        public const int Abs = 35;
        public const int Math_Add = 36;
        public const int Add = 36;
        public const int Math_Divide = 37;
        public const int Divide = 37;
        public const int Math_Multiply = 38;
        public const int Multiply = 38;
        public const int Math_Subtract = 39;
        public const int Subtract = 39;
        public const int Math_Comparison = 40;
        public const int Compare = 40;
        // StepEditor offers no code for this one; 41 is the only code it leaves unused.
        public const int SelectScale = 41;
        public const int GetId = 42;
        public const int SetId = 43;
        public const int Transmit = 44;
        public const int RedON = 45;
        public const int GoRed = 45;
        public const int GreenON = 46;
        public const int GoGreen = 46;
        public const int Print = 47;
        /// <summary>
        /// End and Return are both 48, captioned "Return".
        /// </summary>
        public const int End = 48;
        public const int Return = 48;
        public const int Substring = 49;
        public const int StrLength = 50;
        public const int EnableMenuItem = 51;
        public const int DisableMenuItem = 52;
        public const int Math_Min = 53;
        public const int Min = 53;
        public const int Math_Max = 54;
        public const int Max = 54;
        public const int ShowIdle = 55;
        public const int HideMessage = 56;
        public const int MenuItems = 57;
        public const int Math_Round = 58;
        public const int Round = 58;
        public const int FormatString = 59;
        public const int Macro_LineNum = 60;
        public const int GotoLine = 60;
        public const int IfStable = 61;
        public const int IsStable = 61;
        public const int SendMail = 62;
        public const int ActivateSetpoint = 63;
        public const int DeactivateSetpoint = 64;
        public const int ElapsedTime = 65;
        public const int UpdateSetpoint = 66;
        public const int UpdateActive = 66;
        public const int UpdateInactiveSetpoint = 67;
        public const int UpdateInactive = 67;
        /// <summary>
        /// The highest code is 71. A new code needs its own case in GetCaption, or it shows only as
        /// a number.
        /// </summary>
        public const int EnableTransmission = 68;
        public const int DisableTransmission = 69;
        public const int HideLiveWeight = 70;
        public const int HideWeight = 70;
        public const int ShowLiveWeight = 71;
        public const int ShowWeight = 71;

        /// <summary>
        /// The caption StepEditor shows for an action code; a code it does not offer returns the
        /// number itself.
        /// </summary>
        public static string GetCaption(int Action)
        {
            // Each value has exactly one case. Adding a second alias of a value already listed
            // would be a duplicate case label and would not compile.
            switch (Action)
            {
                case AddAlpha: return "Alpha Kb";
                case ManualEntry: return "Number Kb";
                case Gallery: return "Gallery";
                case Picklist: return "Pick List";
                // Fetch and DynamicGallery are both 4; the caption follows the second name.
                case Fetch: return "Dynamic Gallery";
                case Clear: return "Clear";
                case Assign: return "Assign";
                case IfSet: return "Is Set";
                case Load: return "Load";
                case Save: return "Save";
                case Confirm: return "Confirmation";
                case PowerOutput: return "Set Output";
                case IfActive: return "Is Active";
                case Gross: return "Get Gross";
                case Tare: return "Get Tare";
                case Net: return "Get Net";
                case HiresNet: return "Hires Net";
                case AutoTare: return "Auto Tare";
                case ManualTare: return "Manual Tare";
                case Zero: return "Zero Scale";
                case Lookup: return "Lookup";
                case LookupRow: return "Lookup Row";
                case Abort: return "Abort";
                case Goto: return "Goto";
                case Gosub: return "Gosub";
                // Message is 34, captioned "Dialog".
                case Message: return "Dialog";
                case Math_Abs: return "Abs";
                case Math_Add: return "Add";
                case Math_Divide: return "Divide";
                case Math_Multiply: return "Multiply";
                case Math_Subtract: return "Subtract";
                case Math_Comparison: return "Compare";
                case GetId: return "Get Next Id";
                case SetId: return "Set Next Id";
                case Transmit: return "Send Tx";
                case RedON: return "Red Light";
                case GreenON: return "Green Light";
                case Print: return "Print";
                case Return: return "Return";
                case Substring: return "Substring";
                case StrLength: return "Length";
                case EnableMenuItem: return "Enable Item";
                case DisableMenuItem: return "Disable Item";
                case Math_Min: return "Min";
                case Math_Max: return "Max";
                case ShowIdle: return "Show Idle Message";
                case HideMessage: return "Hide Idle Message";
                case MenuItems: return "Menu";
                case Math_Round: return "Round";
                case FormatString: return "Format";
                case GotoLine: return "Goto Line";
                case IfStable: return "Is Stable";
                case SendMail: return "Send Mail";
                case ActivateSetpoint: return "Activate Setpoint";
                case DeactivateSetpoint: return "Deactivate Setpoint";
                case ElapsedTime: return "Elapsed Time";
                case UpdateActive: return "Update Active";
                case UpdateInactive: return "Update Inactive";
                case EnableTransmission: return "Enable Tx";
                case DisableTransmission: return "Disable Tx";
                case HideWeight: return "Hide Weight";
                case ShowWeight: return "Show Weight";
                // A code that is not listed, negative ones included, is returned as text:
                // GetCaption(SelectScale) gives "41" and GetCaption(30) gives "30".
                default: return Action.ToString();
            }
        }
    }
}
