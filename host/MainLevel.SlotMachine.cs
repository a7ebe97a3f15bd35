using UnityEngine;

namespace Host
{
    /// <summary>
    /// The slot machine of the ship's interior (the side menu's daily-slot button leads there): the token stack and
    /// its coin, the free coin, the reels' result, the treasure chest, the button that buys tokens, the paytable with
    /// its close and Facebook buttons and, for development servers, the paytable's cheat buttons.
    /// </summary>
    public static partial class Levels
    {
        #region Constants

        /// <summary>The slot machine's results Win1 to Win8, one cheat button each.</summary>
        private const int SlotResultCount = 8;

        #endregion

        #region Level 1

        static partial void WireSlotMachine()
        {
            GameObject slot = GameObject.Find("SlotMachine");
            SlotMachine slotMachine = slot.GetComponent<SlotMachine>();
            GameObject stacks = Child(slot, "CoinStacks", typeof(BoxCollider), typeof(CoinStacks));
            slotMachine.CoinStacks = stacks.GetComponent<CoinStacks>();
            GameObject prefabs = Child(slot, "Prefabs");
            prefabs.SetActive(false);
            stacks.GetComponent<CoinStacks>().CoinPrefab = SlotCoin(prefabs, "Coin").gameObject;
            slotMachine.FreeCoin = SlotCoin(slot, "FreeCoin");
            slotMachine.FreeCoin.gameObject.AddComponent<BoxCollider>();
            Button(slot, "TreasureChest", slot, "OpenTreasureChest");

            GameObject daily = GameObject.Find("DailySpin");
            GameObject paytableBoard = Button(daily, "Paytable", daily, "OpenPaytable");
            daily.GetComponent<DailySpin>().Paytable = paytableBoard.GetComponent<MeshRenderer>();

            // The coin-already-inserted and locked-chest messages show in the simple text popup's own text.
            GameObject gui = GameObject.Find("GUIManager");
            Child(gui.transform.Find("SimpleTextPopup").gameObject, "Text", typeof(exSpriteFont));

            // The button that buys slot tokens (GUIManager hides it until the slot machine shows it).
            Button(gui, "BuySlotTokensButton", gui, "OnClickedPurchaseTokensButton").AddComponent<GUIFader>();

            GameObject paytable = gui.transform.Find("PaytablePopup").gameObject;
            GameObject close = Button(paytable, "CloseButton", gui, "ClosePaytable");
            paytable.GetComponent<PaytablePopup>().CloseButton = close.GetComponent<UIButton>();
            Button(paytable, "FacebookButton", gui, "ConnectToFacebook");
            PaytableCheat cheat = Child(paytable, "PaytableCheat", typeof(PaytableCheat)).GetComponent<PaytableCheat>();
            cheat.CheatButtons = new System.Collections.Generic.List<GameObject>();
            for (int i = 0; i < SlotResultCount; i++)
            {
                string id = i.ToString();
                GameObject button = Child(cheat.gameObject, "CheatWin" + (i + 1), typeof(RectTransform),
                    typeof(UnityEngine.UI.Button));
                button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => cheat.SetCheatResult(id));
                cheat.CheatButtons.Add(button);
            }
        }

        /// <summary>A coin: its model plays the insert clip.</summary>
        private static Coin SlotCoin(GameObject parent, string name)
        {
            Coin coin = Child(parent, name, typeof(Coin)).GetComponent<Coin>();
            coin.Model = Child(coin.gameObject, "Model", typeof(Animation));
            return coin;
        }

        #endregion
    }
}
