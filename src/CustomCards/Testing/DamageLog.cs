using CustomCards;
using CustomCards.Effects;
using CustomCards.Cards;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace CustomCards.Testing
{
    /// <summary>
    /// One hit: who, for how much, and the step-by-step calculation.
    ///
    /// CallTakeDamage is reused for flame, tesla, explosions, out-of-bounds damage and
    /// more, so the figures in here come from the handler itself rather than guessing.
    /// </summary>
    internal class DamageRecord
    {
        /// <summary>
        /// Set when the record is created, not when the damage is applied.
        /// </summary>
        public float time = UnityEngine.Time.time;
        public Player victim;
        public Player attacker;
        public string source;
        public readonly List<string> steps = new List<string>();
        public float current;
        public float hpBefore;
        public float hpAfter;
        /// <summary>
        /// Stays below zero until DoDamage's postfix sets it. Finish and the CallTakeDamage
        /// finalizer read that as blocked or delayed.
        /// </summary>
        public float applied = -1f;
        public float maxHp;
        public bool blocked;
        public bool refilled;
        public bool delayed;
        public bool logged;

        public void Step(string text) => steps.Add(text);
    }

    /// <summary>
    /// What a bullet is worth.
    ///
    /// Grow, Balloon and the card stats change a bullet's damage between being fired
    /// and landing, so how much a hit was worth has to be written down where the
    /// bullet is fired — not where it lands.
    /// </summary>
    internal class BulletNotes : MonoBehaviour
    {
        public float fired;
        /// <summary>
        /// NaN until set; while NaN, Begin skips the in-flight comparison.
        /// </summary>
        public float finalAtFire = float.NaN;
        public readonly List<string> mods = new List<string>();
    }

    internal static class DamageLog
    {
        public struct FloatingNumber
        {
            public Vector3 pos;
            public string text;
            public Color color;
            public float born;
        }

        /// <summary>
        /// Newest first; once there are more than 40, the oldest is dropped.
        /// </summary>
        public const int MaxRecords = 40;

        public static readonly List<DamageRecord> Records = new List<DamageRecord>();
        public static readonly List<FloatingNumber> Numbers = new List<FloatingNumber>();

        /// <summary>
        /// Logging runs only while the test map is active, and every entry point checks this.
        /// </summary>
        public static bool Enabled => TestMap.Active;

        /// <summary>
        /// Where the damage came from, set by whoever knows it; takes precedence
        /// over working it out from the stack.
        /// </summary>
        internal static string SourceOverride;
        /// <summary>
        /// Set only while ProjectileHit.RPCA_DoHit runs. DamageLogBulletContext restores the
        /// previous value afterwards.
        /// </summary>
        internal static ProjectileHit CurrentBullet;

        public static void Step(string label, float before, float after)
        {
            // Steps go to the innermost record being sent; with none open, the change is dropped.
            if (!Enabled || sending.Count == 0) return;
            if (Mathf.Approximately(before, after)) return;
            var top = sending.Peek();
            top.Step($"{label}: {before:0.#} → {after:0.#}");
            // Later checks compare against this, so the next change is shown from here.
            top.current = after;
        }

        public static void Clear()
        {
            Records.Clear();
            Numbers.Clear();
            sending.Clear();
            SourceOverride = null;
            CurrentBullet = null;
        }

        // ------------------------------------------------------------------
        // Called from the patches
        // ------------------------------------------------------------------

        /// <summary>
        /// Starts a record for a hit and writes down what its damage was worked out from.
        ///
        /// ProjectileHit flattens everything into one number, so the modifiers are
        /// read back out of the bullet and printed here: “8 + 20% = 9.6” is much
        /// easier to follow than a bare 9.6.
        /// </summary>
        internal static DamageRecord Begin(HealthHandler victim, Vector2 damage, Player attacker)
        {
            var rec = new DamageRecord
            {
                victim = victim.GetComponent<Player>(),
                attacker = attacker,
                source = Classify(),
                current = damage.magnitude
            };

            var bullet = CurrentBullet;
            // An override means the damage isn't the bullet's own, so its notes are left out.
            if (SourceOverride == null && bullet != null)
            {
                var notes = bullet.GetComponent<BulletNotes>();
                if (notes != null)
                {
                    // What the bullet was fired with, then each change a card made to it.
                    rec.Step($"Bullet fired with {notes.fired:0.#} damage");
                    foreach (var m in notes.mods) rec.Step(m);
                }

                // Grow, Balloon and the card stats change a bullet's damage while it
                // is in flight, and the notes on it are the only record of how much
                // it started at. Without this the breakdown ends at the fired figure
                // and the number on the hit jumps afterwards.
                float atFire = notes != null ? notes.finalAtFire : float.NaN;
                // A drift of up to 0.05 counts as rounding. Fired at 9.6 and landing at 12 adds
                // "9.6 → 12".
                if (!float.IsNaN(atFire) && Mathf.Abs(atFire - bullet.damage) > 0.05f)
                    rec.Step($"Changed in flight (Grow/Balloon etc.): {atFire:0.#} → {bullet.damage:0.#}");

                // A value of 0.1 prints "+10%".
                if (bullet.percentageDamage != 0f)
                    rec.Step($"+{bullet.percentageDamage * 100f:0.#}% of max HP (vanilla percentage damage)");
                if (!Mathf.Approximately(bullet.dealDamageMultiplierr, 1f))
                    rec.Step($"Damage multiplier ×{bullet.dealDamageMultiplierr:0.##}");
            }

            rec.Step($"Hit for {rec.current:0.#}");
            return rec;
        }

        /// <summary>
        /// Records nest: damage sent while another hit is being sent is stepped into the newer
        /// record.
        /// </summary>
        internal static void Push(DamageRecord rec) => sending.Push(rec);
        internal static void Pop()
        {
            // Tolerates an empty stack, since Clear can empty it while a hit is still being sent.
            if (sending.Count > 0) sending.Pop();
        }
        internal static DamageRecord Top => sending.Count > 0 ? sending.Peek() : null;

        internal static void Finish(DamageRecord rec, Vector3 pos)
        {
            // Logged only once, even if both DoDamage's postfix and the CallTakeDamage finalizer
            // reach the same record.
            if (rec.logged) return;
            rec.logged = true;
            Records.Insert(0, rec);
            if (Records.Count > MaxRecords) Records.RemoveAt(Records.Count - 1);

            // What actually happened, so a blocked hit or one above the health cap
            // isn't shown as damage that went through in full.
            string text;
            Color col;
            if (rec.blocked)
            {
                text = "BLOCKED";
                col = new Color(0.40f, 0.80f, 1f);
            }
            else if (rec.delayed && rec.applied < 0f)
            {
                text = $"{rec.current:0.#} over time";
                col = new Color(0.70f, 1f, 0.40f);
            }
            else
            {
                text = $"-{rec.applied:0.#}" + (rec.refilled ? " (lethal)" : "");
                col = rec.refilled ? new Color(1f, 0.85f, 0.20f) : new Color(1f, 0.35f, 0.30f);
            }

            Numbers.Add(new FloatingNumber
            {
                pos = pos + Vector3.up * 2f + (Vector3)(UnityEngine.Random.insideUnitCircle * 0.5f),
                text = text,
                color = col,
                born = UnityEngine.Time.time
            });
            // Keeps only the 60 most recent numbers.
            if (Numbers.Count > 60) Numbers.RemoveAt(0);

            var dummy = rec.victim != null ? rec.victim.GetComponent<TestDummy>() : null;
            // Only damage that went in counts towards the dummy's stats. Blocked and delayed hits
            // don't count.
            if (dummy != null && rec.applied > 0f) dummy.OnDamaged(rec.applied);
        }

        // ------------------------------------------------------------------

        /// <summary>
        /// Where a hit came from.
        ///
        /// CallTakeDamage is the single entry point for every kind of damage, so the
        /// reason has to be worked out from whatever is on the stack or the bullet
        /// that is currently landing.
        /// </summary>
        private static string Classify()
        {
            // An explicit source wins, then the landing bullet, then the stack.
            if (SourceOverride != null) return SourceOverride;
            if (CurrentBullet != null) return "Bullet";
            try
            {
                // Skips this method and its caller; frames are walked from the innermost outwards.
                foreach (StackFrame frame in new StackTrace(2, false).GetFrames() ?? new StackFrame[0])
                {
                    var t = FrameType(frame);
                    if (t == null) continue;
                    // Frames from the damage plumbing, networking, Harmony and this logger say
                    // nothing about the cause.
                    if (t.StartsWith("HealthHandler") || t.StartsWith("Damagable") ||
                        t.StartsWith("System") || t.StartsWith("HarmonyLib") ||
                        t.StartsWith("MonoMod") || t.StartsWith("Photon") ||
                        t.StartsWith("CustomCards.Testing") || t.Contains("PhotonView") ||
                        t.Contains("NetworkingPeer"))
                        continue;
                    if (t.Contains("ProjectileHit")) return "Bullet";
                    if (t.Contains("Explosion")) return "Explosion";
                    if (t.Contains("DamageOverTime")) return "Damage over time";
                    if (t.Contains("FlameOn")) return "Flame on! fire";
                    if (t.Contains("Tesla")) return "Tesla arc";
                    if (t.Contains("OutOfBounds")) return "Out of bounds";
                    // Anything else is named by its short type name: "A.B.Foo" gives "Foo".
                    int dot = t.LastIndexOf('.');
                    return dot >= 0 ? t.Substring(dot + 1) : t;
                }
            }
            catch (Exception) { }
            return "Unknown";
        }

        /// <summary>
        /// The type a frame belongs to. For a method without a declaring type, the
        /// part of its name between '&lt;' and "::".
        /// </summary>
        private static string FrameType(StackFrame frame)
        {
            var m = frame.GetMethod();
            if (m == null) return null;
            if (m.DeclaringType != null) return m.DeclaringType.FullName;

            var name = m.Name;
            // A name like "x<Foo::Bar>" gives "Foo"; without both markers in that order, the
            // result is null.
            int lt = name.IndexOf('<'), end = name.IndexOf("::", StringComparison.Ordinal);
            return lt >= 0 && end > lt ? name.Substring(lt + 1, end - lt - 1) : null;
        }

        private static readonly Stack<DamageRecord> sending = new Stack<DamageRecord>();
    }
}
