/*
 * Empty abstract UnitBuff subclass that declares no members.
 */
using Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs {
    public abstract class SkipTurnBuff : UnitBuff {

    }
}
