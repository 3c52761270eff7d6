/*
 * Turns Escanor into The One by waiting 361 seconds, then checks one skill per test through
 * DamageLog totals, positions, buffs and burn stacks. The tests cover a double punch that ignites,
 * a slash that dashes and then burns threefold, Supernova teleporting to the tracked enemy,
 * Supernova refused with no enemy in aim, and Divine Sword, which keeps health full, hides and
 * then shows the axe, and burns the whole stage only once.
 */
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;

namespace Escanor.Tests
{
    public class TheOneTests
    {
        [Fact]
        public void TheOnePunchesTwiceWithIgnite()
        {
            // Disposing at the end of the method unhooks TakeDamage, so later tests do not keep
            // recording.
            using var log = new DamageLog();
            var host = Game.Play("run", "enemy@0,3,30", "enemy@0,-5,30", "wait:361", "m1:0.9", "wait:1");
            Assert.Equal("TheOneBody", host.player.name);
            // Direct leaves out damage over time and zero losses, so exactly two 280 hits land on
            // the first monster, while the second gets none.
            Assert.Equal(new[] { 280f, 280f }, log.Direct(host.monsters[0]));
            Assert.True(host.monsters[0].HasBuff(RoR2Content.Buffs.OnFire));
            Assert.Empty(log.Direct(host.monsters[1]));
        }

        [Fact]
        public void SuperSlashDashesThenBurnsThreefold()
        {
            using var log = new DamageLog();
            var host = Game.Play("run", "enemy@0,10,30", "wait:361", "m2", "wait:0.9");
            // At 0.9 seconds the player has not yet left z = 0 to two decimal places; the dash
            // follows within the next two seconds.
            Assert.Equal(0f, host.player.transform.position.z, 2);
            host.Play("wait:2");
            Assert.True(host.player.transform.position.z > 1f);
            Assert.Equal(new[] { 525f }, log.Direct(host.monsters[0]));
            // Single demands exactly one burn stack, carrying a multiplier of 3.
            Assert.Equal(3f, host.monsters[0].GetComponent<DotController>().dotStackList.Single().damageMultiplier);
        }

        [Fact]
        public void SupernovaTeleportsToTheTrackedEnemyAndBurnsTheCone()
        {
            using var log = new DamageLog();
            var host = Game.Play("run", "enemy@0,12,100", "enemy@25,0,100", "wait:361", "aim@0,1,12");
            // Aiming along the z axis makes the first monster the tracked target, not the one off
            // to the side.
            Assert.Equal(host.monsters[0].healthComponent, host.player.GetComponent<TheOneBehaviour>().target.healthComponent);
            host.Play("util");
            host.Play("wait:2");
            Assert.True(Vector3.Distance(host.player.footPosition, host.monsters[0].transform.position) < 1f);
            // The teleport ends within a unit of the target, which takes a single 2100 hit.
            Assert.Equal(new[] { 2100f }, log.Direct(host.monsters[0]));
            Assert.Empty(log.Direct(host.monsters[1]));
        }

        [Fact]
        public void SupernovaWithNoEnemyInAimIsRefused()
        {
            // Aiming backwards leaves no enemy to track, so the utility skill is pressed with no
            // target.
            var host = Game.Play("run", "enemy@0,12,30", "wait:361", "aim@0,1,-12", "wait:0.2", "util", "wait:0.04");
            Assert.Null(host.player.GetComponent<TheOneBehaviour>().target);
            // The stock stays at 1 and the body machine stays in its main state, so nothing was
            // spent or entered.
            Assert.Equal(1, host.player.skillLocator.utility.stock);
            Assert.Equal("GenericCharacterMain", host.player.State("Body"));
        }

        [Fact]
        public void DivineSwordIsInvincibleThrowsTheAxeAndBurnsTheWholeStageOnce()
        {
            var host = Game.Play("run", "enemy@0,30,30", "enemy@30,0,30", "enemy@-30,0,30", "wait:361", "spec", "burn", "wait:2");
            var axe = host.player.modelLocator.modelTransform.GetComponent<ChildLocator>().FindChild("weapon").gameObject;
            Assert.False(axe.activeSelf);
            host.Play("wait:3.5");
            // Health is still 750, The One's maximum, despite the burn applied during the skill.
            Assert.Equal(750f, host.player.healthComponent.health);
            Assert.True(axe.activeSelf);
            foreach (var monster in host.monsters)
                Assert.Equal(500f / 3 / 5, monster.GetComponent<DotController>().dotStackList.Single().damageMultiplier);
            host.Play("wait:1.5");
            // A second use 1.5 seconds later does not enter a skill state, and the special can no
            // longer execute.
            host.Play("spec");
            host.Play("wait:0.04");
            Assert.Equal("GenericCharacterMain", host.player.State("Body"));
            Assert.False(host.player.skillLocator.special.CanExecute());
        }
    }
}
