/*
 * Holds one reward list entry: its type, icon, title and description.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Scenes.Rewards
{
    public class RewardData
    {
        public RewardListItemType Type;
        public Sprite Icon;
        public string Title;
        public string Description;
    }
}
