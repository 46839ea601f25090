/*
 * A debug panel that edits three server address slots, five test account names and a frame-rate
 * cap, all backed by Globals.Settings. Awake wires the buttons and slider first, then Load copies
 * the stored slots into the input fields and marks which server button matches the current
 * ServerIP. Picking a server writes ServerIP, and possibly ServerPort, straight away. The slot
 * texts only go back to settings through Save, which runs before an account is selected and is
 * public for the owning dialog.
 */
using Assets.Scripts.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Scenes.Shared.Dialogs.Debug
{
    public class SettingsPanel : MonoBehaviour
    {
        public InputField txtServerIP1;
        public InputField txtServerIP2;
        public InputField txtServerIP3;

        public Button btnUseServer1;
        public Button btnUseServer2;
        public Button btnUseServer3;

        public InputField txtAccount1;
        public InputField txtAccount2;
        public InputField txtAccount3;
        public InputField txtAccount4;
        public InputField txtAccount5;

        public Button btnLogin1;
        public Button btnLogin2;
        public Button btnLogin3;
        public Button btnLogin4;
        public Button btnLogin5;

        public Slider sldFPS;
        public Text lblFPS;
        public Button btnReset;

        /// <summary>
        /// Raised with the typed name when a login button is pressed and its field is non-empty;
        /// the panel itself never logs in.
        /// </summary>
        public event Action<string> AccountSelected;
        protected virtual void OnAccountSelected(string username)
        {
            if (AccountSelected != null)
                AccountSelected(username);
        }
		
        void Awake()
        {
            RegisterUIEvents();
            OnAwake();
        }
        void RegisterUIEvents()
        {
            // Each server button is marked Active only after ParseServerIP has reset all three to
            // Use, so exactly one shows Active after a successful pick; an empty field leaves
            // every label unchanged.
            this.OnClick(btnUseServer1, () =>
            {
                if (ParseServerIP(txtServerIP1.text))
                    btnUseServer1.Text("Active");
            });
            this.OnClick(btnUseServer2, () =>
            {
                if (ParseServerIP(txtServerIP2.text))
                    btnUseServer2.Text("Active");
            });
            this.OnClick(btnUseServer3, () =>
            {
                if (ParseServerIP(txtServerIP3.text))
                    btnUseServer3.Text("Active");
            });

            this.OnClick(btnLogin1, () => SelectAccount(txtAccount1.text));
            this.OnClick(btnLogin2, () => SelectAccount(txtAccount2.text));
            this.OnClick(btnLogin3, () => SelectAccount(txtAccount3.text));
            this.OnClick(btnLogin4, () => SelectAccount(txtAccount4.text));
            this.OnClick(btnLogin5, () => SelectAccount(txtAccount5.text));

            this.OnValueChanged(sldFPS, (value) =>
            {
                // The slider value is truncated, so 59.7 shows as 59fps and caps the frame rate at
                // 59.
                lblFPS.text = string.Format("{0}fps", (int)value);
                Application.targetFrameRate = (int)value;
            });

            this.OnClick(btnReset, () =>
            {
                // Settings and cache are cleared before Load so the fields and button labels show
                // the reset values.
                Globals.Settings.Reset();
                Globals.Cache.Clear();
                Load();
            });
        }		
        void OnAwake()
        {
            Load();
        }

        bool ParseServerIP(string ip)
        {
            if (string.IsNullOrEmpty(ip))
                return false;

            btnUseServer1.Text("Use");
            btnUseServer2.Text("Use");
            btnUseServer3.Text("Use");

            var tokens = ip.Split(':');
            Globals.Settings.ServerIP = tokens[0];
            if (tokens.Length > 1)
            {
                int port = 0;
                if (int.TryParse(tokens[1], out port))
                    Globals.Settings.ServerPort = port;
            }
            return true;
        }
        void SelectAccount(string username)
        {
            // Save runs before the empty check, so pressing a login button beside a blank field
            // still stores all slot texts.
            Save();
            if (string.IsNullOrEmpty(username))
                return;

            OnAccountSelected(username);
        }
        void Load()
        {
            txtServerIP1.text = Globals.Settings.DebugServerIP1;
            txtServerIP2.text = Globals.Settings.DebugServerIP2;
            txtServerIP3.text = Globals.Settings.DebugServerIP3;

            txtAccount1.text = Globals.Settings.DebugAccount1;
            txtAccount2.text = Globals.Settings.DebugAccount2;
            txtAccount3.text = Globals.Settings.DebugAccount3;
            txtAccount4.text = Globals.Settings.DebugAccount4;
            txtAccount5.text = Globals.Settings.DebugAccount5;
            
            // A slot counts as active when its text is either the bare host or host:port, matching
            // both forms ParseServerIP accepts; with ServerIP "a" and port 1, a slot holding "a:2"
            // shows Use.
            var serverWithPort = Globals.Settings.ServerIP + ":" + Globals.Settings.ServerPort;
            btnUseServer1.Text(txtServerIP1.text == Globals.Settings.ServerIP || txtServerIP1.text == serverWithPort ? "Active" : "Use");
            btnUseServer2.Text(txtServerIP2.text == Globals.Settings.ServerIP || txtServerIP2.text == serverWithPort ? "Active" : "Use");
            btnUseServer3.Text(txtServerIP3.text == Globals.Settings.ServerIP || txtServerIP3.text == serverWithPort ? "Active" : "Use");
        }
        /// <summary>
        /// Copies the eight fields back into settings; the owning dialog also calls it when it
        /// closes.
        /// </summary>
        public void Save()
        {
            Globals.Settings.DebugServerIP1 = txtServerIP1.text;
            Globals.Settings.DebugServerIP2 = txtServerIP2.text;
            Globals.Settings.DebugServerIP3 = txtServerIP3.text;

            Globals.Settings.DebugAccount1 = txtAccount1.text;
            Globals.Settings.DebugAccount2 = txtAccount2.text;
            Globals.Settings.DebugAccount3 = txtAccount3.text;
            Globals.Settings.DebugAccount4 = txtAccount4.text;
            Globals.Settings.DebugAccount5 = txtAccount5.text;
        }
    }
}
