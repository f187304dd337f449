/*
 * Inventory button for one pipe type. It shows the remaining count as at least two digits. A press
 * with pipes left asks PipeFactory to spawn one and decrements the count; PipeFactory calls Add
 * when a pipe is discarded.
 */
using UnityEngine;
using UnityEngine.UI;

public class PipeButton : MonoBehaviour {
    [SerializeField]
    private PipeTypeEnum pipeType;

    [SerializeField]
    private Text amountText;
    private int amount;

    // Start is called before the first frame update
    void Start() {
    }

    public void SetUp(int amount) {
        this.amount = amount;
        UpdateAmount();
    }

    /// <summary>
    /// Pads single digits, e.g. 7 shows 07 and 12 shows 12.
    /// </summary>
    private void UpdateAmount() {
        if(amount < 10) {
            amountText.text = "0" + amount;
        }
        else {
            amountText.text = amount + "";
        }
    }

    public void Take() {
        amount--;
        UpdateAmount();
    }

    public void Add() {
        amount++;
        UpdateAmount();
    }

    public void OnPointerDown() {
        if(amount != 0) {
            PipeFactory.Instance.OnSelect(pipeType);
            Take();
        }
    }

    private void OnPointerUp() {
    }
}
