/*
 * Xunit tests that drive a game through Game.Play scripts of step strings and check skill
 * behaviour through player state names, buffs, stats, positions and the damage recorded per
 * monster. A DamageLog is opened per test and disposed at its end. The tests read log.Direct for
 * hit damage and log.Dot for damage-over-time ticks. host.Play continues the same game with more
 * steps, while a new Game.Play call starts a fresh game with new monsters. The last two tests call
 * TakeDamage and DotController directly to check the damage hook without casting skills.
 */
using System.Linq;
using Example;
using RoR2;
using UnityEngine;
using Xunit;

namespace Escanor.Tests
{
    public class EscanorSkillTests
    {
        [Fact]
        public void DivineAxeRhittaSwingsTwiceAtWhatIsInFront()
        {
            using var log = new DamageLog();
            var host = Game.Play("run", "enemy@0,2.5", "enemy@0,-4", "m1:0.9", "wait:1");
            // The enemy given 2.5 takes exactly two 30-damage hits, while the one given -4 takes
            // none.
            Assert.Equal(new[] { 30f, 30f }, log.Direct(host.monsters[0]));
            Assert.Empty(log.Direct(host.monsters[1]));
            // A fresh game whose only enemy is given 12 must take no hit, so the swing has limited
            // reach.
            host = Game.Play("run", "enemy@0,12", "m1", "wait:1");
            Assert.Empty(log.Direct(host.monsters[0]));
        }

        [Fact]
        public void BlazingSunSpeedsDashesAndBurnsThenWaitsForItsCooldown()
        {
            using var log = new DamageLog();
            var host = Game.Play("run", "enemy@0,6", "m2", "wait:0.04");
            // The speed buff must have about 3.6 s left, to one decimal place, 0.04 s after the
            // cast.
            Assert.Equal(3.6f, host.player.GetTimedBuffRemaining(Prefabs.speed), 1);
            Assert.Equal(9.6f, host.player.moveSpeed, 3);
            host.Play("wait:2");
            Assert.True(host.player.transform.position.z > 2f);
            // The enemy takes two hits, 15 then 25, and is also set on fire.
            Assert.Equal(new[] { 15f, 25f }, log.Direct(host.monsters[0]));
            Assert.True(host.monsters[0].HasBuff(RoR2Content.Buffs.OnFire));
            // A second cast right after the first must leave the body in its main state with no
            // secondary stock left, which shows the cooldown.
            host.Play("m2");
            host.Play("wait:0.04");
            Assert.Equal("GenericCharacterMain", host.player.State("Body"));
            Assert.Equal(0, host.player.skillLocator.secondary.stock);
        }

        [Fact]
        public void GameOverGrowsHitsTheFrontOnceAndTheSidesThenShrinksBack()
        {
            using var log = new DamageLog();
            var host = Game.Play("run", "enemy@2,4,30", "enemy@6,6,30", "spec", "wait:0.04");
            // Armor reads 115 shortly after the special starts.
            Assert.Equal(115f, host.player.armor);
            host.Play("wait:2.5");
            Assert.Equal(3f, host.player.modelLocator.modelTransform.localScale.x, 1);
            host.Play("wait:2");
            // The enemy given 2,4 takes one 600 hit and the one given 6,6 one 200 hit, so each
            // enemy is struck once, with different damage.
            Assert.Equal(new[] { 600f }, log.Direct(host.monsters[0]));
            Assert.Equal(new[] { 200f }, log.Direct(host.monsters[1]));
            // By now the model scale is back to 1 and the armor buff is gone.
            Assert.Equal(1f, host.player.modelLocator.modelTransform.localScale.x, 2);
            Assert.False(host.player.HasBuff(Prefabs.armor));
            host = Game.Play("run", "enemy@2,4,30");
            // With triple attack speed the same enemy still takes only a single 600 hit.
            host.player.baseAttackSpeed = 3f;
            host.player.RecalculateStats();
            host.Play("spec");
            host.Play("wait:4.5");
            Assert.Equal(new[] { 600f }, log.Direct(host.monsters[0]));
        }

        [Fact]
        public void GroundedSkillsAreRefusedInTheAir()
        {
            // Two seconds after the utility the player is still airborne, which lets the test
            // check that grounded skills are refused.
            var host = Game.Play("run", "util", "wait:2.2");
            Assert.False(host.player.characterMotor.isGrounded);
            Assert.Equal("GenericCharacterMain", host.player.State("Body"));
            Assert.False(host.player.skillLocator.special.CanExecute());
            Assert.False(host.player.skillLocator.secondary.CanExecute());
        }

        [Fact]
        public void ElegantBlowArcsToThePointSlamsAndEmpowers()
        {
            using var log = new DamageLog();
            // The enemy given 14 stands near the aimed point 12 units ahead.
            var host = Game.Play("run:m2alt", "enemy@0,14", "aim@0,0,12", "m2:0.5", "wait:0.1");
            Assert.Equal("SecondaryAlt", host.player.State("Body"));
            host.Play("wait:2");
            var p = host.player.transform.position;
            // The player must land within 2.5 units of the aimed point on the ground plane.
            Assert.True(new Vector2(p.x, p.z - 12f).magnitude < 2.5f);
            Assert.True(host.player.characterMotor.isGrounded);
            Assert.Equal(new[] { 75f }, log.Direct(host.monsters[0]));
            Assert.True(host.player.HasBuff(Prefabs.power));
            // After the slam the power buff is on and damage reads 18.
            Assert.Equal(18f, host.player.damage, 3);
            host.Play("m2");
            host.Play("wait:0.04");
            Assert.Equal("GenericCharacterMain", host.player.State("Body"));
        }

        [Fact]
        public void ElegantBlowWithNoGroundInSightIsRefunded()
        {
            // The aim points upward, so there is no ground in sight.
            var host = Game.Play("run:m2alt", "aim@0,10,10", "m2:0.5", "wait:1");
            // The player must not move, and the secondary stock stays at 1, meaning the charge is
            // refunded.
            Assert.Equal(Vector3.zero, host.player.footPosition);
            Assert.Equal(1, host.player.skillLocator.secondary.stock);
            Assert.Equal("GenericCharacterMain", host.player.State("Body"));
        }

        [Fact]
        public void ChargeAndFireLeapsAimsAndOverheats()
        {
            using var log = new DamageLog();
            var host = Game.Play("run", "enemy@0,20", "aim@0,1,20", "util", "wait:0.5");
            Assert.Equal("UtilityAim", host.player.State("Body"));
            // Half a second in, the player is more than 5 units up and in the aiming state.
            Assert.True(host.player.footPosition.y > 5f);
            host.Play("wait:2.5");
            Assert.Equal(new[] { 40f }, log.Direct(host.monsters[0]));
            // The 40 hit also applies overheat, with more than 6.5 s left when checked.
            Assert.True(host.monsters[0].GetTimedBuffRemaining(Prefabs.overheat) > 6.5f);
            host.Play("util");
            Assert.Equal(0, host.player.skillLocator.utility.stock);
            // Pressing the utility again at 0.6 s must move straight to the fire state.
            host = Game.Play("run", "util", "wait:0.6", "util", "wait:0.04");
            Assert.Equal("UtilityFire", host.player.State("Body"));
        }

        [Fact]
        public void CruelSunGrowsAtTheHandThenWeakens()
        {
            using var log = new DamageLog();
            var host = Game.Play("run:utilalt", "enemy@0,15", "aim@0,1,15", "util", "wait:1.3");
            Assert.Equal("UtilityAlt", host.player.State("Slide"));
            Assert.Equal("GenericCharacterMain", host.player.State("Body"));
            // Single also asserts that exactly one such projectile exists.
            var sun = (EventProjectileBehaviour)Resources.FindObjectsOfTypeAll<EventProjectileBehaviour>().Single();
            // The projectile still sits at its parent's position and scaling is still enabled, so
            // it is growing at the hand.
            Assert.Equal(sun.parent.position, sun.transform.position);
            Assert.True(sun.scale.enabled);
            host.Play("wait:1.7");
            var monster = host.monsters[0];
            Assert.Equal(new[] { 60f }, log.Direct(monster));
            Assert.True(monster.HasBuff(Prefabs.weak));
            Assert.Equal(0f, monster.armor);
            // The weak buff leaves the monster with 0 armor, 6.6 damage and 5 move speed.
            Assert.Equal(6.6f, monster.damage, 3);
            Assert.Equal(5f, monster.moveSpeed, 3);
            host.Play("util");
            Assert.Equal(0, host.player.skillLocator.utility.stock);
            host.Play("wait:7");
            // The sound count is taken before the recast so that only sounds posted after it are
            // searched.
            int posted = AkSoundEngine.posted.Count;
            host.Play("util");
            Assert.Equal("UtilityAlt", host.player.State("Slide"));
            // A recast after the wait enters the Slide state again but must not post the release
            // sound for the player.
            Assert.DoesNotContain(AkSoundEngine.posted.Skip(posted), s => s.target == host.player.gameObject && Equals(s.eventId, Sounds.Play_Escanor_ChargeAndFire_Release));
        }

        [Fact]
        public void HookRejectsTheSidesBlowOnAnEnemyTheFrontBlowHit()
        {
            using var log = new DamageLog();
            var host = Game.Play("run", "enemy@0,20,30");
            var monster = host.monsters[0];
            var info = new DamageInfo { attacker = host.player.gameObject, damage = 120f };
            R2API.DamageAPI.AddModdedDamageType(info, Prefabs.go);
            monster.healthComponent.TakeDamage(info);
            // The goHit buff is added between two identical hits. The first hit is logged as 100
            // and the second is rejected, so only one hit appears in the log.
            monster.AddTimedBuff(Prefabs.goHit, 0.1f);
            monster.healthComponent.TakeDamage(info);
            Assert.Equal(new[] { 100f }, log.Direct(monster));
            Assert.True(info.rejected);
        }

        [Fact]
        public void HookDoublesFireOnOverheatedEnemies()
        {
            using var log = new DamageLog();
            var host = Game.Play("run", "enemy@0,20,30");
            var monster = host.monsters[0];
            DotController.InflictDot(monster.gameObject, host.player.gameObject, DotController.DotIndex.Burn, 0.2f);
            host.Play("wait:0.2");
            monster.AddBuff(Prefabs.overheat);
            DotController.InflictDot(monster.gameObject, host.player.gameObject, DotController.DotIndex.Burn, 0.2f);
            host.Play("wait:0.2");
            // The first burn tick deals 1 damage; the second, applied while overheated, deals 2.
            Assert.Equal(new[] { 1f, 2f }, log.Dot(monster));
            var info = new DamageInfo { attacker = host.player.gameObject, damage = 12f };
            R2API.DamageAPI.AddModdedDamageType(info, Prefabs.overheatDMG);
            // Overheat is removed before the 12-damage hit, so the check below shows the hit
            // itself applies overheat again, while being logged as 20.
            monster.RemoveBuff(Prefabs.overheat);
            monster.healthComponent.TakeDamage(info);
            Assert.Equal(new[] { 20f }, log.Direct(monster));
            Assert.True(monster.HasBuff(Prefabs.overheat));
        }
    }
}
