using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using KyVuong.Player;
using UnityEngine;
using Xunit;

// The engine stand-in is one per process, as Unity is: the tests that start the client take turns
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KyVuong.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartWithNoServerShowsTheLoginScreen()
        {
            // Nothing listens on port 1: the settings download and the connection fail as they would offline
            Host.Start(Path.Combine(Path.GetTempPath(), "kv-start-" + Guid.NewGuid().ToString("N")), 1, 1);
            // Two seconds of engine time let both failures happen before the screen is read.
            Engine.RunFor(2f);

            var screen = new KyVuong.Player.Touch(TextWriter.Null).Screen();
            Assert.Contains(screen, l => l.EndsWith("LoginScene/tabs/tabLogin [button]"));
            Assert.Contains(screen, l => l.EndsWith("LoginScene/register/txtPasswordRetype [input] "));
            Assert.Contains(screen, l => l.EndsWith("LoginScene/btnLoginRegister [button] Đăng ký"));
        }

        [Fact]
        public void PreloadingTheScenesStillOpensEachOne()
        {
            // PRELOAD is static and the tests run one at a time. The finally puts it back for the
            // tests that follow.
            ScreenManager.PRELOAD = true;
            try
            {
                using (var game = new Game())
                {
                    game.Start();
                    game.Register("an", "secret1");
                    game.Click("btnAvatar");
                    Assert.True(Game.Run(() => Game.Shown(SceneIds.Profile)));
                }
            }
            finally
            {
                ScreenManager.PRELOAD = false;
            }
        }
    }
}
