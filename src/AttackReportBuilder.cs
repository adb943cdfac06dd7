/*
 * Fills a container with attack report views built from the server's fight activity log, or shows
 * the no-attacks panel when there is nothing to list. Start requests up to
 * Constants.UI.MAX_REPORT_ENTRIES entries. OnFightActivityLog turns the JSON response into
 * FightActivityEntry objects, adds the tutorial attacker while a tutorial runs, and drops entries
 * dated after now. OnDestroy clears the views and zeroes the badge tagged DefenceCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class AttackReportBuilder : UIBuilder
{
    public GameObject noAttacksPanel;

    public FightActivityEntry FakeAttacker
    {
        get
        {
            var loader = new XMLLoader<UnitData>();
            // Builds one entry in the same JSON shape the log response uses, with a base64 team of
            // two units. The date is written as DateTime's current-culture text, which Create
            // reads back with DateTime.TryParse.
            var attackerData = new StringBuilder("{\"id\":0, \"id_us_def\":0, \"id_us_at\":0, \"result\":1, \"rating\":23,");
            attackerData.Append(" \"replay\":\"\", \"nick\":\"Enemy\", \"at_rating\":5, \"team64\":\"");
            attackerData.Append(loader.SaveToBase64String(new List<UnitData>
                {
                    new UnitData(){ id = "WARRIOR", level = 7},
                    new UnitData(){ id = "WIZARD", level = 3}
                })
            );
            attackerData.Append("\", ");
            attackerData.Append("\"date_time\":\"").Append(DateTime.Now).Append("\" }");
            return FightActivityEntry.Create(attackerData.ToString());
        }
    }

    public void Start()
    {
        AManager<ServerManager>.Instance.FightActivityLog(Constants.UI.MAX_REPORT_ENTRIES, OnFightActivityLog);
        // Reads the children present right after the request is issued; OnFightActivityLog sets
        // the panel again once the response arrives.
        if (container.childCount <= 0)
        {
            noAttacksPanel.SetActive(true);
        }
    }

    public void OnDestroy()
    {
        container.ClearViewList();
        var defenceImage = GameObject.FindGameObjectWithTag("DefenceCount");
        if (defenceImage != null)
        {
            // SetNumber(0) clears the badge text and makes its background transparent.
            defenceImage.GetComponent<BadgeCount>().SetNumber(0);
        }
    }

    void OnFightActivityLog(SimpleJSON.JSONNode response, string error)
    {
        if (error != null)
        {
            Utils.LogWarning(error);
            noAttacksPanel.SetActive(true);
            return;
        }
        if (response["error"] != null)
        {
            Utils.LogWarning("No fight activity");
            noAttacksPanel.SetActive(true);
            return;
        }
        var serverResponse = response["response"];
        var fightActivityEntries = FightActivityEntry.CreateList(serverResponse.ToString());
        if (AManager<GameControl>.Instance.TutorialInAction)
        {
            fightActivityEntries.Add(AManager<TutorialManager>.Instance.Attacker);
        }
        if (fightActivityEntries.Count <= 0)
        {
            noAttacksPanel.SetActive(true);
            // GetComponentsInChildren includes the panel itself and inactive children; the first
            // Text found is shown and the first Image found is hidden.
            var text = noAttacksPanel.gameObject.GetComponentsInChildren(typeof(Text), true)[0] as Text;
            if (text != null)
            {
                text.gameObject.SetActive(true);
            }

            var image = noAttacksPanel.gameObject.GetComponentsInChildren(typeof(Image), true)[0] as Image;
            if (image != null)
            {
                image.gameObject.SetActive(false);
            }
        }
        else
        {
            noAttacksPanel.SetActive(false);
            // Entries dated later than now are dropped. An entry whose date failed to parse holds
            // DateTime.MinValue and is kept.
            fightActivityEntries = fightActivityEntries.Where(br => br.date_time <= DateTime.Now).ToList();
            container.CreateViewList<AttackReportView, FightActivityEntry>(viewPrefab, fightActivityEntries);
        }
    }
}
