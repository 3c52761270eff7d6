/*
 * Plays scripted runs through Game.Play, advancing time with wait tokens, and checks run events.
 * These are the Sunshine bar filling and turning Escanor into The One for about a minute, the
 * change waiting for a running skill, monster masters never charging, the mastery skin carried
 * into both forms, a delayed voice line after Mithrix falls, and particle shapes switched off on
 * Escanor's teleport glow and flames but not on a monster's.
 */
using System.Linq;
using Example;
using R2API;
using RoR2;
using UnityEngine;
using Xunit;

namespace Escanor.Tests
{
    public class RunEventTests
    {
        /// <summary>
        /// Reads the HUD text named CurrentHealthText whose grandparent is named PowerupBar; First
        /// throws, failing the test, when no such text exists.
        /// </summary>
        private static string Bar(Host host) => host.hud.GetComponentsInChildren<TMPro.TextMeshProUGUI>().First(t => t.name == "CurrentHealthText" && t.transform.parent.parent.name == "PowerupBar").text;

        [Fact]
        public void SunshineFillsThenTurnsEscanorIntoTheOneForAMinute()
        {
            // Thirty-six seconds in, the bar reads 10%; the later 325-second wait brings the total
            // to 361 seconds, past the change.
            var host = Game.Play("run", "wait:36");
            Assert.Equal("10%", Bar(host));
            host.Play("wait:325");
            Assert.Equal("TheOneBody", host.player.name);
            Assert.Equal(750f, host.player.maxHealth);
            Assert.Equal(84f, host.player.damage);
            Assert.Equal("THEONE_M2", host.player.skillLocator.secondary.skillNameToken);
            // While the player is The One, the bar shows no text.
            Assert.Equal("", Bar(host));
            // After 61 seconds the player is Escanor again, and the bar restarts from zero,
            // reaching 10% after another 36 seconds.
            host.Play("wait:61");
            Assert.Equal("EscanorBody", host.player.name);
            host.Play("wait:36");
            Assert.Equal("10%", Bar(host));
        }

        [Fact]
        public void SunshineWaitsForASkillToEnd()
        {
            // The special skill starts at 359.5 seconds, so one second later the change is held
            // back; four seconds after that it has happened.
            var host = Game.Play("run", "wait:359.5", "spec", "wait:1");
            Assert.Equal("EscanorBody", host.player.name);
            host.Play("wait:4");
            Assert.Equal("TheOneBody", host.player.name);
        }

        [Fact]
        public void AMonstersMasterNeverCharges()
        {
            var host = Game.Play("run");
            // Spawns a body from the registered escanorMaster prefab rather than the player's
            // master; its timer must stay at zero after two seconds.
            var master = Object.Instantiate(ContentAddition.masters.First(m => m.name == "escanorMaster")).GetComponent<CharacterMaster>();
            master.SpawnBody(new Vector3(5, 1, 5), Quaternion.identity);
            host.Play("wait:2");
            Assert.Equal(0f, master.GetComponent<MasterBehaviour>().timer);
        }

        [Fact]
        public void MasteryUnlocksTheHolyKnightSkinForBothForms()
        {
            // The first holy run uses skin 0; clear then completes it, so the second holy run
            // starts with skin 1.
            var host = Game.Play("run:holy");
            Assert.Equal(0u, host.player.skinIndex);
            host.Play("clear");
            host.Play("run:holy");
            Assert.Equal(1u, host.player.skinIndex);
            Assert.Equal(new[] { "escanorHolyMesh" }, host.player.modelLocator.modelTransform.GetComponentsInChildren<SkinnedMeshRenderer>().Select(r => r.name));
            // After 361 seconds the player is The One, still with skin index 1 and now The One's
            // holy mesh.
            host.Play("wait:361");
            Assert.Equal(1u, host.player.skinIndex);
            Assert.Equal(new[] { "theoneHolyMesh" }, host.player.modelLocator.modelTransform.GetComponentsInChildren<SkinnedMeshRenderer>().Select(r => r.name));
        }

        [Fact]
        public void MithrixFallingPlaysTheVoiceLineTwoSecondsLater()
        {
            var host = Game.Play("run", "mithrix", "wait:1.9");
            // Posted event ids are matched by pattern, so entries whose id is not a uint are
            // skipped.
            Assert.DoesNotContain(AkSoundEngine.posted, p => p.eventId is uint u && u == Sounds.Play_Escanor_VO_MithrixInsult);
            host.Play("wait:0.2");
            Assert.Contains(AkSoundEngine.posted, p => p.eventId is uint u && u == Sounds.Play_Escanor_VO_MithrixInsult && p.target == host.player.gameObject);
        }

        [Fact]
        public void EscanorsTeleportGlowAndFlamesLoseTheirShapeButAMonstersKeepTheirs()
        {
            var host = Game.Play("run", "teleport");
            // FindObjectsOfTypeAll also finds inactive objects; Single fails unless exactly one
            // teleport controller exists.
            var glow = Resources.FindObjectsOfTypeAll<TeleportOutController>().Cast<TeleportOutController>().Single();
            Assert.False(glow.bodyGlowParticles.shape.enabled);
            // A fresh host and run are used, so the burn flames are checked apart from the
            // teleport.
            host = Game.Play("run", "enemy@0,5", "burn", "m2", "wait:1");
            Assert.All(host.player.GetComponent<BurnEffectController>().burnEffectInstances, f => Assert.False(f.GetComponent<ParticleSystem>().shape.enabled));
            Assert.All(host.monsters[0].GetComponent<BurnEffectController>().burnEffectInstances, f => Assert.True(f.GetComponent<ParticleSystem>().shape.enabled));
        }
    }
}
