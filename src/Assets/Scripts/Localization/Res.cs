/*
 * Maps the game's enum values to Vietnamese display strings. Text(Enum) checks the runtime type of
 * the boxed value against each known enum in turn, then switches on the value. Text(EloRanks,
 * bool) chooses between a full title and a short abbreviation for each rank. Both fall back to the
 * enum member's name when no case matches, so an unlisted member shows as its identifier rather
 * than throwing.
 */
using System;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.Logics;

namespace Assets.Scripts.Localization
{
    /// <summary>
    /// The Vietnamese display text of the game's enum values.
    /// </summary>
    public static class Res
    {
        /// <summary>
        /// The display text of a GameIds, GameModes, CoUpRules, TelecomProviders or TrophyLevels value;
        /// the value's name for any other enum.
        /// </summary>
        public static string Text(Enum value)
        {
            // The type checks are independent. A value of a known enum that matches none of its
            // cases, such as an unnamed numeric value, skips its block and reaches the ToString
            // fallback.
            if (value is GameIds)
            {
                switch ((GameIds)value)
                {
                    case GameIds.CoTuong: return "Cờ Tướng";
                    case GameIds.CoUp: return "Cờ Úp";
                }
            }

            if (value is GameModes)
            {
                switch ((GameModes)value)
                {
                    case GameModes.Fast: return "Nhanh";
                    case GameModes.Slow: return "Chậm";
                }
            }

            if (value is CoUpRules)
            {
                switch ((CoUpRules)value)
                {
                    case CoUpRules.CoLat: return "Có lật";
                    case CoUpRules.KhongLat: return "Không lật";
                }
            }

            if (value is TelecomProviders)
            {
                switch ((TelecomProviders)value)
                {
                    case TelecomProviders.VietTel: return "Viettel";
                    case TelecomProviders.Mobifone: return "Mobifone";
                    case TelecomProviders.VinaPhone: return "Vinaphone";
                }
            }

            // TrophyLevels is nested in AchievementLogics, so the check uses the qualified type.
            // None has its own display text and does not fall back to its name.
            if (value is AchievementLogics.TrophyLevels)
            {
                switch ((AchievementLogics.TrophyLevels)value)
                {
                    case AchievementLogics.TrophyLevels.None: return "Chưa có";
                    case AchievementLogics.TrophyLevels.Beginner: return "Tập sự";
                    case AchievementLogics.TrophyLevels.Amateur: return "Nghiệp dư";
                    case AchievementLogics.TrophyLevels.Professional: return "Chuyên nghiệp";
                    case AchievementLogics.TrophyLevels.Expert: return "Chuyên gia";
                    case AchievementLogics.TrophyLevels.Super: return "Siêu sao";
                }
            }

            return value.ToString();
        }

        /// <summary>
        /// The title of an Elo rank; the short form (e.g. KT for Kiện tướng) when not full.
        /// </summary>
        public static string Text(EloLogics.EloRanks rank, bool full)
        {
            // Each short form is the initials of the full title; for example, Master gives KT. The
            // default case returns the member name whatever full is.
            switch (rank)
            {
                case EloLogics.EloRanks.Beginner: return full ? "Tập sự" : "TS";
                case EloLogics.EloRanks.Amateur: return full ? "Nghiệp dư" : "ND";
                case EloLogics.EloRanks.Pro: return full ? "Chuyên nghiệp" : "CN";
                case EloLogics.EloRanks.Master: return full ? "Kiện tướng" : "KT";
                case EloLogics.EloRanks.GrandMaster: return full ? "Đại kiện tướng" : "ĐKT";
                default: return rank.ToString();
            }
        }
    }
}
