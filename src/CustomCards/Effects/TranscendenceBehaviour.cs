using CustomCards.Testing;
using Photon.Pun;
using UnityEngine;

namespace CustomCards.Effects
{
    /// <summary>
    /// Drains health over time, faster with more stacks.
    /// </summary>
    public class TranscendenceBehaviour : CardBehaviour
    {
        protected override string CardName => "Transcendence";

        protected override void Update()
        {
            base.Update();
            if (!CardUtils.Alive(player) || data.healthHandler.isRespawning) return;

            // Loses 15 health per second per stack; two stacks over 0.5 seconds remove 15.
            data.health -= 15f * Stacks * TimeHandler.deltaTime;
            if (data.health > 0f) return;

            if (!data.view.IsMine)
            {
                // The drain is local; the kill arrives from the owner.
                data.health = 0.01f;
                return;
            }
            // Only the owning client gets here, so immortality refills health instead of killing.
            if (TestMap.IsImmortal(player))
            {
                data.health = data.maxHealth;
                return;
            }
            data.health = 0f;
            // The phoenix death is used while respawns remain.
            data.view.RPC(data.stats.remainingRespawns > 0 ? "RPCA_Die_Phoenix" : "RPCA_Die", RpcTarget.All, Vector2.down);
        }
    }
}
