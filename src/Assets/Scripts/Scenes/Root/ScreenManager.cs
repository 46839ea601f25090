/*
 * Manages which UI scene is shown: it loads each scene's content on demand or in a preload queue,
 * keeps it as a child of this object in a cache, and switches between scenes with a back-stack. A
 * switch runs Acquire, which delivers the scene through a callback; the scene is then placed
 * off-screen and initialised, and it only becomes visible when its Ready event fires and
 * ChangeScene runs. The fields loadOrder, callbacks and loadingSceneId are shared by RequestLoad
 * and the preload coroutines. sceneCallbacks groups the callers that wait on one on-demand load. A
 * 10-second coroutine forces a re-login if Ready never arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Scenes.Root
{
    public class ScreenManager : MonoBehaviour
    {
        /// <summary>
        /// When true, scenes are queued and loaded one by one by LoadAllScenes, and Acquire routes
        /// misses through RequestLoad; when false, each miss starts its own AcquireFromScene load.
        /// </summary>
        public static bool                       PRELOAD = false;
        public static ScreenManager              Active;
        private       SceneBase                  prevScene;
        /// <summary>
        /// True from the moment a switch starts until the new scene reports Ready or the timeout
        /// fires; while it is set, Is(id) also matches the outgoing scene.
        /// </summary>
        public        bool                       isSwitching;
        /// <summary>
        /// The id the preload loop is working on, so RequestLoad does not re-queue a scene that is
        /// already mid-load.
        /// </summary>
        private       SceneIds                   loadingSceneId;
        private       IEnumerator                loadSceneTimeoutCoroutine;
        public static bool                       USE_CACHE = true;
        /// <summary>
        /// Loaded scenes by id; Acquire serves hits from here, and ChangeScene walks it to hide
        /// every scene but the current one.
        /// </summary>
        private readonly Dictionary<SceneIds, SceneBase> cache   = new Dictionary<SceneIds, SceneBase>();
        /// <summary>
        /// Previous scenes with the parameters they were opened with, pushed by LoadScene and
        /// popped by GoBack.
        /// </summary>
        private readonly Stack<SceneParameters>          history = new Stack<SceneParameters>();
        /// <summary>
        /// Scenes still waiting for the preload loop, front first.
        /// </summary>
        private readonly List<SceneIds>                                  loadOrder = new List<SceneIds>();
        /// <summary>
        /// Callers waiting on the preload loop, matched by id and removed once their scene is
        /// loaded.
        /// </summary>
        private readonly List<KeyValuePair<SceneIds, Action<SceneBase>>> callbacks = new List<KeyValuePair<SceneIds, Action<SceneBase>>>();
        /// <summary>
        /// Callers waiting on an on-demand load; the list's presence for an id means a load is
        /// already running.
        /// </summary>
        private readonly Dictionary<SceneIds, List<Action<SceneBase>>>   sceneCallbacks = new Dictionary<SceneIds,List<Action<SceneBase>>>();           

        public event Action<SceneBase, SceneBase> SceneLoading;
        public event Action<SceneBase>            SceneLoaded;

        public ScreenManager()
        {
            Active = this;
        }

        private void Awake()
        {
            loadOrder.AddRange(new[]
            {
                SceneIds.Login,
                SceneIds.MainHall,
                SceneIds.GameHall,
                SceneIds.InGame,
                SceneIds.Profile,
                SceneIds.Rewards,
                SceneIds.DailyQuests,
                SceneIds.Events,
                SceneIds.FacebookInvitation,
                SceneIds.Friends,
                SceneIds.LuckyBox,
                SceneIds.Mailbox,
                SceneIds.Shop,
                SceneIds.TopPlayers
            });

            // Scenes already placed under this object need no loading, so they are cached and
            // dropped from the preload queue.
            foreach (var child in gameObject.GetChildren<SceneBase>())
            {
                CacheScene(child.SceneId, child);

                cache[child.SceneId] = child;

                loadOrder.Remove(child.SceneId);
            }
        }

        /// <summary>
        /// Queues the callback for the preload loop and moves the id to the front of loadOrder. The
        /// id is not re-queued while it is the one in flight, because the loop checks callbacks
        /// only after that load finishes.
        /// </summary>
        public void RequestLoad(SceneIds id, Action<SceneBase> callback)
        {
            callbacks.Add(new KeyValuePair<SceneIds, Action<SceneBase>>(id, callback));

            if (id != loadingSceneId)
            {            
                loadOrder.Remove(id);
                loadOrder.Insert(0, id);
            }
        }

        public void Preload()
        {
            if (PRELOAD) StartCoroutine(LoadAllScenes());
        }

        // Loading as prefab 
        private IEnumerator LoadAllPrefabs()
        {
            while (loadOrder.Count > 0)
            {
                var     id         = loadOrder[0];
                loadingSceneId = id;
                loadOrder.RemoveAt(0);
                var name = GetSceneName(id);
                var     req        = Resources.LoadAsync("scenes/" + name);
                yield return req;
                var     prefab     = (GameObject) req.asset;
                var     sceneObject = gameObject.Create(prefab, true);
                var     scene      = sceneObject.GetComponent<SceneBase>();
                HideSceneFromView(scene);

                CacheScene(id, scene);
             
                cache[id] = scene;

                // ToList takes a snapshot, so matching entries can be removed from callbacks while
                // looping.
                foreach (var m in callbacks.Where(m => m.Key == id).ToList())
                {
                    callbacks.Remove(m);
                    m.Value.Raise(scene);
                }
             }
        }
        
        // Loading as scene from the ScreeenManager scene
        private IEnumerator LoadAllScenes()
        {
            while (loadOrder.Count > 0)
            {
                var id = loadOrder[0];
                loadingSceneId = id;
                
                loadOrder.RemoveAt(0);
                
                var name = GetSceneName(id);
                
                var req  = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
                
                yield return req;
                
                // The loaded scene must hold an object tagged Scene_<id>; its first child is the
                // scene's content. The content is attached to this object before the scene is
                // unloaded.
                var sceneObject = GameObject.FindGameObjectWithTag(GetSceneTag(id)).GetFirstChild();
                
                gameObject.AddChild(sceneObject, false);
                
                SceneManager.UnloadScene(name);
                
                var scene = sceneObject.GetComponent<SceneBase>();
               
                HideSceneFromView(scene);

                CacheScene(id, scene);
             
                cache[id] = scene;

                foreach (var m in callbacks.Where(m => m.Key == id).ToList())
                {
                    callbacks.Remove(m);
                    m.Value.Raise(scene);
                }
            }
        }

        public SceneBase CurrentScene { get; set; }
        public SceneIds CurrentSceneId { get { return CurrentScene != null ? CurrentScene.SceneId : SceneIds.None; } }
        public SceneIds PrevSceneId  { get { return prevScene != null ? prevScene.SceneId : SceneIds.None; } }

        /// <summary>
        /// During a switch the outgoing scene still counts, so code tied to it keeps treating it as
        /// active until the new scene is ready.
        /// </summary>
        public bool Is(SceneIds id) { return CurrentSceneId == id || (isSwitching && PrevSceneId == id); }
        public bool Is(SceneBase scene) { return CurrentScene == scene; }
        public bool IsActive(SceneIds id) { return CurrentSceneId == id; }
        public T GetCurrentScene<T>() where T : SceneBase { return (T) CurrentScene; }

        /// <summary>
        /// A cached scene is returned at once. Otherwise, without preload, the first caller for an
        /// id starts a single load and later callers join its list. With preload on, the request
        /// goes to the front of the queue.
        /// </summary>
        public void Acquire(SceneIds id, Action<SceneBase> callback)
        {
            if (cache.ContainsKey(id))
            {
                callback.Raise(cache[id]);
            }
            else if (!PRELOAD)
            {
                if (sceneCallbacks.ContainsKey(id))
                {
                    sceneCallbacks[id].Add(callback);
                }
                else
                {
                    sceneCallbacks[id] = new List<Action<SceneBase>>();
                    sceneCallbacks[id].Add(callback);
                    StartCoroutine(AcquireFromScene(id));
                }
            }
            else
            {
                RequestLoad(id, callback);
            }
        }

        private IEnumerator AcquireFromPrefab(SceneIds id, Action<SceneBase> callback)
        {
            var name = GetSceneName(id);

            var req = Resources.LoadAsync("scenes/" + name);
            yield return req;

            var prefab      = (GameObject) req.asset;
            var sceneObject = gameObject.Create(prefab, true);
            var scene       = sceneObject.GetComponent<SceneBase>();

            CacheScene(id, scene);
            
            cache[id] = scene;

            callback.Raise(scene);
        }

        private IEnumerator AcquireFromScene(SceneIds id)
        {
            var name = GetSceneName(id);

            var req = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
            yield return req;

            var sceneObject = GameObject.FindGameObjectWithTag(GetSceneTag(id)).GetFirstChild();
            gameObject.AddChild(sceneObject, false);
            SceneManager.UnloadScene(name);

            var scene = sceneObject.GetComponent<SceneBase>();
          
            CacheScene(id, scene);

            cache[id] = scene;

            // All waiting callers get the same instance; removing the entry lets a later miss
            // start a fresh load, though the cache will now answer first.
            if (sceneCallbacks.ContainsKey(id))
            {
                foreach (Action<SceneBase> callback in sceneCallbacks[id])
                    callback.Raise(scene);
                
                sceneCallbacks.Remove(id);
            }
        }

        /// <summary>
        /// The Ready handler ends the switch and stops the timeout. It shows the scene only if it
        /// is still the current one, so a scene that finishes after the user has moved elsewhere
        /// stays hidden.
        /// </summary>
        private void CacheScene(SceneIds id, SceneBase scene)
        {
            scene.Ready += s =>
            {
                isSwitching = false;
                StopTimeoutCheck();
                if (CurrentSceneId == s.SceneId)
                    ChangeScene (scene);
            };

            if (USE_CACHE)
            {
                cache[id] = scene;
            }
        }

        private string GetSceneName(SceneIds id)
        {
            // Three ids load differently named scenes, e.g. Profile loads "ProfileNew"; others use
            // the enum name, e.g. Shop loads "Shop". The tag still uses the enum name
            // (Scene_Profile).
            switch(id)
            {
                case SceneIds.Profile: return "ProfileNew";
                case SceneIds.InGame:  return "InGameNew";
                case SceneIds.GameHall:  return "GameHallNew";
                default: return id.ToString();
            }
        }
        
         private string GetSceneTag(SceneIds id)
         {
             return ("Scene_" + id);
         }

        public void LoadScene(SceneIds id, object parameters = null, bool force = false)
        {
            // Reopening the current scene is ignored unless force is set.
            if (CurrentSceneId == id && !force) return;
        
                        
            // The outgoing scene's id and parameters are saved so GoBack can reopen it as it was.
            if (CurrentScene != null)
            {
                history.Push(new SceneParameters
                {
                    ID = CurrentScene.SceneId,
                    Parameters = CurrentScene.Parameters
                });
            }
            
            SwitchToScene(id, parameters);
        }

        private void SwitchToScene(SceneIds id, object parameters = null, Action callback = null)
        {                      
            Acquire(id, scene =>
            {
                // The order matters: CurrentScene must be replaced before Ready can fire, since
                // the Ready handler compares against it.
                SceneLoading.Raise(CurrentScene, scene);

                if (CurrentScene != null)
                {
                    CurrentScene.OnDeactivate();
                    prevScene = CurrentScene;

                    UI.StartLoading();
                }

                isSwitching            = true;
                scene.Parameters       = parameters;
                scene.ReadyCallback    = callback;
                CurrentScene           = scene;

                StartTimeoutCheck();

                // The scene is initialised off-screen and only laid out to fill the canvas once
                // Ready triggers ChangeScene.
                HideSceneFromView(scene);
                scene.Reset();
                scene.OnInit();
            });
        }

        /// <summary>
        /// Pins the scene at top-left with pivot (0,1) and full canvas size, then offsets it by one
        /// canvas width and two canvas heights. For a 640x1136 canvas that is 640 and 2272. The
        /// scene stays shown but out of view.
        /// </summary>
        private void HideSceneFromView(SceneBase scene)
        {
            var rect = scene.GetComponent<RectTransform>();

            rect.Anchors(HAnchors.Left, VAnchors.Top);
            rect.PivotX(0);
            rect.PivotY(1);
            rect.Width(rect.CanvasWidth());
            rect.Height(rect.CanvasHeight());
            rect.localScale = new Vector3(1, 1, 1);
            rect.Left((rect.CanvasWidth()));
            rect.Top((rect.CanvasHeight() * 2));
            scene.Show();
        }

        /// <summary>
        /// Stretch anchors with zero position and size delta make the scene fill its parent
        /// exactly.
        /// </summary>
        private void ShowScene(SceneBase scene)
        {
            scene.Show();
            
            var rect = scene.GetComponent<RectTransform>();
            rect.Anchors(HAnchors.Stretch, VAnchors.Stretch);
            rect.PivotX(0.5f);
            rect.PivotY(0.5f);
            rect.AnchorPos(0, 0);
            rect.sizeDelta = new Vector2(0, 0);

            UI.FinishLoading();
        }

        private void ChangeScene(SceneBase scene)
        {
            if (prevScene != null)
            {
                // Without caching, the previous scene is destroyed and forgotten, so the next
                // Acquire loads it again.
                prevScene.Uninitialize();
                
                if (!USE_CACHE)
                {
                    cache.Remove(prevScene.SceneId);
                    Destroy(prevScene.gameObject);
                }
            }
            
            SceneLoaded.Raise(scene);
            
            ShowScene(CurrentScene);
            
            // Any cached scene whose id differs from the current one is hidden.
            foreach (var otherScene in cache.Values)
            {
                if (otherScene != CurrentScene.gameObject && otherScene.SceneId != CurrentSceneId)
                {
                    otherScene.Hide();
                }
            }
            
            // The ready callback runs once and is cleared so a later Ready on the same scene does
            // not repeat it.
            if (CurrentScene.ReadyCallback != null)
            {
                CurrentScene.ReadyCallback.Raise();
                CurrentScene.ReadyCallback = null;
            }
        }

        private void StartTimeoutCheck()
        {
            // Stopping first keeps a single timeout running, so a new switch restarts the
            // 10-second window.
            StopTimeoutCheck();
            
            loadSceneTimeoutCoroutine = LoadSceneTimeout();
            
            StartCoroutine(loadSceneTimeoutCoroutine);
        }

        public void StopTimeoutCheck()
        {
            if (loadSceneTimeoutCoroutine != null)
                StopCoroutine(loadSceneTimeoutCoroutine);
        }

        /// <summary>
        /// After 10 seconds without Ready the switch is abandoned and the user is sent back to
        /// login with a message.
        /// </summary>
        private IEnumerator LoadSceneTimeout()
        {
            yield return new WaitForSeconds(10f);
            Globals.Debug.Log("LOAD SCENE TIMEDOUT.");
            isSwitching = false;
            UI.ForceLogin("Không thể đồng bộ với máy chủ. Vui lòng đăng nhập lại.");
        }       
        
        /// <summary>
        /// Only if the top of history is the requested scene is it popped and reopened with its
        /// saved parameters; the passed parameters are ignored then. Otherwise it switches without
        /// touching history. Example: history [MainHall], GoBack(MainHall, p) reopens MainHall with
        /// its stored parameters.
        /// </summary>
        public void GoBack(SceneIds id, object parameters = null, Action callback = null)
        {            
            if (history.Count == 0)
            {
                SwitchToScene(id, parameters, callback);
            }
            else
            {
                var prev = history.Peek();

                if (prev.ID == id)
                {
                    GoBack(callback);
                }
                else
                {
                    SwitchToScene(id, parameters, callback);
                }
            }
        }

        public void GoBack(string message)
        {
            // The alert is passed as the ready callback, so it appears only after the previous
            // scene is shown.
            GoBack(() => CommonDialogs.Alert(message, "Thông báo", null));
        }

        /// <summary>
        /// An empty history means there is nowhere to return to, so the application quits.
        /// </summary>
        public void GoBack(Action callback = null)
        {
            if (history.Count > 0)
            {
                var prev = history.Pop();

                SwitchToScene(prev.ID, prev.Parameters, callback);
            }
            else
            {
                Application.Quit();
            }
        }        
    }
}
