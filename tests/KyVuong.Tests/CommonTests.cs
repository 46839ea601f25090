using System;
using Assets.Scripts;
using Assets.Scripts.Common;
using Assets.Scripts.Common.Extensions;
using Assets.Scripts.Scenes.Shared.Dialogs;
using Assets.Scripts.Scenes.Login;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace KyVuong.Tests
{
    public class CommonTests
    {
        [Theory]
        [InlineData("1.2.10", "1.2.9", 1)]
        [InlineData("1.2", "1.10.0", -1)]
        [InlineData("2.0", "2.0.0", 0)]
        public void CompareVersionComparesPartsAsNumbers(string a, string b, int expected)
        {
            Assert.Equal(expected, Math.Sign(Versions.CompareVersion(a, b)));
        }

        static InputField Field(string text)
        {
            var field = new GameObject().AddComponent<InputField>();
            field.text = text;
            return field;
        }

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
            var form = ChangePassword("", "", "");
            Assert.False(form.Validate());
            Assert.Same(form.txtOldPassword, form.Error.Target);
            Assert.Equal("Bạn chưa nhập mật khẩu hiện tại.", form.Error.Message);
        }

        [Fact]
        public void PatternRejectsAShortPassword()
        {
            var form = ChangePassword("old-secret", "abc", "abc");
            Assert.False(form.Validate());
            Assert.Same(form.txtNewPassword, form.Error.Target);
            Assert.Equal("Mật khẩu chỉ được chứa các kí tự a-z, A-Z, 0-9 hoặc _ và có độ dài từ 6 đến 20 kí tự.", form.Error.Message);
        }

        [Fact]
        public void ValidFormHasNoError()
        {
            var form = ChangePassword("old-secret", "new_secret1", "new_secret1");
            Assert.True(form.Validate());
            Assert.Null(form.Error);
        }

        [Theory]
        [InlineData("", PasswordScore.Blank)]
        [InlineData("abc", PasswordScore.VeryWeak)]
        [InlineData("Abcdefgh12", PasswordScore.Strong)]
        public void PasswordScoreCountsLengthDigitsAndCase(string password, PasswordScore score)
        {
            Assert.Equal(score, PasswordAdvisor.CheckStrength(password));
        }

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
            Assert.Equal("1.500.000", 1500000.ToFullCoinString());
        }

        [Fact]
        public void EloTextsNameTheRank()
        {
            Assert.Equal("Elo: 1.650", Globals.Formats.FullElo(1650));
            Assert.Equal("Chuyên nghiệp", Globals.Formats.EloRank(1650));
            Assert.Equal("CN", Globals.Formats.EloRank(1650, false));
        }
    }
}
