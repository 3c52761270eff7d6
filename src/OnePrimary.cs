/*
 * Primary attack state that sets punch before the shared entry logic runs. It gives a combo damage
 * coefficient of 4, ignites on hit and uses Skill interrupt priority.
 */
using RoR2;
using RoR2.Networking;
using EntityStates;

namespace Escanor
{
    class OnePrimary : Primary
    {

        public override void OnEnter()
        {
            punch = true;
            base.OnEnter();
        }

        public override float comboDamageCoefficient()
        {
            return 4f;
        }

        public override DamageType damageType()
        {
            return DamageType.IgniteOnHit;
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
