using UnityEngine;

namespace CustomCards
{
    /// <summary>
    /// Base class for per-player effects added by cards. Destroys itself once the
    /// player no longer holds the card, so effects can never outlive their card.
    /// </summary>
    public abstract class CardBehaviour : MonoBehaviour
    {
        protected Player player;
        protected CharacterData data;
        protected abstract string CardName { get; }

        protected int Stacks => CardUtils.CountCard(player, CardName);

        protected virtual void Awake()
        {
            player = GetComponent<Player>();
            data = GetComponent<CharacterData>();
        }

        protected virtual void Update()
        {
            // Checked every frame, so an effect lasts at most one frame after the player's last
            // copy of the card is gone.
            if (Stacks <= 0)
                Destroy(this);
        }
    }
}
