/*
 * Records a key combination. While the read-only textbox has focus, key presses from a global
 * keyboard hook are added to the current combination and reported through KeyCombination_Changed.
 * Entering the textbox raises Input_Started, subscribes to the hook and clears the combination;
 * leaving it raises Input_Ended and unsubscribes. The remove button clears the combination and
 * reports null.
 */
using LansaRio.MouseKeyHook;
using Gma.System.MouseKeyHook;
using System;
using System.Drawing;
using System.Windows.Forms;
using TeltaVo.Model;

namespace TeltaVo.View.Components
{
    public partial class KeyCombinationEditor : UserControl
    {
        private bool _darkmode = false;
        private IKeyboardMouseEvents appEvents;
        private KeyCombination selectedCombination;
        private string infoText;
        /// <summary>
        /// Assigning null empties the textbox; any other value is shown through its ToString.
        /// </summary>
        public KeyCombination SelectedCombination
        {
            get { return selectedCombination; }
            set
            {
                selectedCombination = value;
                if (value == null)
                    tb_keyCombination.Text = "";
                else
                    tb_keyCombination.Text = value.ToString();
            }
        }
        /// <summary>
        /// Shown as the label's tooltip, not as visible text.
        /// </summary>
        public string InfoText
        {
            get { return infoText; }
            set
            {
                toolTip1.SetToolTip(l_Text, value);
                infoText = value;
            }
        }
        public event EventHandler<KeyCombination> KeyCombination_Changed;
        public event EventHandler Input_Started;
        public event EventHandler Input_Ended;
        public string Label_Text
        {
            get { return l_Text.Text; }
            set { l_Text.Text = value; }
        }
        /// <summary>
        /// Switches the textbox between flat dark colors and the system 3D look, passes the mode on
        /// to the remove button, then repaints.
        /// </summary>
        public bool UseDarkmode
        {
            get { return _darkmode; }
            set
            {
                if (value)
                {
                    tb_keyCombination.BorderStyle = BorderStyle.FixedSingle;
                    tb_keyCombination.BackColor = WindowSettings.BackgroundColorButton_Dark;
                    tb_keyCombination.ForeColor = WindowSettings.ForegroundColor_Dark;
                }
                else
                {
                    tb_keyCombination.BorderStyle = BorderStyle.Fixed3D;
                    tb_keyCombination.BackColor = SystemColors.Control;
                    tb_keyCombination.ForeColor = SystemColors.ControlText;
                }
                b_remove_Bosskey.UseDarkmode = value;
                Invalidate();
                _darkmode = value;
            }
        }

        public KeyCombinationEditor()
        {
            InitializeComponent();
        }

        public KeyCombinationEditor(string text, KeyCombination combination)
            : this()
        {
            Label_Text = text;
            SelectedCombination = combination;
        }

        private void b_remove_Bosskey_Click(object sender, EventArgs e)
        {
            SelectedCombination = null;
            if (KeyCombination_Changed != null)
            {
                KeyCombination_Changed(this, SelectedCombination);
            }
        }

        /// <summary>
        /// A fresh combination is created on the first key after clearing. The text is refreshed
        /// after addKeys because addKeys changes the existing object and the property setter does
        /// not run again.
        /// </summary>
        private void appEvents_KeyDown(object sender, KeyEventArgs e)
        {
            if (SelectedCombination == null)
                SelectedCombination = new KeyCombination(null);
            SelectedCombination.addKeys(e);
            tb_keyCombination.Text = SelectedCombination.ToString();

            if (KeyCombination_Changed != null)
            {
                KeyCombination_Changed(this, SelectedCombination);
            }
        }

        private void tb_keyCombination_Enter(object sender, EventArgs e)
        {
            if (Input_Started != null)
            {
                Input_Started(this, null);
            }
            // A global hook, so key presses are seen even though the textbox is read-only; it
            // stays subscribed until the textbox loses focus.
            appEvents = Hook.GlobalEvents();
            appEvents.KeyDown += appEvents_KeyDown;
            // Starting input discards the previous combination, and listeners are told with a null
            // value.
            SelectedCombination = null;
            if (KeyCombination_Changed != null)
            {
                KeyCombination_Changed(this, SelectedCombination);
            }
        }

        private void tb_keyCombination_Leave(object sender, EventArgs e)
        {
            if (Input_Ended != null)
            {
                Input_Ended(this, null);
            }
            // Covers a Leave with no matching Enter, when no hook was created.
            if (appEvents != null)
                appEvents.KeyDown -= appEvents_KeyDown;
            appEvents = null;
        }
    }
}
