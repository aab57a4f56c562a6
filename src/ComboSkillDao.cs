/*
 * Caches every combo skill from the server in a static map and answers which combos a set of card
 * templates can trigger. The transaction's callback rebuilds the map, keying each combo by its
 * card ids in listed order, each followed by an underscore. Lookups sort the template ids, build a
 * key for every subset of two or more of them, and collect the combos whose keys exist. Until the
 * transaction has run the map is empty, so every lookup returns an empty list.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 同伴魔法数据获取
/// </summary>
public class ComboSkillDao  {

    private static readonly Dictionary<String, ComboSkill> COMBO_MAP = new Dictionary<string, ComboSkill>();

    public static WebTransaction createWebTransaction() {

        WebTransaction transaction = new WebTransaction ();
        WebRQ rq = new WebRQ ();
        rq.Url = "/combo-skill/list-Data";
        transaction.webRQ = rq;
        Dictionary<string, Object> rqParams = new Dictionary<string, Object>();
        transaction.rqParams = rqParams;
        transaction.callback = delegate(WebRS webRs) {

            // Cleared first, so each load replaces the previous set rather than merging; when two
            // combos give the same key, the first one listed is kept.
            COMBO_MAP.Clear ();
            List<ComboSkill> comboSkills = JsonConvert.DeserializeObject<List<ComboSkill>>(webRs.Text);
            foreach(ComboSkill comboSkill in comboSkills) {

                StringBuilder sb = new StringBuilder(25);
                foreach(Card card in comboSkill.cards) {
                    // Cards 3 then 7 give the key "3_7_"; lookups only build ascending keys, so a
                    // combo matches only if its cards are listed in ascending id order.
                    sb.Append(card.id);
                    sb.Append("_");
                }
                string comboKey = sb.ToString();
                if(!COMBO_MAP.ContainsKey(comboKey)) {
                    COMBO_MAP.Add(comboKey, comboSkill);
                }
            }
        };

        return transaction;
    }

    /// <summary>
    /// Gets the combo skills.
    /// </summary>
    /// <returns>The combo skills.</returns>
    /// <param name="templateIds">Template identifiers.</param>
    public static List<ComboSkill> getComboSkills(List<int> templateIds) {
        List<ComboSkill> comboSkillList = new List<ComboSkill>();
        if(templateIds.Count==0)
        {
            return comboSkillList;
        }
        // Sorts the caller's list in place.
        templateIds.Sort();
        // 所有card符合顺序的id list集合,
        // 符合“相生相克”关系的card id可以有多个
        List<string> searchkeys = new List<string>();
        // Ids 1, 2, 3 give the keys 2_3_, 1_2_3_, 1_2_ and 1_3_: every subset of two or more, so n
        // ids produce 2^n − n − 1 keys. A single id produces none, and the result is empty.
        calculateKey(searchkeys, templateIds);

        foreach(string key in searchkeys) {
            if(COMBO_MAP.ContainsKey(key)) {
                ComboSkill cs = COMBO_MAP[key];
                comboSkillList.Add(cs);
            }
        }

        return comboSkillList;
    }

    public static List<ComboSkill> getComboSkills(Party party) {
        List<int> templateIds = new List<int>();
        foreach(Card card in party.partyCards) {
            if(card != null) {
                // Empty slots are skipped; each present card needs a non-null cardTemplate.
                templateIds.Add(card.cardTemplate.id);
            }
        }

        return getComboSkills(templateIds);
    }

    // 排完序后的， 主要是同样属性， 可替换的卡片
    private static void calculateKey(List<string> keys, List<int> idList) {

        // Base case: a single id forms no pair, so nothing is added.
        if(idList.Count == 1) {
            return;
        }

        int firstCardId = idList[0];
        List<int> tempIdList = idList.GetRange(1, idList.Count - 1);
        calculateKey(keys, tempIdList);
        List<string> newKeyList = new List<string>();
        // Keys already built for the tail get the first id in front, then the first id is paired
        // with each tail id alone. Repeated ids yield repeated keys, and a matching combo is then
        // added once per repeat.
        foreach(string k in keys) {
            newKeyList.Add(firstCardId + "_" + k);
        }
        foreach(int id in tempIdList) {
            newKeyList.Add(firstCardId + "_" + id + "_");
        }
        keys.AddRange(newKeyList);

    }
}
