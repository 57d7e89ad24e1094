using ModdingUtils.MonoBehaviours;
using UnityEngine;

namespace CustomCards.Effects;

// Applies a stat effect while some condition holds and drops it while it doesn't; subclasses
// supply the condition and the stat written.
public abstract class ToggledStatBehaviour : CardBehaviour
{
    private ReversibleEffect effect;
    private int effectStacks;

    /// <summary>The condition the stat is applied under. Evaluated every frame.</summary>
    protected abstract bool ShouldBeActive();

    /// <summary>Writes the stat for this many stacks onto the effect (which is freed again when the condition is lost).</summary>
    protected abstract void Configure(ReversibleEffect effect, int stacks);

    protected override void Update()
    {
        base.Update();
        var stacks = Stacks;
        // only while alive, so a player who is down gets the stat back when they recover
        var active = stacks > 0 && CardUtils.Alive(player) && ShouldBeActive();
        // keyed on the stack count as well as the condition, so picking the card up or losing a
        // stack while the condition is being met is applied rather than waiting for the condition to flip
        if (active && (effect == null || effectStacks != stacks))
        {
            if (effect != null)
            {
                // The old effect is destroyed first so the stat for the previous stack count is
                // dropped rather than added on top.
                Destroy(effect);
            }
            effect = gameObject.AddComponent<ReversibleEffect>();
            Configure(effect, stacks);
            // Recorded so the effect is rebuilt only when the count changes, not every frame.
            effectStacks = stacks;
        }
        else if (!active && effect != null)
        {
            Destroy(effect);
            effect = null;
        }
    }

    /// <summary>
    /// Virtual so subclasses can add cleanup; removing the card must also drop any stat still
    /// applied.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (effect != null)
        {
            Destroy(effect);
        }
    }
}
