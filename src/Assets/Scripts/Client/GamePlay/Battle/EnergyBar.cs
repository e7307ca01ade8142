/*
 * Plain data holder pairing a gem element with two integer fields, Value and CurrentValue.
 */
using static Common.Assets.Scripts.Common.GlobalCommon;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Client.GamePlay.Battle
{
    public class EnergyBar
    {
        public GemElement Element;
        public int Value;
        public int CurrentValue;
    }

}
