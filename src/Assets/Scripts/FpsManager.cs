/*
 * Keeps the target frame rate at 30 except while something needs 60. Components registered through
 * HighPerformance hold 60 until they unregister, are destroyed or are disabled, and DoSmooth holds
 * 60 for a countdown of frames. Update prunes the registrations at most every half second and
 * counts down the smoothing frames, calling Reset when either runs out. Reset lowers the rate only
 * while no component is registered.
 */
using Assets.Scripts.Scenes;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts {
    public class FpsManager : MonoBehaviour {

        private const int highRate = 60;
        private const int lowRate = 30;

        private List<MonoBehaviour> forceList;
        private float forceListLastCheck;

        private bool lowingFps = false;
        private int lerpCount;

        public bool DebugDisplaying = false;
        private float deltaTime;

        private void Awake() {
            // vSync is turned off so that targetFrameRate takes effect.
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = lowRate;
            forceList = new List<MonoBehaviour>();
        }


        private void Update() {

            if (DebugDisplaying) {
                // Moving average: each frame moves the stored delta 10% toward the current one,
                // steadying the debug readout.
                this.deltaTime += (Time.deltaTime - this.deltaTime) * 0.1f;
            }

            if (Input.touchCount > 0) {
                if (Input.GetTouch(0).phase == TouchPhase.Began) {
                    UI.ClearCallouts();
                }
            }

            // The half-second throttle avoids scanning every frame; iterating backwards keeps
            // indexes valid while removing.
            if (forceList.Count > 0 && Time.time - forceListLastCheck > 0.5f) {
                forceListLastCheck = Time.time;
                for (int i = forceList.Count - 1; i >= 0; i--) {
                    if (forceList[i] == null || !forceList[i].isActiveAndEnabled) {
                        forceList.RemoveAt(i);
                    }
                }
                if (forceList.Count == 0) {
                    Reset();
                }
            }

            // Counts down one per Update call, so the smoothing length is measured in frames
            // rather than seconds.
            if (lowingFps) {
                if (lerpCount > 0) {
                    lerpCount--;
                }
                if (lerpCount <= 0) {
                    Reset();
                }
            }
        }

        public void HighPerformance(MonoBehaviour component)
        {
            Application.targetFrameRate = highRate;
            if (!forceList.Contains(component))
            {
                forceList.Add(component);
            }
            // Stops the smoothing countdown; Reset would not lower the rate anyway while the list
            // is non-empty.
            lowingFps = false;
        }

        public void LowPerformance(MonoBehaviour component) {

            if (forceList.Contains(component))
            {
                forceList.Remove(component);
            }
            if (forceList.Count == 0)
            {
                Reset();
            }
            
        }

        public void DoSmooth(float period = 0) {
            Application.targetFrameRate = highRate;
            // The period in seconds is converted at 60 frames per second, so 0.5 gives 30 frames,
            // and 0 gives 60 frames.
            var smoothFrames = period == 0 ? highRate : (int)(60f * period);
            // A longer countdown already running is never shortened.
            if (lerpCount < smoothFrames) {
                lerpCount = smoothFrames;
            }
            lowingFps = true;
        }

        public void Reset() {
            if (forceList.Count == 0)
            {
                Application.targetFrameRate = lowRate;
                lerpCount = 0;
                lowingFps = true;
            }
        }


        private void OnGUI() {

            if (DebugDisplaying) {

                int w = Screen.width, h = Screen.height;

                GUIStyle style = new GUIStyle();

                Rect rect = new Rect(0, 0, w, h * 2 / 100);
                style.alignment = TextAnchor.UpperLeft;
                style.fontSize = h * 2 / 100;
                style.normal.textColor = Color.white;
                float msec = this.deltaTime * 1000.0f;
                float fps = 1.0f / this.deltaTime;
                string text = string.Format("FPS set:{2}|Force:{3}|Lerp:{4}|Doing:{5}|Now: {0:0.0} ms ({1:0.} fps)", msec, fps, Application.targetFrameRate, forceList.Count, lerpCount, lowingFps);
                GUI.Box(rect, text, style);
            }
        }

    }
}
