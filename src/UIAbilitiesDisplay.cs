/*
 * Shows the ability icons unlocked at the current character level each time the panel is enabled.
 * It pads the row with blank icons up to nine slots. Blank clones are pooled in blankIcons across
 * enables: more are created only when the pool is short, and extras are hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAbilitiesDisplay : MonoBehaviour {

    public GameObject[] abilityIcons;
    public GameObject blankIcon;
    List<GameObject> blankIcons = new List<GameObject>();
    
    
    void OnEnable() 
    {
        int charLevel = GameState.Instance.characterLevel;
        int skillCount = 0;
        for (int i = 0; i < abilityIcons.Length; ++i)
        {
            if (charLevel > 7 && i == 5)// because shield and missiles are placed in waves, always skip 5
            {
                abilityIcons[i].SetActive(false);
            }
            else if (charLevel > 9 && i == 7)// because shield and missiles are placed in waves, always skip 7
            {
                abilityIcons[i].SetActive(false);
            }
            else if (charLevel < i + 2)
            {
                abilityIcons[i].SetActive(false);
            }
            else
            {
                abilityIcons[i].SetActive(true);
                skillCount++;
            }
        }

        int iconsToAdd = 9 - skillCount;//9 is total possible ability icons.
        RectTransform rt = GetComponent<RectTransform>();
        if (iconsToAdd > 0)
        {
            // This is negative when earlier enables left a larger pool than needed now.
            int iconsToCreate = iconsToAdd - blankIcons.Count;
            if (iconsToCreate > 0)
            {
                for (int i = 0; i < iconsToCreate; i++)
                {
                    GameObject go = Instantiate(blankIcon);
                    // Passing false keeps the clone's local layout values instead of its world
                    // position under the panel.
                    go.GetComponent<RectTransform>().SetParent(rt, false);
                    blankIcons.Add(go);
                }
            }

            for (int i = 0; i < iconsToAdd; i++)
            {
                blankIcons[i].SetActive(true);
            }

            // Pool entries past the needed count are hidden so the row stays at nine slots.
            if (iconsToCreate < 0)
            {
                for (int i = iconsToAdd; i < blankIcons.Count; i++)
                {
                    blankIcons[i].SetActive(false);
                }
            }
        }

        // Only the prefab template is hidden; the clones stay active.
        blankIcon.SetActive(false);
    }
}
