/*
 * Holds the sound event IDs for this character, stored as uint values. They are passed to
 * AkSoundEngine.PostEvent together with the game object that plays them, as UtilityAlt does with
 * Play_Escanor_VO_CruelSun and Play_Escanor_ChargeAndFire_Release. Each field is static readonly,
 * so callers read it through the class name, with no instance needed.
 */
namespace Escanor
{
    internal class Sounds
    {
        /// <summary>
        /// The entries with VO in their names come first; the ones after them are named for hits,
        /// swings, a slam and a release.
        /// </summary>
        public static readonly uint Play_Escanor_VO_MithrixInsult = 504589184u;
        public static readonly uint Play_Escanor_VO_EscanorGrunt1 = 2010891488u;
        public static readonly uint Play_Escanor_VO_TheOneLaugh = 2260472140u;
        public static readonly uint Play_Escanor_VO_ChargeAndFire = 2269863029u;
        public static readonly uint Play_Escanor_VO_GameOver = 2817101006u;
        public static readonly uint Play_Escanor_VO_CruelSun = 3013037385u;
        public static readonly uint Play_Escanor_VO_BlazingSun = 3199136239u;
        public static readonly uint Play_Escanor_VO_DivineSword = 3225202454u;
        public static readonly uint Play_Escanor_VO_EscanorTaunt1 = 3958416786u;
        public static readonly uint Play_Escanor_VO_EscanorLaugh = 4104191690u;
        public static readonly uint Play_Escanor_VO_EscanorGrunts = 2010891426u;
        public static readonly uint Play_Escanor_VO_ElegantBlow = 2092075284u;
        public static readonly uint Play_Escanor_VO_Secondaries = 3440061592u;
        /// <summary>
        /// The IDs are used exactly as written; a changed value makes PostEvent target a different
        /// event.
        /// </summary>
        public static readonly uint Play_Escanor_Supernova_Hit = 576355443u;
        public static readonly uint Play_Escanor_Superslash_Hit = 992777828u;
        public static readonly uint Play_Escanor_BlazingSun_Hit = 1982661261u;
        public static readonly uint Play_Escanor_ElegantBlow_Slam = 2717481048u;
        public static readonly uint Play_Escanor_ChargeAndFire_Release = 2807349247u;
        public static readonly uint Play_Escanor_DivineSword_Hit = 3298161992u;
        public static readonly uint Play_Escanor_Punch_Hit = 31725564u;
        public static readonly uint Play_Escanor_Slash_Hit = 49534335u;
        public static readonly uint Play_Escanor_Punch_Swing = 626274713u;
        public static readonly uint Play_Escanor_Slash_Swing = 1646158250u;
    }

}
