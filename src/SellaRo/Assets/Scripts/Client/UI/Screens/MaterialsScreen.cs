/*
 * Shows a popup with the user's mythril count and the five element shard counts, along with a
 * close button that removes the screen from the ScreenStack. The counts are read once in Start
 * from ClientUserDataManager's inventory data. Nothing here updates them afterward unless a caller
 * invokes SetInventoryData again.
 */
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.GamePlay;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.SceneManagement;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Common.Hero;
using TMPro;
using UnityEngine.UI;
using Assets.Scripts.Client.Common.User;
using Scripts.Client.GamePlay.Hero;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
   public class MaterialsScreen : ScreenLogic
   {


      public Button ButtonClose;

      public TMP_Text MythrilCount;

      public TMP_Text ShardGoldCount;

      public TMP_Text ShardWoodCount;

      public TMP_Text ShardWaterCount;

      public TMP_Text ShardFireCount;

      public TMP_Text ShardEarthCount;

      #region Private members.
      void Start()
      {
         SetInventoryData(ClientUserDataManager.Instance.UserData.InventoryData);

         ButtonClose.onClick.AddListener(() =>
         {
            // Removing the screen from the stack is the only way this code closes it.
            ScreenStack.Instance.RemoveScreen(this);
         });
      }

      /// <summary>
      /// Each field is written straight to its own text, with no formatting or limits applied.
      /// </summary>
      public void SetInventoryData(UserInventoryData data)
      {
         MythrilCount.text = data.Mythril.ToString();
         ShardGoldCount.text = data.ElementShardGold.ToString();
         ShardWoodCount.text = data.ElementShardWood.ToString();
         ShardWaterCount.text = data.ElementShardWater.ToString();
         ShardFireCount.text = data.ElementShardFire.ToString();
         ShardEarthCount.text = data.ElementShardEarth.ToString();
      }
      #endregion Private members.
   }

}
