/*
 * Raises the player's movement speed while they run sideways away from the nearest enemy; the base
 * class checks ShouldBeActive every frame and adds or drops the speed effect to match.
 */
using CustomCards.Cards;
using ModdingUtils.MonoBehaviours;
using UnityEngine;

namespace CustomCards.Effects;

/// <summary>Chicken: hauls tail in the direction moving away from the nearest enemy.</summary>
public class ChickenBehaviour : ToggledStatBehaviour
{
    protected override string CardName => "Chicken";

    protected override bool ShouldBeActive()
    {
        var closest = CardUtils.ClosestEnemy(player);
        if (closest == null)
        {
            return false;
        }
        var velocity = CardUtils.Velocity(player).x;
        var xDiff = closest.transform.position.x - player.transform.position.x;
        // Needs more than 1 unit per second sideways, heading to the side opposite the enemy;
        // Mathf.Sign returns 1 for zero, so an enemy at exactly the same x counts as being to the
        // right.
        return Mathf.Abs(velocity) > 1f && Mathf.Sign(velocity) != Mathf.Sign(xDiff);
    }

    protected override void Configure(ReversibleEffect effect, int stacks)
    {
        effect.characterStatModifiersModifier.movementSpeed_mult = 1f + (ChickenCard.SpeedBonusPerStack * stacks);
    }
}
