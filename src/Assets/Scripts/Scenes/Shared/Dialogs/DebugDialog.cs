/*
 * Debug dialog hosting a logs panel and the settings panel in tabs, opening on tab 1 while the
 * login scene is active and tab 0 otherwise, and saving the settings panel whenever it closes or
 * an account is picked.
 */
using Assets.Scripts.Forms;
using Assets.Scripts.Scenes.Login;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared.Dialogs.Debug;
using Assets.Scripts.Scenes.Shared.Tabs;
using Assets.Scripts.Unity;
using UnityEngine;

namespace Assets.Scripts.Scenes.Shared.Dialogs
{
    public class DebugDialog : uiDialog
    {
        public TabBase tabs;
        public LogsPanel logs;
        public SettingsPanel settings;

        public string SelectedUsername { get; private set; }

        protected override void OnClosed(bool cancelled)
        {
            settings.Save();
            base.OnClosed(cancelled);
        }		
        protected override void OnAwake()
        {
            // Account picks are ignored outside the login scene; otherwise the slots are saved and
            // the dialog closed before LoginScene.Login runs with the shared DebugPassword.
            settings.AccountSelected += (username) =>
            {
                if (!ScreenManager.Active.IsActive(SceneIds.Login))
                    return;
                
                settings.Save();
                Close(false);
                ScreenManager.Active.GetCurrentScene<LoginScene>().Login(username, Globals.Settings.DebugPassword);
            };
            tabs.SelectedIndexChanged += (index) =>
            {
                // On switching to tab 0 the canvases are rebuilt first so logs.layout arranges
                // against current sizes.
                if (index == 0)
                {
                    Canvas.ForceUpdateCanvases();
                    logs.layout.Arrange();
                }
            };
        }
		
        public void ClearPlayerPref()
        {
            Globals.Settings.Reset();
            Globals.Cache.Clear();
        }
        public void ShowFPS(bool value)
        {
            // The Unity bool check skips the call when the main camera has no FpsManager.
            var fpsManager = Camera.main.GetComponent<FpsManager>();
            if (fpsManager) fpsManager.DebugDisplaying = value;
        }

        public override void Open()
        {
            tabs.InitTab(ScreenManager.Active.IsActive(SceneIds.Login) ? 1 : 0, true);
            base.Open();
        }
    }
}
