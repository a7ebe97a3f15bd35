/*
 * Lets a development build force the slot machine's expected result from a numeric paytable item
 * id, or set it back to None. Start removes this component unless the client reports development
 * mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class PaytableCheat : MonoBehaviour 
{
    public List<GameObject> CheatButtons;

    protected void Start()
    {
        if (!JellySingletonHolder<ICKMClient, CKMClient>.Instance.IsDevelopment)
        {
            Destroy(this);
        }
    }

    public void SetCheatResult(string paytableItemId)
    {
        int resultTypeVal;
        // A non-numeric id throws and sets nothing.
        if (!int.TryParse(paytableItemId, out resultTypeVal))
        {
            throw new System.Exception("Invalid SlotMachine cheat ID: " + paytableItemId);
        }
        
        JellySingletonHolder<SlotMachine, SlotMachine>.Instance.ExpectedResult = (SlotMachineResultType)resultTypeVal;
    }

    public void ResetCheatResult()
    {
        JellySingletonHolder<SlotMachine, SlotMachine>.Instance.ExpectedResult = SlotMachineResultType.None;
    }
}
