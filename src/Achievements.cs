/*
 * Registers the mastery unlockable and defines the achievement that grants it. RegisterUnlockables
 * builds an UnlockableDef through NewUnlockable, which adds the name and description language
 * tokens and registers the def with R2API. MasteryUnlockable is tied to that def by the identifier
 * string in its attribute. The achievement follows the local user's body and counts either the
 * base or the transformed body as meeting the character requirement.
 */
using System;
using R2API;
using RoR2;
using RoR2.Achievements;
using UnityEngine;
using UnityEngine.Networking;

namespace Escanor
{
    public static class Achievements
    {
        /// <summary>
        /// Set by RegisterUnlockables and null until that runs.
        /// </summary>
        internal static UnlockableDef masteryUnlock;

        public static void RegisterUnlockables()
        {
            masteryUnlock = NewUnlockable<MasteryUnlockable>("MASTERY", Assets.MainAssetBundle.LoadAsset<Sprite>("portrait"), "ESCANOR: Mastery", "As Escanor, beat the game or obliterate on Monsoon.");
        }

        /// <summary>
        /// Tokens are built from the identifier. "MASTERY" gives ACHIEVEMENT_ESCANOR_MASTERY_NAME,
        /// _DESCRIPTION and the cached name ACHIEVEMENT_ESCANOR_MASTERY_UNLOCKABLE_ID, which must
        /// match the second argument of RegisterAchievement on the achievement class.
        /// </summary>
        private static UnlockableDef NewUnlockable<T>(string achievementIdentifier, Sprite icon, string title, string description) where T : BaseAchievement
        {
            string prefix = "ACHIEVEMENT_ESCANOR_";
            UnlockableDef unlockableDef = ScriptableObject.CreateInstance<UnlockableDef>();
            string langName = prefix + achievementIdentifier + "_NAME";
            string langDesc = prefix + achievementIdentifier + "_DESCRIPTION";
            LanguageAPI.Add(langName, title);
            LanguageAPI.Add(langDesc, description);
            // The strings are looked up each time the function runs, so the text follows the
            // current language. The same function serves as both the how-to-unlock string and the
            // unlocked string.
            Func<string> func = () => Language.GetStringFormatted("UNLOCKED_FORMAT", Language.GetString(langName), Language.GetString(langDesc));
            unlockableDef.cachedName = prefix + achievementIdentifier + "_UNLOCKABLE_ID";
            
            unlockableDef.getHowToUnlockString = func;
            unlockableDef.getUnlockedString = func;
            
            unlockableDef.achievementIcon = icon;

            unlockableDef.sortScore = 200;
            unlockableDef.hidden = false;

            ContentAddition.AddUnlockableDef(unlockableDef);

            return unlockableDef;
        }

        [RegisterAchievement("ESCANOR_MASTERY", "ACHIEVEMENT_ESCANOR_MASTERY_UNLOCKABLE_ID", null, null)]
        public class MasteryUnlockable : BasePerSurvivorClearGameMonsoonAchievement
        {
            private BodyIndex FindBodyIndex(string bodyName)
            {
                return BodyCatalog.FindBodyIndex(bodyName);
            }

            public override BodyIndex LookUpRequiredBodyIndex()
            {
                return FindBodyIndex("EscanorBody");
            }

            public override void OnInstall()
            {
                base.OnInstall();
                base.requiredBodyIndex = FindBodyIndex("EscanorBody");
                // OnUninstall removes this handler so it does not stay attached to the local user.
                base.localUser.onBodyChanged += BodyChangedForBodyRequirement;
            }

            public override void OnUninstall()
            {
                base.OnUninstall();
                base.localUser.onBodyChanged -= BodyChangedForBodyRequirement;
            }

            private void BodyChangedForBodyRequirement()
            {
                if (base.localUser.cachedMaster)
                {
                    CharacterBody body = base.localUser.cachedMaster.GetBody();
                    if (body)
                    {
                        // Either body counts, so the requirement stays met after the body is
                        // swapped to TheOneBody mid-run through EscanorBehaviour.CmdTransformBody.
                        base.meetsBodyRequirement = body.bodyIndex == FindBodyIndex("TheOneBody") || body.bodyIndex == FindBodyIndex("EscanorBody");
                        _meetsBodyRequirement = base.meetsBodyRequirement;
                    }
                }
            }
        }
    }
}
