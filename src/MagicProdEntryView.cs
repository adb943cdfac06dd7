/*
 * Draws one row of the magic production list for a MagicProdEntry. The row switches between a
 * "create" state showing cost and duration and a "creating" state with a countdown, speed-up
 * button and progress bar. During creation a coroutine polls ActivityManager each second. When the
 * activity is gone it raises creationFinish for the owner to react.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MagicProdEntryView : UIView<MagicProdEntry>
{
    public Button infoButton;
    public Image magicImage;
    public Text magicNameLabel;
    public GameObject createContainer;
    public GameObject creatingContainer;
    public List<Transform> needResources;
    public Text timerCreateLabel;
    public Text timerCreatingLabel;
    public Slider progressBar;
    public MagicProdEntry magicProdEntry;
    /// <summary>
    /// Alpha 100/255 leaves the row background partly transparent; SetNumber picks between this and
    /// the even colour.
    /// </summary>
    public Color normalBackgroundColor = new Color(1, 1, 1, 100.0f / 255.0f);
    public Color evenBackgroundColor = new Color(144.0f / 255.0f,158.0f / 255.0f,180.0f / 255.0f, 100.0f / 255.0f);
    public Color normalTextColor = Color.black;
    public Color evenTextColor = Color.grey;

    /// <summary>
    /// Raised once by UpdateTimer when ActivityManager no longer has data for this entry's
    /// uniqueId.
    /// </summary>
    public event UnityAction<MagicProdEntryView> creationFinish;

    public override void SetData(MagicProdEntry data)
    {
        magicProdEntry = data;
        magicNameLabel.text = data.reward.Name;

        if (infoButton != null)
        {
            // Removing before adding keeps a reused row from calling ShowResourceInfo more than
            // once per click.
            infoButton.onClick.RemoveListener(ShowResourceInfo);
            infoButton.onClick.AddListener(ShowResourceInfo);
        }
        
        magicImage.sprite = AManager<AngoriaAssetsStore>.Instance.GetInventoryResourceIcon(data.reward.type);

        progressBar.value = 0;
    }

    /// <summary>
    /// Writes counts into fixed slots: index 0 energy water, 1 sage leaves, 2 shards of clock.
    /// Other resource types are ignored, and a slot with no matching resource keeps its previous
    /// text.
    /// </summary>
    void SetNeededResources(List<Resource> resources)
    {
        for (int i = 0; i < resources.Count; i++)
        {
            var resource = resources[i];
            switch (resource.type)
            {
                case ResourceType.ENERGY_WATER:
                    needResources[0].GetComponentInChildren<Text>().text = resource.count.ToString();
                    break;
                case ResourceType.SAGE_LEAVES:
                    needResources[1].GetComponentInChildren<Text>().text = resource.count.ToString();
                    break;
                case ResourceType.SHARDS_OF_CLOCK:
                    needResources[2].GetComponentInChildren<Text>().text = resource.count.ToString();
                    break;
            }
        }
    }

    void ShowResourceInfo()
    {
        AManager<UIManager>.Instance.ShowTooltip(infoButton.GetComponent<RectTransform>().position, magicProdEntry.reward.type, true);
    }

    public void ShowRewardEffect(Resource reward)
    {
        // Spawns the floating reward indicator and parents it three levels up from this row. It
        // resets scale to one, places it over the magic icon and moves it last among its siblings
        // so it draws on top.
        GameObject resIndication = Instantiate(AManager<AngoriaAssetsStore>.Instance.GetResourceIndicationVfxScreenSpace(), Vector3.zero, Quaternion.identity) as GameObject;
        ResourceIndication resIndicationScript = resIndication.GetComponentInChildren<ResourceIndication>();
        resIndicationScript.Init(reward);
        resIndication.transform.SetParent(this.gameObject.transform.parent.parent.parent);
        resIndication.GetComponent<RectTransform>().localScale = Vector3.one;
        resIndication.GetComponent<RectTransform>().position = this.magicImage.GetComponent<RectTransform>().position;
        (resIndication.transform as RectTransform).SetAsLastSibling();
    }

    /// <summary>
    /// Each call replaces the buy button's listeners, so only the latest callback fires.
    /// </summary>
    public void SwitchToCreate(UnityAction callback)
    {
        creatingContainer.SetActive(false);
        createContainer.SetActive(true);
        SetNeededResources(magicProdEntry.cost);
        var ts = TimeSpan.FromSeconds(magicProdEntry.timeSec);
        // Only hours, minutes and seconds are formatted, so durations of a day or more lose the
        // day part.
        timerCreateLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
        var buyTimeButton = createContainer.GetComponentInChildren<Button>();
        buyTimeButton.onClick.RemoveAllListeners();
        buyTimeButton.onClick.AddListener(callback); 
    }

    /// <summary>
    /// Sets the bar to the share already elapsed, e.g. timeSec 100 with 40 seconds remaining gives
    /// 0.6, then starts the per-second update.
    /// </summary>
    public void SwitchToCreating(TimeSpan remainingTime, Resource needDiamonds, UnityAction callback)
    {
        createContainer.SetActive(false);
        creatingContainer.SetActive(true);
        timerCreatingLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
        var buySecondsButton = creatingContainer.GetComponentInChildren<Button>();
        buySecondsButton.onClick.RemoveAllListeners();
        buySecondsButton.onClick.AddListener(callback);
        buySecondsButton.GetComponentInChildren<Text>().text = needDiamonds.count.ToString();
        progressBar.value = (float)((magicProdEntry.timeSec - remainingTime.TotalSeconds) / magicProdEntry.timeSec);
        StartCoroutine(UpdateTimer());
    }

    /// <summary>
    /// Even numbers, including 0, get the even colours, odd ones the normal colours. Cost slot text
    /// is recoloured only in the create state, one slot per cost item by index.
    /// </summary>
    public void SetNumber(int number)
    {
        var image = GetComponent<Image>();

        if (number % 2 == 0)
        {
            image.color = evenBackgroundColor;
            magicNameLabel.color = evenTextColor;
            if (createContainer.activeSelf)
            {
                var cost = magicProdEntry.cost;
                for(int i = 0; i < cost.Count; i++)
                {
                    needResources[i].GetComponentInChildren<Text>().color = evenTextColor;
                }
            }
            timerCreateLabel.color = evenTextColor;
            timerCreatingLabel.color = evenTextColor;
        }
        else
        {
            image.color = normalBackgroundColor;
            magicNameLabel.color = normalTextColor;
            if (createContainer.activeSelf)
            {
                var cost = magicProdEntry.cost;
                for (int i = 0; i < cost.Count; i++)
                {
                    needResources[i].GetComponentInChildren<Text>().color = normalTextColor;
                }
            }
            timerCreateLabel.color = normalTextColor;
            timerCreatingLabel.color = normalTextColor;
        }
    }

    public string UniqueMagicId()
    {
        return magicProdEntry.uniqueId;
    }

    public List<Resource> Cost()
    {
        return magicProdEntry.cost;
    }

    /// <summary>
    /// Adds 1/timeSec to the bar per tick, e.g. about 0.0167 for a 60-second job. The label reads
    /// the real remaining time from ActivityManager each tick. Polling stops when the row is
    /// deactivated or the activity disappears.
    /// </summary>
    private IEnumerator UpdateTimer()
    {
        float percentToAddEachSecond = 1.0f / magicProdEntry.timeSec;
        while (gameObject.activeInHierarchy)
        {
            var activityData = AManager<ActivityManager>.Instance.GetActivityData(magicProdEntry.uniqueId);
            if (activityData == null)
            {
                if (creationFinish != null)
                {
                    creationFinish(this);
                }
                break;
            }
            var remainingTime = activityData.RemainingTime;
            timerCreatingLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
            progressBar.value += percentToAddEachSecond;
            yield return new WaitForSeconds(1);
        }
    }
}
