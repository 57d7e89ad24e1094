// Stand-in for ROUNDS' CardInfo, CardInfoStat, CardThemeColor, CardInfoDisplayer and PickerType: a card's data and its shown stat grid.
using System;
using TMPro;
using UnityEngine;

public enum PickerType
{
    Player
}

public class CardInfo : MonoBehaviour
{
    public enum Rarity
    {
        Common,
        Uncommon,
        Rare
    }

    public string cardName = "";
    public Rarity rarity;
    public CardInfoStat[] cardStats = new CardInfoStat[0];
    public bool allowMultiple = true;
    // The registered card an offered copy was made from (null on the registered card itself).
    public CardInfo sourceCard;
}

[Serializable]
public class CardInfoStat
{
    public bool positive;
    public string amount;
    public string stat;
}

public class CardThemeColor
{
    public enum CardThemeColorType
    {
        DestructiveRed,
        FirepowerYellow,
        DefensiveBlue,
        TechWhite,
        EvilPurple,
        NatureBrown,
        ColdBlue,
        MagicPink
    }
}

// The face of a card: a grid with a row per stat, each row holding a name text and an amount text.
public class CardInfoDisplayer : MonoBehaviour
{
    public GameObject grid;
    public TextMeshProUGUI nameText;
    public Color positiveColor = new Color(0.4f, 1f, 0.4f);
    public Color negativeColor = new Color(1f, 0.4f, 0.4f);

    public void DrawCard(CardInfoStat[] stats, string cardName)
    {
        nameText = NewText(transform, "Name", cardName, Color.white);
        grid = new GameObject("Grid");
        grid.transform.SetParent(transform, false);
        foreach (CardInfoStat stat in stats ?? new CardInfoStat[0])
        {
            GameObject row = new GameObject("StatObject");
            row.transform.SetParent(grid.transform, false);
            NewText(row.transform, "Stat", stat.stat, Color.white);
            NewText(row.transform, "Value", stat.amount, stat.positive ? positiveColor : negativeColor);
        }
    }

    private static TextMeshProUGUI NewText(Transform parent, string name, string text, Color color)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        TextMeshProUGUI t = go.AddComponent<TextMeshProUGUI>();
        t.text = text;
        t.color = color;
        return t;
    }
}
