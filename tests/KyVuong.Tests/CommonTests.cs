/*
 * Unit tests for client helpers that need no server: version comparison, change-password
 * validation, password strength, coin and Elo texts, and shared UI parts such as the count-down
 * timer, RectTransform position helpers, callout placement, tab bar, OptimizedLayout list and
 * swipe detection. The helpers Field, ChangePassword and Rect build the inputs. Tests that build
 * Unity objects destroy them in finally blocks so nothing carries into the next test. The timer
 * test depends on real wall-clock sleeps.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Assets.Scripts;
using Assets.Scripts.Common;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Shared.Callouts;
using Assets.Scripts.Scenes.Shared.Dialogs;
using Assets.Scripts.Scenes.Shared.Layouts;
using Assets.Scripts.Scenes.Shared.Tabs;
using Assets.Scripts.Scenes.Login;
using Assets.Scripts.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace KyVuong.Tests
{
    public class CommonTests
    {
        /// <summary>
        /// Only the sign of CompareVersion is checked, so any positive or negative size passes.
        /// "1.2.10" beats "1.2.9" although "10" sorts before "9" as text. "2.0" equals "2.0.0", so
        /// a shorter version equals one with an extra zero part.
        /// </summary>
        [Theory]
        [InlineData("1.2.10", "1.2.9", 1)]
        [InlineData("1.2", "1.10.0", -1)]
        [InlineData("2.0", "2.0.0", 0)]
        public void CompareVersionComparesPartsAsNumbers(string a, string b, int expected)
        {
            Assert.Equal(expected, Math.Sign(Versions.CompareVersion(a, b)));
        }

        /// <summary>
        /// Builds an InputField on a new, unparented GameObject with its text already set.
        /// </summary>
        static InputField Field(string text)
        {
            var field = new GameObject().AddComponent<InputField>();
            field.text = text;
            return field;
        }

        /// <summary>
        /// Wires three fields into a PersonalProfileDialog.ChangePassword form so Validate and
        /// Error can be checked without opening the dialog.
        /// </summary>
        static PersonalProfileDialog.ChangePassword ChangePassword(string oldPassword, string newPassword, string retype)
        {
            return new PersonalProfileDialog.ChangePassword
            {
                txtOldPassword = Field(oldPassword),
                txtNewPassword = Field(newPassword),
                txtRePassword = Field(retype)
            };
        }

        [Fact]
        public void RequiredFieldGivesTheFirstError()
        {
            // With every field empty, Validate fails and Error points at the old-password field,
            // which is the first of the three.
            var form = ChangePassword("", "", "");
            Assert.False(form.Validate());
            Assert.Same(form.txtOldPassword, form.Error.Target);
            Assert.Equal("Bạn chưa nhập mật khẩu hiện tại.", form.Error.Message);
        }

        [Fact]
        public void PatternRejectsAShortPassword()
        {
            // The old password is filled in, so the required check passes. "abc" has three
            // characters and fails the pattern, so the error moves to the new-password field.
            var form = ChangePassword("old-secret", "abc", "abc");
            Assert.False(form.Validate());
            Assert.Same(form.txtNewPassword, form.Error.Target);
            Assert.Equal("Mật khẩu chỉ được chứa các kí tự a-z, A-Z, 0-9 hoặc _ và có độ dài từ 6 đến 20 kí tự.", form.Error.Message);
        }

        [Fact]
        public void ValidFormHasNoError()
        {
            // The new password and its retype match, and it uses only letters, digits and an
            // underscore. A passing Validate leaves Error null.
            var form = ChangePassword("old-secret", "new_secret1", "new_secret1");
            Assert.True(form.Validate());
            Assert.Null(form.Error);
        }

        /// <summary>
        /// Empty gives Blank and "abc" gives VeryWeak. "Abcdefgh12" has ten characters with upper
        /// case, lower case and digits, which reaches Strong.
        /// </summary>
        [Theory]
        [InlineData("", PasswordScore.Blank)]
        [InlineData("abc", PasswordScore.VeryWeak)]
        [InlineData("Abcdefgh12", PasswordScore.Strong)]
        public void PasswordScoreCountsLengthDigitsAndCase(string password, PasswordScore score)
        {
            Assert.Equal(score, PasswordAdvisor.CheckStrength(password));
        }

        /// <summary>
        /// 95000 keeps every digit, grouped by dots. 150000 shortens to "150K". 2500000 shortens to
        /// "2,5M", which has a comma as its decimal mark.
        /// </summary>
        [Theory]
        [InlineData(95000, "95.000")]
        [InlineData(150000, "150K")]
        [InlineData(2500000, "2,5M")]
        public void CoinTextShortensLargeAmounts(int coins, string text)
        {
            Assert.Equal(text, coins.ToCoinString());
        }

        [Fact]
        public void FullCoinTextKeepsEveryDigit()
        {
            // Unlike the K and M forms from ToCoinString, the full form keeps all seven digits,
            // grouped by dots.
            Assert.Equal("1.500.000", 1500000.ToFullCoinString());
        }

        [Fact]
        public void EloTextsNameTheRank()
        {
            // FullElo adds a label and a dot separator to 1650. EloRank gives the rank's long name
            // by default and its short form when its second argument is false.
            Assert.Equal("Elo: 1.650", Globals.Formats.FullElo(1650));
            Assert.Equal("Chuyên nghiệp", Globals.Formats.EloRank(1650));
            Assert.Equal("CN", Globals.Formats.EloRank(1650, false));
        }

        // ---- shared UI parts: the count-down timer, the rect helpers, the callout, tabs, the optimized list, swipes ----

        [Fact]
        public void ACountDownTimerCountsFromWhenItIsSetAndRestarted()
        {
            int timeouts = 0;
            // The target is null and the tick callback does nothing. Only the timeout callback
            // matters here, and it counts how often it fires.
            var timer = new CountDownTimer<object>(null, (target, remain, total) => { }, () => timeouts++);

            // Passing true starts the timer running. An Update right after setting 60 seconds must
            // not time out.
            timer.SetTime(TimeSpan.FromSeconds(60), true);
            timer.Update();
            Assert.Equal(0, timeouts);

            // paused it keeps what was left; running it counts down
            timer.Pause();
            // While paused, GetRemain stays the same across 50 ms. After Resume it drops below
            // that frozen value.
            var paused = timer.GetRemain();
            Thread.Sleep(50);
            Assert.Equal(paused, timer.GetRemain());
            timer.Resume();
            Thread.Sleep(50);
            Assert.True(timer.GetRemain() < paused);

            // timed out, restarted while running, it counts its whole time again and times out again
            timer.SetTime(TimeSpan.FromMilliseconds(100), true);
            Thread.Sleep(300);
            timer.Update();
            Assert.Equal(1, timeouts);
            // Restart gives the timer its whole 100 ms again after it has timed out. Remaining
            // time is positive again, and a second timeout follows.
            timer.Restart();
            Assert.True(timer.GetRemain() > TimeSpan.Zero);
            Thread.Sleep(300);
            timer.Update();
            Assert.Equal(2, timeouts);

            // Setting a time after a timeout arms the timer again, so a third timeout is counted.
            timer.SetTime(TimeSpan.FromMilliseconds(100), true);
            Thread.Sleep(300);
            timer.Update();
            Assert.Equal(3, timeouts);
        }

        /// <summary>
        /// Makes a named rect of the given size under the parent. Passing false to SetParent keeps
        /// its local values instead of its world position.
        /// </summary>
        static RectTransform Rect(string name, Transform parent, float width, float height)
        {
            var rect = (RectTransform)new GameObject(name).transform;
            rect.SetParent(parent, false);
            rect.sizeDelta = new Vector2(width, height);
            return rect;
        }

        [Fact]
        public void RectEdgesAndPivotReadAsTheyAreSet()
        {
            // Destroying this 400x300 parent in finally also removes every rect made under it.
            var parent = Rect("parent", null, 400, 300);
            try
            {
                // a popup's top right corner at its target's bottom right one, as a menu opens
                var target = Rect("target", parent, 100, 40);
                var popup = Rect("popup", parent, 80, 60);
                // Right edges line up: target.Left + 100 equals popup.Left + 80. The popup's Top
                // equals the target's Top + 40, its bottom edge, so Top() grows downward.
                popup.Pos(Anchors.TopRight, Anchors.BottomRight, target);
                Assert.Equal(target.Left() + 100, popup.Left() + 80);
                Assert.Equal(target.Top() + 40, popup.Top());

                // the pivot of a rect stretched from 20 above the bottom to 50 below the top, at its top edge
                var stretched = Rect("stretched", parent, 100, 0);
                stretched.pivot = new Vector2(0.5f, 1f);
                stretched.VAnchor(VAnchors.Stretch);
                stretched.offsetMin = new Vector2(stretched.offsetMin.x, 20);
                stretched.offsetMax = new Vector2(stretched.offsetMax.x, -50);
                Assert.Equal(250f, stretched.PivotPosY());
                stretched.PivotPosY(200);
                Assert.Equal(100f, stretched.Top());
                Assert.Equal(200f, stretched.PivotPosY());
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(parent.gameObject);
            }
        }

        [Fact]
        public void ACalloutCentredOnItsTargetOrAboveOrBelowIt()
        {
            // The canvas is 640x1136 and is destroyed in finally along with the callout and button
            // under it.
            var canvas = Rect("canvas", null, 640, 1136);
            try
            {
                var callout = new GameObject("callout").AddComponent<Callout>();
                callout.transform.SetParent(canvas, false);
                var button = Rect("button", canvas, 200, 40);
                var rt = callout.GetComponent<RectTransform>();

                // on a button at the top of the screen it runs past the top, as it would flipped
                button.TopLeft(0, 100);
                callout.Show(new CalloutOptions { Target = button, Message = "Đã lưu.", Alignment = CalloutAlignments.MiddleCenter, Duration = 0 });
                Assert.Equal(20f, rt.Middle());
                Assert.Equal(200f, rt.Center());

                // centred below or above its target, it turns about its middle
                button.TopLeft(500, 100);
                // TopCenter sets a bottom-centre pivot (0.5, 0) and BottomCenter sets a top-centre
                // pivot (0.5, 1), so the callout turns about its horizontal middle.
                callout.Show(new CalloutOptions { Target = button, Message = "Đã lưu.", Alignment = CalloutAlignments.TopCenter, Duration = 0 });
                Assert.Equal(new Vector2(0.5f, 0f), rt.pivot);
                callout.Show(new CalloutOptions { Target = button, Message = "Đã lưu.", Alignment = CalloutAlignments.BottomCenter, Duration = 0 });
                Assert.Equal(new Vector2(0.5f, 1f), rt.pivot);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(canvas.gameObject);
            }
        }

        [Fact]
        public void NoTabHidesEveryPanel()
        {
            // InitTab(0) shows the first panel and NoTab hides both. The tabs and panels are
            // separate root objects, so finally destroys each one on its own.
            var bar = new GameObject("tabs").AddComponent<TabBase>();
            try
            {
                bar.tabs = new[] { new GameObject("tab1").AddComponent<Button>(), new GameObject("tab2").AddComponent<Button>() };
                bar.panels = new[] { new GameObject("panel1"), new GameObject("panel2") };
                bar.InitTab(0);
                Assert.True(bar.panels[0].activeSelf);
                bar.NoTab();
                Assert.False(bar.panels[0].activeSelf);
                Assert.False(bar.panels[1].activeSelf);
            }
            finally
            {
                foreach (var tab in bar.tabs) UnityEngine.Object.DestroyImmediate(tab.gameObject);
                foreach (var panel in bar.panels) UnityEngine.Object.DestroyImmediate(panel);
                UnityEngine.Object.DestroyImmediate(bar.gameObject);
            }
        }

        [Fact]
        public void AListOfOneItemShowsItWhenScrolled()
        {
            var scroll = new GameObject("list").AddComponent<ScrollRect>();
            try
            {
                var tile = Rect("tile", scroll.content, 100, 50);
                var bound = new List<int>();
                // One tile is in the pool and countFunc gives a single item. posFunc places items
                // 50 apart and indexFunc always maps to index 0.
                new OptimizedLayout().Init(scroll, new List<RectTransform> { tile }, (item, index) => bound.Add(index),
                    countFunc: () => 1, sizeFunc: () => 6, posFunc: index => new Vector2(0, index * 50), indexFunc: y => 0);
                scroll.normalizedPosition = new Vector2(0f, 0.5f);
                // The bound list holds index 0 exactly once, so across Init and the scroll the one
                // item is bound a single time.
                Assert.Equal(new[] { 0 }, bound);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(scroll.gameObject);
            }
        }

        [Fact]
        public void AnUpwardSwipeThatDriftsSidewaysIsUp()
        {
            var swiper = new GameObject("swiper").AddComponent<SwipeDetector>();
            try
            {
                var swiped = new List<SwipeDirection>();
                swiper.Swiped += direction => swiped.Add(direction);
                // The drag goes from (100, 900) to (120, 1000): 100 up and 20 across. The vertical
                // movement dominates, so exactly one Up swipe is raised.
                swiper.OnBeginDrag(new PointerEventData(EventSystem.current) { position = new Vector2(100, 900) });
                swiper.OnDrag(new PointerEventData(EventSystem.current) { delta = new Vector2(20, 100) });
                swiper.OnEndDrag(new PointerEventData(EventSystem.current) { position = new Vector2(120, 1000), pointerDrag = swiper.gameObject });
                Assert.Equal(new[] { SwipeDirection.Up }, swiped);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(swiper.gameObject);
            }
        }
    }
}
