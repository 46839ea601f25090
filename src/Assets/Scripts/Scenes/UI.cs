/*
 * Static facade over RootScene.Active and ScreenManager.Active for loading indicators, callouts,
 * toasts, dialogs, scene switching and object creation. Many helpers check RootScene.IsReady and
 * silently do nothing before the root is ready. The toast, callout, popup and dialog-creation
 * helpers access RootScene.Active directly instead. Create, Clear and Destroy go through the
 * root's cache during play once the root is ready, and otherwise fall back to direct instantiation
 * or DestroyImmediate.
 */
namespace Assets.Scripts.Scenes
{
    using System.Linq;
    using UnityEngine;

    using Assets.Scripts.Unity;
    using Assets.Scripts.Scenes.Root;
    using Assets.Scripts.Scenes.Shared;
    using Assets.Scripts.Scenes.Shared.Popups;
    using Assets.Scripts.Scenes.Shared.Callouts;
    using Assets.Scripts.API.Logics;
    using Assets.Scripts.Forms;

    public static class UI
    {
        public static void StartLoading()
        {
            if (RootScene.IsReady)
            {
                RootScene.Active.loading.Start();
            }
        }

        public static void FinishLoading()
        {
            if (RootScene.IsReady)
            {
                RootScene.Active.FinishLoading();
            }
        }

        public static bool IsLoading()
        {
            // Returns false when the root is not ready instead of throwing.
            return RootScene.IsReady && RootScene.Active.loading.IsLoading();
        }

        /// <summary>
        /// Closes the toast and calls ClearCallouts with no targets before showing the new callout.
        /// There is no IsReady check here.
        /// </summary>
        public static void Callout(CalloutOptions options)
        {
            HideToast();
            ClearCallouts();
            RootScene.Active.Callout(options);
        }

        public static void ClearCallouts(params Component[] targets)
        {
            // Tests the Unity object itself rather than IsReady, so it runs as soon as an active
            // root exists.
            if (RootScene.Active)
            {
                RootScene.Active.ClearCallouts(targets);
            }                
        }

        public static void Marquee(string message, int loop = 3)
        {
            if (RootScene.IsReady)
            {
                RootScene.Active.Marquee(message, loop);
            }                
        }

        /// <summary>
        /// The message goes through string.Format, so literal braces in format must be doubled. The
        /// toast appears at the current scene's toastPosition if one is set, 150 units from the
        /// bottom if the scene has none, or with plain Show when there is no current scene. Each
        /// case passes a duration of 4.
        /// </summary>
        public static void Toast(string format, params object[] values)
        {
            ClearCallouts();
            string message = string.Format(format, values);            

            if (ScreenManager.Active.CurrentScene != null)
            {
                if (ScreenManager.Active.CurrentScene.toastPosition != null)
                {
                    RootScene.Active.toast.ShowAt(ScreenManager.Active.CurrentScene.toastPosition, message, 4);
                } else
                {
                    RootScene.Active.toast.ShowBottom(150, message, 4);
                }
            } else
            {
                RootScene.Active.toast.Show(message, 4);
            }
        }

        /// <summary>
        /// Uses the same placement rules as Toast but passes -1 as the duration instead of 4.
        /// </summary>
        public static void ToastLong(string format, params object[] values)
        {
            ClearCallouts();
            string message = string.Format(format, values);

            if (ScreenManager.Active.CurrentScene != null)
            {
                if (ScreenManager.Active.CurrentScene.toastPosition != null)
                {
                    RootScene.Active.toast.ShowAt(ScreenManager.Active.CurrentScene.toastPosition, message, -1);
                }
                else
                {
                    RootScene.Active.toast.ShowBottom(150, message, -1);
                }
            }
            else
            {
                RootScene.Active.toast.Show(message, -1);
            }
        }

        /// <summary>
        /// These three helpers neither clear callouts nor check IsReady.
        /// </summary>
        public static void ToastBottom(float bottom, string message, float duration = 4) {
            RootScene.Active.toast.ShowBottom(bottom, message, duration);
        }

        public static void ToastTop(float top, string message, float duration = 4) {
            RootScene.Active.toast.ShowTop(top, message, duration);
        }

        public static void ToastMiddle(float middle, string message, float duration = 4) {
            RootScene.Active.toast.ShowMiddle(middle, message, duration);
        }

        public static void HideToast()
        {
            // Checks the toast for null but assumes RootScene.Active exists.
            if (RootScene.Active.toast != null)
            {
                RootScene.Active.toast.Close();
            }            
        }

        public static void CloseAllDialogs()
        {
            if (RootScene.IsReady)
            {
                RootScene.Active.CloseAllDialogs();
            }            
        }

        public static void CloseDialog<T>() where T : uiDialog
        {
            if (RootScene.IsReady)
            {
                RootScene.Active.CloseDialog<T>();
            }
        }

        /// <summary>
        /// Requests made before the root is ready are dropped, not queued.
        /// </summary>
        public static void LoadScene(SceneIds id, object parameters = null)
        {
            if (RootScene.IsReady)
            {
                ScreenManager.Active.LoadScene(id, parameters);
            }            
        }

        public static SceneBase GetActiveScene()
        {
            if (RootScene.IsReady)
            {
                return ScreenManager.Active.CurrentScene;
            }
            return null;
        }

        /// <summary>
        /// commonDialog picks the CommonDialogs layer, and otherwise the Dialogs layer is used.
        /// </summary>
        public static T CreatePopup<T>(GameObject prefab, bool commonDialog = false) where T : MenuPopup
        {            
            var root = commonDialog ? RootScene.Active.layers.CommonDialogs : RootScene.Active.layers.Dialogs;
            return ExGameObject.Create<T>(root, prefab);
        }

        public static T CreateDialog<T>(GameObject prefab, bool autoActivate = true, bool commonDialog = false) where T : IDialog
        {            
            var root = commonDialog ? RootScene.Active.layers.CommonDialogs : RootScene.Active.layers.Dialogs;
            // T is constrained only to the IDialog interface, so the cast to the uiDialog class
            // has to go through object. Only uiDialog instances get AutoActivate set, the Closed
            // hook and registration with the root. Other IDialog results are returned untouched.
            var dialog = ExGameObject.Create<T>(root, prefab, false);
            if (dialog != null && dialog is uiDialog)
            {
                uiDialog d = (uiDialog)(object) dialog;
                d.AutoActivate = autoActivate;
                // The Closed hook removes the dialog from the root's list, pairing the AddDialogs
                // call that follows.
                d.Closed += (isCloseAll) => {
                    RootScene.Active.RemoveDialog(d);
                };
                RootScene.Active.AddDialogs(d);
            }
            return dialog;
        }

        public static T GetDialog<T>(bool commonDialog = false) where T : uiDialog
        {
            var root = commonDialog ? RootScene.Active.layers.CommonDialogs : RootScene.Active.layers.Dialogs;
            return ExGameObject.GetFirstChild<T>(root);
        }

        /// <summary>
        /// Force-closes the first existing dialog of type T in the chosen layer before creating a
        /// new one, which avoids a duplicate instance.
        /// </summary>
        public static T CreateDialogNotExist<T>(GameObject prefab, bool autoActivate = true, bool commonDialog = false) where T : uiDialog
        {
            T d = UI.GetDialog<T>(commonDialog);
            if (d != null)
            {
                d.ForceClose(true);
            }
            return UI.CreateDialog<T>(prefab, autoActivate, commonDialog);
        }

        public static void ForceLogin(string message = "")
        {
            Globals.Debug.Log("FORCE LOGIN");
            // A reset is done when the login scene is not active or a scene switch is in progress.
            // Otherwise the login scene stays, and only its timeout check is stopped and a
            // non-empty message alerted.
            if (!ScreenManager.Active.IsActive(SceneIds.Login) || ScreenManager.Active.isSwitching)
            {
                RootScene.Active.Reset(message);
            }
            else
            {
                // Lần login đóng đăng nhập khác thì bỏ qua
                ScreenManager.Active.GetCurrentScene<Scenes.Login.LoginScene>().StopTimeoutCheck();
                if (!string.IsNullOrEmpty(message))
                {
                    UI.FinishLoading();
                    CommonDialogs.Alert(message, "Thông báo", null);
                }
            }            
        }

        public static void Prepare(GameObject prefab, GameObject target, int count)
        {
            if (RootScene.IsReady)
            {
                // Passes prefab, target and count to the root cache's PrepareLocal, and does
                // nothing before the root is ready.
                RootScene.Active.cache.PrepareLocal(prefab, target, count);
            }
        }

        public static void Clear(Component target, params GameObject[] exceptions)
        {
            Clear(target.gameObject, exceptions);
        }

        public static void Clear(GameObject target, params GameObject[] exceptions)
        {
            if (target == null)
            {
                return;
            }

            // DestroyImmediate-style clearing is needed in edit mode, where deferred destruction
            // does not run, and it is also used when the root cache is unavailable.
            if (ExApplication.IsEditMode || !RootScene.IsReady)
            {
                ExGameObject.Clear(target, exceptions);
            } else
            {                
                var children = ExGameObject.GetChildren(target);
                foreach(var child in children)
                {
                    // Exceptions are matched with LINQ Contains against the children found, and
                    // matching children are left in place.
                    if (exceptions.Contains(child))
                    {
                        continue;
                    }
                    // Each child is handled separately, so a failure is logged and the remaining
                    // children are still released.
                    try
                    {
                        RootScene.Active.cache.DestroyLocal(child);
                    } catch (System.Exception ex)
                    {
                        Globals.Debug.Log(ex.Message);
                    }
                }
            }            
        }

        public static void Destroy(GameObject target)
        {
            if (target == null)
            {
                return;
            }

            if (ExApplication.IsEditMode || !RootScene.IsReady)
            {
                // The target is deactivated before DestroyImmediate on the edit-mode or no-root
                // path. During play with a ready root it goes back to the cache instead.
                target.SetActive(false);
                GameObject.DestroyImmediate(target);
            }
            else
            {
                RootScene.Active.cache.DestroyLocal(target);
            }
        }

        public static GameObject Create(GameObject prefab, GameObject target, bool enableCache = true)
        {                       
            // A null prefab or target returns null without creating anything.
            if (target == null || prefab == null)
            {
                return null;
            }

            // Direct instantiation is used in edit mode, before the root is ready, when the caller
            // passes enableCache false, or when Globals.Settings.CacheEnabled is off.
            if (ExApplication.IsEditMode || !RootScene.IsReady || !enableCache || !Globals.Settings.CacheEnabled)
            {
                return ExGameObject.Create(target, prefab);
            }

            return RootScene.Active.cache.CreateLocal(prefab, target);                            
        }

        public static T Create<T>(GameObject prefab, GameObject target, bool enableCache = true)
        {
            GameObject o = Create(prefab, target, enableCache);
            // Returns default(T), which is null for reference types, when nothing was created.
            return o != null ? o.GetComponent<T>() : default(T);
        }
    }
}
