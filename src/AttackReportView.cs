/*
 * Fills one attack report row from a FightActivityEntry and keeps its age text current. SetData
 * picks the win or loss sprite, text, background colour and rating sign from result, where any
 * nonzero value counts as a win, then starts UpdateDate. That coroutine redraws the age text from
 * AssambleDate at the interval CalculateUpdateTime returns, and ends once the age reaches whole
 * days.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class AttackReportView : UIView<FightActivityEntry>
{
    public Image resultImage;
    public Text resultWinText;
    public Text resultLoseText;
    public Text resultTimeText;
    public Transform winSpacer;
    public Text enemyName;
    public ResourceView enemyRating;
    public Text resultRatingText;
    public ResourceView resultDeltaRating;

    public Color fightResultColorPositive = Color.green;
    public Color fightResultColorNegative = Color.red;
    public Sprite[] attackReportSprites;


    FightActivityEntry data;

    public override FightActivityEntry Data
    {
        get { return data; }
    }

    public override void SetData(FightActivityEntry data)
    {
        this.data = data;
        // A null entry is stored but leaves the row's widgets as they were.
        if (data == null)
        {
            return;
        }
        var locale = AManager<LocaleManager>.Instance;

        var win = data.result != 0;
        resultImage.sprite = GetAttackReportSprite(win);
        resultWinText.gameObject.SetActive(win);
        resultLoseText.gameObject.SetActive(!win);
        resultWinText.text = locale.Text(Txt.STR_ATT_TEXT_2);
        resultLoseText.text = locale.Text(Txt.STR_ATT_TEXT_1);
        GetComponent<Image>().color = win ? fightResultColorPositive : fightResultColorNegative;
        resultTimeText.text = AssambleDate(data.date_time);
        StartCoroutine(UpdateDate());
        enemyName.text = data.nick;
        enemyRating.SetData(new Resource(ResourceType.MEDAL, data.at_rating));
        // The sign comes from the result, not from the value of rating.
        resultRatingText.text = win ? "+" : "-";
        resultDeltaRating.SetData(new Resource(ResourceType.MEDAL, data.rating));
        winSpacer.gameObject.SetActive(win);
    }

    public void ShowFight()
    {
        AManager<UIManager>.Instance.ShowUnderConstruction();
    }

    /// <summary>
    /// Picks the largest unit that fits the age. More than 365 days gives rounded years, e.g. 500
    /// days gives 1; otherwise it uses whole days, hours, minutes, then seconds, e.g. 2 h 30 min
    /// gives 2 with the hours text. A date later than now gives a negative age that fails every
    /// test and ends in the seconds branch.
    /// </summary>
    string AssambleDate(DateTime dateTime)
    {
        var deltaTime = DateTime.Now - dateTime;
        var locale = AManager<LocaleManager>.Instance;

        if (deltaTime.TotalDays > 365)
        {
            return string.Format("{0} {1}", Mathf.RoundToInt((float)deltaTime.TotalDays / 365), locale.Text(Txt.STR_ATT_TEXT_8));
        }
        if (deltaTime.Days > 0)
        {
            return string.Format("{0} {1}", deltaTime.Days, locale.Text(Txt.STR_ATT_TEXT_7));
        }
        if (deltaTime.Hours > 0)
        {
            return string.Format("{0} {1}", deltaTime.Hours, locale.Text(Txt.STR_ATT_TEXT_4));
        }
        if (deltaTime.Minutes > 0)
        {
            return string.Format("{0} {1}", deltaTime.Minutes, locale.Text(Txt.STR_ATT_TEXT_5));
        }
        return string.Format("{0} {1}", deltaTime.Seconds, locale.Text(Txt.STR_ATT_TEXT_6));
    }

    /// <summary>
    /// Returns the refresh period in seconds that matches the unit AssambleDate shows: 1 below a
    /// minute, 60 below an hour, 3600 below a day. From a day on it returns 0, which UpdateDate
    /// reads as no further refresh.
    /// </summary>
    int CalculateUpdateTime(DateTime dateTime)
    {
        var deltaTime = DateTime.Now - dateTime;

        if (deltaTime.TotalDays > 365)
        {
            return 0;
        }
        if (deltaTime.Days > 0)
        {
            return 0;
        }
        if (deltaTime.Hours > 0)
        {
            return 60 * 60;
        }
        if (deltaTime.Minutes > 0)
        {
            return 60;
        }
        return 1;

    }

    IEnumerator UpdateDate()
    {
        var updateTime = CalculateUpdateTime(data.date_time);
        if (updateTime == 0)
        {
            yield break;
        }
        yield return new WaitForSeconds(updateTime);
        while (true)
        {
            resultTimeText.text = AssambleDate(data.date_time);
            updateTime = CalculateUpdateTime(data.date_time);
            if (updateTime == 0)
            {
                yield break;
            }
            yield return new WaitForSeconds(updateTime);
        }

    }

    Sprite GetAttackReportSprite(bool win)
    {
        // Index 1 holds the win sprite and index 0 the loss sprite, so the array needs at least
        // two entries.
        return attackReportSprites[win ? 1 : 0];
    }
}
