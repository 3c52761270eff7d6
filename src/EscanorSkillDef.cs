/*
 * A skill definition that adds extra checks on top of the base readiness and execution rules.
 * OnAssigned caches the skill locator, EscanorBehaviour and character motor for each slot, and
 * IsExecutable reads that cache. As a result, both CanExecute and IsReady fail while the
 * behaviour's canExecute is false.
 */
using RoR2;
using RoR2.Networking;
using RoR2.Skills;
using EntityStates;
using R2API;
using R2API.Networking;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Bindings;

namespace Escanor
{
    class EscanorSkillDef : SkillDef
    {
        private class InstanceData : BaseSkillInstanceData
        {
            public SkillLocator skillLocator;
            public EscanorBehaviour behaviour;
            public CharacterMotor motor;
        }

        public override BaseSkillInstanceData OnAssigned([NotNull] GenericSkill skillSlot)
        {
            return new InstanceData
            {
                skillLocator = skillSlot.GetComponent<SkillLocator>(),
                behaviour = skillSlot.GetComponent<EscanorBehaviour>(),
                motor = skillSlot.GetComponent<CharacterMotor>()
            };
        }

        /// <summary>
        /// Returns true when any cached component is missing, so the checks never block a body that
        /// lacks them. The secondary named ESCANOR_M2 and the special named ESCANOR_SPEC also need
        /// a grounded motor. An airborne ESCANOR_M2 returns false even when canExecute is true.
        /// Every other slot depends on canExecute alone.
        /// </summary>
        internal static bool IsExecutable([NotNull] GenericSkill skillSlot)
        {
            // The cast relies on OnAssigned having run for this slot.
            InstanceData instanceData = (InstanceData)skillSlot.skillInstanceData;
            EscanorBehaviour behaviour = instanceData.behaviour;
            SkillLocator skillLocator = instanceData.skillLocator;
            CharacterMotor currentMotor = instanceData.motor;

            if (skillLocator && behaviour && currentMotor)
            {
                if (skillSlot == skillLocator.primary)
                {
                }
                if (skillSlot == skillLocator.secondary)
                {
                    if (skillSlot.skillNameToken == "ESCANOR_M2")
                    {
                        return behaviour.canExecute && currentMotor.isGrounded;
                    }
                }
                if (skillSlot == skillLocator.utility)
                {
                }
                if (skillSlot == skillLocator.special)
                {
                    if (skillSlot.skillNameToken == "ESCANOR_SPEC")
                    {
                        return behaviour.canExecute && currentMotor.isGrounded;
                    }
                }
                return behaviour.canExecute;
            }
            return true;
        }

        public override bool CanExecute([NotNull] GenericSkill skillSlot)
        {
            return IsExecutable(skillSlot) && base.CanExecute(skillSlot);
        }

        public override bool IsReady([NotNull] GenericSkill skillSlot)
        {
            return base.IsReady(skillSlot) && IsExecutable(skillSlot);
        }
    }
}
