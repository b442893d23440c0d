/*
 * Shows a speech bubble for the shop item that was clicked last, and buys it. DisplayDescription
 * records the item and scales the bubble up from zero. It then fills in the name and price and
 * types out the description one character at a time. Buy takes the price from the party's gold,
 * adds the item and destroys its shop object, then hides the bubble.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShopDescription : MonoBehaviour
{
    public static ShopDescription instance;

	public Text nameText;
    public Text description;
    public Text value;
    public Button buy;
    public Equipment currentEquip;
    public ShopItem currentItem;

    public float letterInterval = 0.05f;

    Vector3 origScale;
    bool selecting;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        origScale = transform.localScale;
        transform.localScale = Vector3.zero;
    }

    public void HideSpeechBubble()
    {
        // ItemClicked holds selecting for the frame in which a bubble opens, so a hide request
        // during that frame is ignored.
        if (selecting) return;
        transform.DOScale(0, 0.2f);
    }

    public void DisplayDescription(ShopItem item, Equipment equipment)
    {
        StartCoroutine(ItemClicked());
        currentEquip = equipment;
        currentItem = item;
        nameText.text = "";
        value.text = "";
        description.text = "";
        transform.localScale = Vector3.zero;
        transform.DOScale(1f, 0.33f).SetEase(Ease.OutBack, 2).OnComplete(() => {
            // The moniker is shown when one is set; otherwise the equipment's name is shown.
            if (string.IsNullOrEmpty(equipment.moniker))
            {
                nameText.text = equipment.name;
            }
            else
            {
                nameText.text = equipment.moniker;
            }
            value.text = equipment.value.ToString() + "gp";
            // Cancels any description still being typed for a previous item, so two typings cannot
            // write to the same text.
            StopAllCoroutines();
            StartCoroutine(FillSpeechBubble(equipment));

            // Finishing any running punch first keeps a new punch from starting at a scale that is
            // partway through the last one.
            nameText.transform.DOComplete();
            nameText.transform.DOPunchScale(nameText.transform.localScale * 1.1f, 0.33f, 10, 0.2f);
            nameText.transform.DOPunchRotation(new Vector3(0, 0, -10), 0.33f, 30, 1);
        });
    }

    IEnumerator ItemClicked()
    {
        selecting = true;
        yield return null;
        selecting = false;
    }

    public void Exit()
    {
        FadeIn.FadeOut(() => 
        {
            SceneManager.LoadScene("DungeonMenu");
        });
    }

    public void Buy()
    {
        // A second click while the bubble closes finds the bought entry destroyed.
        if (currentItem == null) return;
        Equipment eq = currentItem.GetEquipment();
        // The item is bought only when the gold covers its value, but the bubble hides in either
        // case.
        if(PartyInventory.instance.Gold >= eq.value)
        {
            PartyInventory.instance.Gold -= eq.value;
            PartyInventory.instance.AddEquipment(eq, -1);
            Destroy(currentItem.gameObject);
        }
        HideSpeechBubble();
    }

    IEnumerator FillSpeechBubble(Equipment equipment)
    {
        description.text = "";
        // Adds one character every letterInterval seconds; for example, 40 characters at 0.05 s
        // take about 2 s.
        for (int i = 0; i < equipment.description.Length; i++)
        {
            description.text += equipment.description[i];
            yield return new WaitForSeconds(letterInterval);
        }
    }
}
