using RoR2;
using RoR2.Skills;
using UnityEngine.Bindings;

namespace Escanor
{
    /// <summary>
    /// Skill definition for TheOne that blocks skills unless TheOneBehaviour allows them.
    /// </summary>
    class OneSkillDef : SkillDef
    {
        private class InstanceData : BaseSkillInstanceData
        {
            public SkillLocator skillLocator;
            public TheOneBehaviour behaviour;
            public CharacterMotor motor;
        }

        /// <summary>
        /// Components are looked up once per slot and kept in the instance data.
        /// </summary>
        public override BaseSkillInstanceData OnAssigned([NotNull] GenericSkill skillSlot)
        {
            return new InstanceData
            {
                skillLocator = skillSlot.GetComponent<SkillLocator>(),
                behaviour = skillSlot.GetComponent<TheOneBehaviour>(),
                motor = skillSlot.GetComponent<CharacterMotor>()
            };
        }

        internal static bool IsExecutable([NotNull] GenericSkill skillSlot)
        {
            InstanceData instanceData = (InstanceData)skillSlot.skillInstanceData;
            TheOneBehaviour behaviour = instanceData.behaviour;
            SkillLocator skillLocator = instanceData.skillLocator;
            CharacterMotor currentMotor = instanceData.motor;

            // When any of the components is missing, the skill is not gated here at all.
            if (skillLocator && behaviour && currentMotor)
            {
                if (skillSlot == skillLocator.utility)
                {
                    if (skillSlot.skillNameToken == "THEONE_UTIL")
                    {
                        // The utility also needs a current target, which OneUtility reads on
                        // entry.
                        return behaviour.canExecute && behaviour.target;
                    }
                }
                if (skillSlot == skillLocator.special)
                {
                    if (skillSlot.skillNameToken == "THEONE_SPEC")
                    {
                        // The special is once-only: OneSpecial sets specialUsed when it starts.
                        return behaviour.canExecute && !behaviour.specialUsed;
                    }
                }
                return behaviour.canExecute;
            }
            return true;
        }

        public override bool CanExecute([NotNull] GenericSkill skillSlot)
        {
            // CanExecute and IsReady both apply the same gate, so the HUD readiness matches
            // whether the skill can fire.
            return IsExecutable(skillSlot) && base.CanExecute(skillSlot);
        }

        public override bool IsReady([NotNull] GenericSkill skillSlot)
        {
            return base.IsReady(skillSlot) && IsExecutable(skillSlot);
        }
    }
}
