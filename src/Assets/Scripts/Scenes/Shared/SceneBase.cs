using System;
using Assets.Scripts.API;
using Assets.Scripts.Scenes.Root;
using UnityEngine;

namespace Assets.Scripts.Scenes.Shared
{
    /// <summary>
    /// Base of the scene controllers. ScreenManager loads a scene once and keeps it; each time the scene is shown
    /// it sets Parameters, calls Reset and OnInit, and shows the scene when it reports OnReady.
    /// Life: Awake → RegisterUIEvents, RegisterPushEvents (scenes of the session); OnInit → OnAwake (the scene loads
    /// its data, then calls OnReady); OnDeactivate when another scene is being loaded; Uninitialize when that scene is
    /// shown; OnDestroy → OnSceneDestroy.
    /// </summary>
    public class SceneBase : MonoBehaviour
    {
        /// <summary>
        /// Where toasts show in this scene (none: near the bottom of the screen).
        /// </summary>
        public Component toastPosition;

        private readonly bool hasPushEvents;

        /// <param name="hasPushEvents">
        /// Whether the scene works within the player's session and registers on the events the server pushes
        /// (all scenes but Login).
        /// </param>
        public SceneBase(SceneIds id, bool hasPushEvents)
        {
            SceneId = id;
            this.hasPushEvents = hasPushEvents;
        }

        public SceneBase(SceneIds id)
            : this(id, true)
        {
        }

        public SceneIds SceneId { get; private set; }

        public object Parameters { get; set; }

        public Action ReadyCallback { get; set; }

        public event Action<SceneBase> Ready;

        public bool IsReady { get; private set; }

        public T GetParams<T>()
        {
            return (T)Parameters;
        }

        private void Awake()
        {
            RegisterUIEvents();

            if (hasPushEvents)
            {
                RegisterPushEvents(Globals.Net.OutEvents.PushEvents);
            }
        }

        private void OnDestroy()
        {
            OnSceneDestroy();
        }

        /// <summary>
        /// Called by ScreenManager each time the scene is to be shown, after Parameters is set.
        /// </summary>
        public virtual void OnInit()
        {
            OnAwake();
        }

        public virtual void Reset()
        {
            IsReady = false;
        }

        /// <summary>
        /// Called by ScreenManager when another scene is being loaded in place of this one.
        /// </summary>
        public virtual void OnDeactivate()
        {
        }

        /// <summary>
        /// Called by ScreenManager once the scene that replaced this one is shown.
        /// </summary>
        public virtual void Uninitialize()
        {
            IsReady = false;
        }

        /// <summary>
        /// The scene (re)loads its data here, and calls OnReady when it can be shown.
        /// </summary>
        protected virtual void OnAwake()
        {
        }

        protected virtual void RegisterUIEvents()
        {
        }

        protected virtual void RegisterPushEvents(ApiPushEvents events)
        {
        }

        protected virtual void OnSceneDestroy()
        {
        }

        /// <summary>
        /// Tells ScreenManager that the scene can be shown.
        /// </summary>
        protected void OnReady()
        {
            IsReady = true;

            if (Ready != null)
            {
                Ready(this);
            }
        }

        /// <summary>
        /// Once debug mode is on: opens the debug dialog (logs, server and test accounts).
        /// </summary>
        protected void EnableDebug()
        {
            CommonDialogs.Debug();
        }

        public void LoadScene(SceneIds id, object parameters = null)
        {
            ScreenManager.Active.LoadScene(id, parameters);
        }

        /// <summary>
        /// Goes back to the scene (back through the history when it is the previous one), then calls the callback.
        /// </summary>
        public void GoBackToScene(SceneIds id, object parameters = null, Action callback = null)
        {
            ScreenManager.Active.GoBack(id, parameters, callback);
        }

        /// <summary>
        /// Goes back to the scene, then shows the message (if any).
        /// </summary>
        public void GoBackToScene(SceneIds id, object parameters, string message)
        {
            GoBackToScene(id, parameters, () =>
            {
                if (!string.IsNullOrEmpty(message))
                {
                    CommonDialogs.Alert(message);
                }
            });
        }

        /// <summary>
        /// Leaves the scene (see OnExit) for the previous one.
        /// </summary>
        public virtual void GoBack()
        {
            OnExit(() => ScreenManager.Active.GoBack());
        }

        /// <summary>
        /// Does what leaving the scene needs (leave a room, confirm...), then calls the callback.
        /// </summary>
        public virtual void OnExit(Action callback)
        {
            callback();
        }
    }
}
