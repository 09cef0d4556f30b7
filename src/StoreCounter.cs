/*
 * Shows how many store items the player can afford now, counting items still available to buy
 * whose coin or grub price the balances cover. Counting runs on enable, except the first enable
 * unless updateOnFirstRun is set. It is skipped when neither balance has changed since the last
 * count. A zero count pushes the badge far back along z, and any other count brings it forward.
 */
using System;
using UnityEngine;

public class StoreCounter : MonoBehaviour
{
    public StorePanel storePanel;//链接后台物品内容

    public SpriteText countText;//数字显示文字组件

    public bool updateOnFirstRun;

    /// <summary>
    /// Starting at -1 differs from any non-negative balance, so the first updateCounter call always
    /// counts.
    /// </summary>
    private long lastCoinCheckValue = -1L;//金币初始值
    private long lastPremiumCheckValue = -1L;//糖果初始值
    private bool firstRun = true;

    private void OnEnable() {
        if (!this.firstRun || this.updateOnFirstRun) {//第一次可以更新数量，到时候能够显示可以购买的数量
            this.updateCounter();
        }
        if (this.firstRun) {
            this.firstRun = false;
        }
    }

    public void updateCounter() {
        if (this.lastCoinCheckValue == GameState.Instance.Coins && this.lastPremiumCheckValue == GameState.Instance.GrubCount) {//如果金币与糖果都没有变化，则不进行更新
            return;
        }
        int itemCount = this.storePanel.ScrollList.sceneItems.Length;//获取物品总数
        this.lastCoinCheckValue = GameState.Instance.Coins;
        this.lastPremiumCheckValue = GameState.Instance.GrubCount;
        int affordableCount = 0;
        for (int i = 0; i < itemCount; i++) {//逐一物品进行验证
            GameObject gameObject = this.storePanel.ScrollList.sceneItems[i];
            if (gameObject) {
                StoreItem component = gameObject.GetComponent<StoreItem>();
                if (component && this.itemIsAvailable(component)) {
                    if (component.Type == StoreItem.ItemType.PowerUp) {//如果物品分类是能力提高，就检查是否升级等级是否够买过
                        // Power-ups are priced by their saved upgrade level from MeterCosts, not
                        // by the item's Cost; a power-up saved at level 3 costs MeterCosts[3].
                        int cost = StoreItem.MeterCosts[GameState.Instance.GetInt(component.SaveKey)];
                        if (this.lastCoinCheckValue >= (long)cost && cost > 0) {
                            affordableCount++;
                        }
                    }
                    else if (this.lastCoinCheckValue >= (long)component.Cost && component.Cost > 0) {//是否可以用金币购买
                        affordableCount++;
                    }
                    else if (this.lastPremiumCheckValue >= (long)component.GrubCost && component.GrubCost > 0) {//是否可以用糖果购买
                        affordableCount++;
                    }
                }
            }
        }
        this.countText.Text = affordableCount.ToString();//文本数字显示
        Vector3 localPosition = base.gameObject.transform.localPosition;
        localPosition.z = ((affordableCount != 0) ? -0.5f : 1000f);
        base.gameObject.transform.localPosition = localPosition;
    }

    private bool itemIsAvailable(StoreItem _item) {
        // An item with the CurrentFlag save key never counts, whatever its type.
        if (_item.SaveKey == GameState.SaveKey.CurrentFlag) {
            return false;
        }
        switch (_item.Type) {
        case StoreItem.ItemType.PowerUp:
            return GameState.Instance.GetInt(_item.SaveKey) != 10;//是否能力提高全部升级了，升级等级达到十级了，就判断为exit之外是可以购买的物品
        case StoreItem.ItemType.Utility:
            return true;//是功能物品，则可以购买
        case StoreItem.ItemType.Gear:
            return !GameState.Instance.GetBool(_item.SaveKey);//是与购买的设备
        case StoreItem.ItemType.Character:
            return !GameState.Instance.GetBool(_item.SaveKey);//是否收集的角色
        case StoreItem.ItemType.Flag:
            return !GameState.Instance.GetBool(_item.SaveKey);//是否是收集的国旗
        // Item types not listed above never count.
        default:
            return false;
        }
    }
}
