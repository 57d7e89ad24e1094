/*
 * Hides the player once per point when their health falls to the card's threshold, then shows them
 * again after a timer. CheckTrigger starts it, and a static set keyed by playerID blocks a second
 * use. Hide switches off the enabled renderers, canvases and shadow polygons on the player and
 * their gun and records each one. Update undoes this when the timer runs out or the player dies,
 * and OnDestroy undoes it too.
 */
using System.Collections.Generic;
using CustomCards.Cards;
using Photon.Pun;
using UnityEngine;

namespace CustomCards.Effects
{
    /// <summary>
    /// I've been wounded!: once when your health crosses below 25%, go invisible for a few
    /// seconds, then come back.
    /// </summary>
    public class WoundedBehaviour : CardBehaviour
    {
        private readonly List<Renderer> hiddenRenderers = new List<Renderer>();
        private readonly List<Canvas> hiddenCanvases = new List<Canvas>();
        private readonly List<SFPolygon> hiddenShadows = new List<SFPolygon>();
        private float visibleAt = -1f;

        /// <summary>
        /// Online, the owner's own machine skips Hide, so nothing is recorded there and this stays
        /// false.
        /// </summary>
        public bool IsHidden => hiddenRenderers.Count > 0 || hiddenShadows.Count > 0;

        public static bool Hidden(Player p)
        {
            WoundedBehaviour w = p != null ? p.GetComponent<WoundedBehaviour>() : null;
            return w != null && w.IsHidden;
        }


        protected override string CardName => "I've been wounded!";

        /// <summary>
        /// This set is static and shared by every instance, so it is keyed by playerID rather than
        /// by component.
        /// </summary>
        internal static readonly HashSet<int> UsedThisPoint = new HashSet<int>();

        public void CheckTrigger()
        {
            if (UsedThisPoint.Contains(player.playerID) || !CardUtils.Alive(player))
                return;

            // With a threshold of 0.25 and maxHealth 100, this triggers once health is 25 or less.
            if (data.health / data.maxHealth > WoundedCard.HealthThreshold) return;
            UsedThisPoint.Add(player.playerID);
            // One stack gives BaseDuration, and three stacks give BaseDuration plus twice
            // DurationPerExtraStack.
            float duration = WoundedCard.BaseDuration + WoundedCard.DurationPerExtraStack * (Stacks - 1);
            visibleAt = Time.time + duration;

            Hide();


        }

        protected override void Update()
        {
            base.Update();
            // A visibleAt of -1 means no reveal is pending, and dying ends the hiding early.
            if (visibleAt > 0f && (Time.time >= visibleAt || data.dead))
                Show();
        }

        private void Hide()
        {
            if (!PhotonNetwork.OfflineMode && data.view.IsMine)
                return;

            List<GameObject> toHide = new List<GameObject> { gameObject };
            if (data.weaponHandler && data.weaponHandler.gun)
                toHide.Add(data.weaponHandler.gun.gameObject);

            foreach (GameObject root in toHide)
            {
                foreach (Renderer r in root.GetComponentsInChildren<Renderer>())
                {
                    // Parts that were already off are skipped, so Show will not turn them on.
                    if (!r.enabled) continue;
                    r.enabled = false;
                    hiddenRenderers.Add(r);
                }
                foreach (Canvas c in root.GetComponentsInChildren<Canvas>())
                {
                    if (!c.enabled) continue;
                    c.enabled = false;
                    hiddenCanvases.Add(c);
                }
                foreach (SFPolygon p in root.GetComponentsInChildren<SFPolygon>())
                {
                    if (!p.enabled) continue;
                    p.enabled = false;
                    hiddenShadows.Add(p);
                }
            }
        }

        private void Show()
        {
            visibleAt = -1f;
            // Parts destroyed while hidden are skipped by these null checks.
            foreach (Renderer r in hiddenRenderers) { if (r) r.enabled = true; }
            foreach (Canvas c in hiddenCanvases) { if (c) c.enabled = true; }
            foreach (SFPolygon p in hiddenShadows) { if (p) p.enabled = true; }
            hiddenRenderers.Clear();
            hiddenCanvases.Clear();
            hiddenShadows.Clear();
        }

        private void OnDestroy() => Show();
    }
}
