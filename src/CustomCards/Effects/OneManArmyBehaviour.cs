using UnityEngine;

namespace CustomCards.Effects;

/// <summary>One Man Army: blue ring at the card's radius.</summary>
public class OneManArmyBehaviour : CardBehaviour
{
    private RangeRing ring;
    protected override string CardName => "One Man Army";

    private void Start()
    {
        // the same radius at any stack count
        ring = RangeRing.Create(
            player,
            () => 7.5f,
            new Color(0.30f, 0.60f, 1.00f, 0.55f),
            new Color(0.35f, 0.65f, 1.00f, 0.35f));
    }

    /// <summary>
    /// The ring removes itself only once the player is gone, so losing the card has to destroy it
    /// here.
    /// </summary>
    private void OnDestroy()
    {
        if (ring != null)
        {
            Destroy(ring.gameObject);
        }
    }
}
