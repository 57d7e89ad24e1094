/*
 * Drives the dummy players of the test map and keeps their damage statistics. DamageLog.Finish
 * calls OnDamaged with the health a hit removed. That feeds the totals and a timed queue that Dps
 * reads, while ResetStats clears them. Each frame Update first clears input, then may heal, walks
 * the dummy toward Home and aims at TestMap.Human. Shooter dummies also press fire on a timer.
 */
using CustomCards;
using System.Collections.Generic;
using UnityEngine;

namespace CustomCards.Testing
{
    public enum DummyKind { Target, Shooter }

    public class TestDummy : MonoBehaviour
    {
        /// <summary>
        /// Example: hits of 20 and 10 within the last 3 seconds give a Dps of 30 / 3 = 10.
        /// </summary>
        private const float DpsWindow = 3f;
        private const float AutoHealDelay = 2.5f;

        public DummyKind Kind;
        public Vector3 Home;
        public bool Disabled;

        public float TotalDamage { get; private set; }
        public int Hits { get; private set; }
        public float BiggestHit { get; private set; }
        /// <summary>
        /// Starting at -100 means the auto-heal delay has already passed at start.
        /// </summary>
        public float LastDamaged { get; private set; } = -100f;

        /// <summary>
        /// Time and amount of each hit, oldest first, trimmed only when Dps is read.
        /// </summary>
        private readonly Queue<KeyValuePair<float, float>> recent = new Queue<KeyValuePair<float, float>>();
        private Player player;
        private CharacterData data;
        private float nextShot;

        public string Name => Kind == DummyKind.Target ? "Target dummy" : "Shooter dummy";

        void Awake()
        {
            player = GetComponent<Player>();
            data = GetComponent<CharacterData>();
        }

        public void OnDamaged(float amount)
        {
            TotalDamage += amount;
            Hits += 1;
            BiggestHit = Mathf.Max(BiggestHit, amount);
            LastDamaged = Time.time;
            recent.Enqueue(new KeyValuePair<float, float>(Time.time, amount));
        }

        public void ResetStats()
        {
            TotalDamage = 0f;
            Hits = 0;
            BiggestHit = 0f;
            // LastDamaged is kept, so the auto-heal timer carries on.
            recent.Clear();
        }

        public float Dps
        {
            get
            {
                // Entries drop out only when Dps is read, so the queue grows between reads.
                while (recent.Count > 0 && Time.time - recent.Peek().Key > DpsWindow)
                    recent.Dequeue();
                float sum = 0f;
                foreach (var entry in recent) sum += entry.Value;
                // Divides by the fixed window rather than elapsed time: one hit of 15 reads 5 for
                // three seconds, then 0.
                return sum / DpsWindow;
            }
        }

        void Update()
        {
            if (!TestMap.Active || data == null) return;
            var input = data.input;
            // Cleared every frame before any check, so a dead dummy or one without a target keeps
            // no leftover input.
            input.ResetInput();
            if (!CardUtils.Alive(player)) return;

            // Heals straight to full once 2.5 seconds pass without a hit.
            if (TestMap.DummiesAutoHeal && Time.time - LastDamaged > AutoHealDelay && data.health < data.maxHealth)
                data.health = data.maxHealth;

            // Knocked back too far, walk home.
            if (TestMap.DummiesWalkBack && data.isGrounded)
            {
                float home = Home.x - transform.position.x;
                // The 0.8 dead zone stops jitter; with home 3 units to the left the direction is
                // (-1, 0, 0).
                if (Mathf.Abs(home) > 0.8f)
                    input.direction = new Vector3(Mathf.Sign(home), 0, 0);
            }

            // Aim at the human
            var target = TestMap.Human;
            if (target == null || !CardUtils.Alive(target)) return;

            Vector3 aim = target.transform.position - transform.position;
            aim.z = 0f;
            aim.Normalize();

            var gun = data.weaponHandler != null ? data.weaponHandler.gun : null;
            if (gun != null)
            {
                // Bullets fall: angle up a touch.
                aim += Vector3.up * 0.13f * Mathf.Clamp01(1f / (gun.projectileSpeed <= 0 ? 1f : Mathf.Clamp(gun.projectileSpeed, 1f, 100f)));
            }
            input.aimDirection = aim;
            input.lastAimDirection = aim;

            if (Kind == DummyKind.Shooter && TestMap.ShooterFiring && Time.time >= nextShot)
            {
                // One press per interval, so the fire rate follows TestMap.ShooterInterval.
                nextShot = Time.time + TestMap.ShooterInterval;
                input.shootWasPressed = true;
                input.shootIsPressed = true;
            }
        }
    }
}
