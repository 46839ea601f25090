/*
 * Plays short animations with sound for game start, check and checkmate. Each is a coroutine built
 * by Play, so callers must run it with StartCoroutine. Play shows the animator, waits out its
 * current state, hides it and raises the optional callback. Reset stops and hides all three
 * animators.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Effects;
using Assets.Scripts.Unity;
using UnityEngine;

namespace Assets.Scripts.Scenes.InGameNew
{
    public class GameCutScenes : MonoBehaviour
    {
        public GameState GameState { get; set; }
        
        public Animator stateGameStarted;
        public Animator stateCheck;
        public Animator stateCheckmate;

        private enum Scenes
        {
            GameStart = 1,
            ResultWinning = 2,
            ResultLosing = 3,
            ResultDraw = 4,
        }

        public IEnumerator Play(AudioClip clip, Animator animation, Action callback = null)
        {
            Globals.Audio.Play(clip);
            animation.Show();
            // Waits until the end of the frame after showing, so the animator has been updated
            // once before its state length is read.
            yield return new WaitForEndOfFrame();
            // Waits for one pass of the current state on layer 0, in seconds.
            yield return new WaitForSeconds(animation.GetCurrentAnimatorStateInfo(0).length);
            animation.Hide();
            this.Raise(callback);
        }

        public IEnumerator StartGameCoroutine(Action callback)
        {
            return Play(Globals.Resource.sounds.gameStart, stateGameStarted, callback);
        }

        public IEnumerator CheckCoroutine(TablePlayer player)
        {
            return Play(Globals.Resource.sounds.check, stateCheck);
        }

        public IEnumerator CheckmateCoroutine(TablePlayer player)
        {
            return Play(Globals.Resource.sounds.checkmate, stateCheckmate);
        }

        public void Reset()
        {
            stateGameStarted.StopPlayback();
            stateGameStarted.Hide();

            stateCheck.StopPlayback();
            stateCheck.Hide();

            stateCheckmate.StopPlayback();
            stateCheckmate.Hide();
        }
    }
}
