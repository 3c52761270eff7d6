using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using RoR2;

namespace Escanor.Tests
{
    /// <summary>Plays tokens through the example's host, as the example does.</summary>
    static class Game
    {
        /// <summary>
        /// Tokens are played in order on a fresh host, so each test starts from an empty game.
        /// </summary>
        public static Host Play(params string[] tokens)
        {
            var host = new Host();
            foreach (var token in tokens) host.Play(token);
            return host;
        }

        /// <summary>
        /// First throws if the body has no state machine with that custom name.
        /// </summary>
        public static string State(this CharacterBody body, string machine) => body.GetComponents<EntityStateMachine>().First(m => m.customName == machine).state.GetType().Name;
    }

    /// <summary>Records the health each hit takes away, through the game's TakeDamage hook.</summary>
    sealed class DamageLog : IDisposable
    {
        private readonly List<(HealthComponent victim, float loss, DamageInfo info)> hits = new List<(HealthComponent, float, DamageInfo)>();
        /// <summary>
        /// The hook stays attached until Dispose, so each test wraps the log in using to stop it
        /// recording hits from later tests.
        /// </summary>
        public DamageLog() => On.RoR2.HealthComponent.TakeDamage += Record;
        private void Record(On.RoR2.HealthComponent.orig_TakeDamage orig, HealthComponent self, DamageInfo info)
        {
            // Health is read before the original runs, so the recorded loss is only what this hit
            // removed.
            float before = self.health;
            orig(self, info);
            hits.Add((self, before - self.health, info));
        }
        /// <summary>The losses from hits that are not damage over time, rounded to hundredths.</summary>
        public float[] Direct(CharacterBody victim) => hits.Where(h => h.victim == victim.healthComponent && h.info.dotIndex == DotController.DotIndex.None && h.loss > 0)
            .Select(h => (float)Math.Round(h.loss, 2)).ToArray();
        /// <summary>
        /// Unlike Direct, zero-loss ticks are kept here.
        /// </summary>
        public float[] Dot(CharacterBody victim) => hits.Where(h => h.victim == victim.healthComponent && h.info.dotIndex != DotController.DotIndex.None)
            .Select(h => (float)Math.Round(h.loss, 2)).ToArray();
        public void Dispose() => On.RoR2.HealthComponent.TakeDamage -= Record;
    }
}
