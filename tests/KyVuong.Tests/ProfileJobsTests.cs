using System;
using System.IO;
using Assets.Scripts;
using Assets.Scripts.API.Enums;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using KyVuong.GameServer;
using Xunit;

namespace KyVuong.Tests
{
    /// <summary>
    /// The Profile scene's jobs, from the client against the game server stand-in.
    /// </summary>
    public class ProfileJobsTests
    {
        [Fact]
        public void OwnProfileShowsTheRecordOfPlayAndATrophyOpensItsDialog()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                lock (game.Server.Lock)
                {
                    game.Server.State.Find("an").EloCoTuong = 1200;
                    // The four Cờ Tướng results give two wins for "an", one loss and one draw. The
                    // draw names "an" as Loser yet is counted only as a draw. The Cờ Úp win is
                    // left out of this game's counts.
                    game.Server.State.Results.AddRange(new[]
                    {
                        new Result { Game = GameIds.CoTuong, Winner = "an", Loser = "binh", BetMoney = 200000, Date = DateTime.Now.AddHours(-3) },
                        new Result { Game = GameIds.CoTuong, Winner = "an", Loser = "binh", BetMoney = 500, Date = DateTime.Now.AddHours(-2) },
                        new Result { Game = GameIds.CoTuong, Winner = "binh", Loser = "an", BetMoney = 500, Date = DateTime.Now.AddHours(-1) },
                        new Result { Game = GameIds.CoTuong, Winner = "binh", Loser = "an", Draw = true, Date = DateTime.Now },
                        new Result { Game = GameIds.CoUp, Winner = "an", Loser = "binh", BetMoney = 500, Date = DateTime.Now }
                    });
                }

                OpenProfile(game);
                game.Click("tabAchievements");
                Assert.True(game.WaitFor("achievements/lblGame Cờ Tướng"));
                // Dots group thousands, so an Elo of 1200 shows as 1.200.
                Assert.True(game.Shows("achievements/lblElo 1.200"));
                Assert.True(game.Shows("achievements/lblWinCount 2"));
                Assert.True(game.Shows("achievements/lblLoseCount 1"));
                Assert.True(game.Shows("achievements/lblDrawCount 1"));

                // the first trophy: the wins of big bets
                game.Click("btnTrophy");
                Assert.True(game.WaitFor("prefabTrophyDialog(Clone)/lblNextLevel Để đạt được cấp độ tiếp theo, cần thắng thêm <color=#FFE54CFF>4</color> ván."));
            }
        }

        [Fact]
        public void PersonalInfoIsSavedTheChosenAvatarShowsInTheMainHallAndAWandShowsItsTimeLeft()
        {
            using (var game = new Game())
            {
                game.Start();
                game.Register("an", "secret1");
                var an = game.Account("an");
                lock (game.Server.Lock)
                {
                    // Items map keys to expiry times; the wand shown below is the one with two
                    // days and two hours left.
                    an.Items[5] = DateTime.Now.AddDays(3);
                    an.Items[9] = DateTime.Now.AddDays(2).AddHours(2);
                }

                OpenProfile(game);
                game.Click("btnEdit");
                game.Type("fldFullName/edit", "Nguyễn Văn An");
                game.Click("chkMale");
                // Dates are typed as day/month/year; the year-month-day form later in this test is
                // refused.
                game.Type("fldBirthDate/edit", "20/05/1990");
                game.Click("btnSave");
                Assert.True(game.WaitFor("info/fldGender/value Nam"));
                Assert.Equal("Nguyễn Văn An", an.FullName);
                Assert.Equal(Genders.Male, an.Gender);
                Assert.Equal(new DateTime(1990, 5, 20), an.BirthDate);

                // the wand's detail; then the fourth avatar, after the three free ones, is the one bought
                game.Click("lstWands/layout/prefabItem(Clone)");
                // Two days and two hours show as whole days only.
                Assert.True(game.WaitFor("dialog-item-detail(Clone)/lblExpire Hạn dùng: 2 ngày"));
                game.Click("dialog-item-detail(Clone)/btnClose");
                game.Click("lstAvatars/layout/prefabItem(Clone)#4");
                Assert.True(game.WaitFor("dialog-item-detail(Clone)/lblName Mỹ nhân"));
                game.Click("btnChangeAvatar");
                // The new avatar is 5, the same key as the item set to expire in three days.
                Assert.True(Game.Run(() => an.Avatar == 5));

                // a birth date in another form is refused: the stored one stays
                game.Click("btnEdit");
                game.Type("fldBirthDate/edit", "1990-05-20");
                game.Click("btnSave");
                Assert.True(game.WaitFor("Ngày sinh không hợp lệ."));
                // A refused save leaves the server's birth date unchanged.
                Assert.Equal(new DateTime(1990, 5, 20), an.BirthDate);

                game.Click("ProfileController/btnBack");
                Assert.True(Game.Run(() => Game.Shown(SceneIds.MainHall)));
                // The main hall's user carries the new avatar id too.
                Assert.Equal(5, Globals.App.User.AvatarId);
            }
        }

        [Fact]
        public void TheSettingsPageNamesTheTrophies()
        {
            // Before start, the callback inserts a trophiesinfo entry ahead of the port key in
            // settings.json. The C# escapes turn into \" in the file, so the value is a JSON
            // string that holds an array of one trophy with id 0, a name and a description.
            using (var game = new Game(dir => File.WriteAllText(Path.Combine(dir, "settings.json"), File.ReadAllText(Path.Combine(dir, "settings.json"))
                .Replace("\"port\"", "\"trophiesinfo\": \"[{\\\"id\\\":0,\\\"name\\\":\\\"Đại phú\\\",\\\"desc\\\":\\\"Thắng những ván cược lớn.\\\"}]\", \"port\""))))
            {
                game.Start();
                game.Register("an", "secret1");
                OpenProfile(game);
                game.Click("tabAchievements");
                game.Click("btnTrophy");
                Assert.True(game.WaitFor("prefabTrophyDialog(Clone)/lblTitle Đại phú"));
                Assert.True(game.Shows("prefabTrophyDialog(Clone)/lblDescription Thắng những ván cược lớn."));
            }
        }

        /// <summary>
        /// Opens one's profile from the main hall's avatar and waits until it has loaded.
        /// </summary>
        static void OpenProfile(Game game)
        {
            game.Click("btnAvatar");
            Assert.True(Game.Run(() => Game.Shown(SceneIds.Profile)));
        }
    }
}
