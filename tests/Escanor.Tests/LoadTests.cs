/*
 * Checks that loading the plugin fills the game's catalogs with Escanor and The One (survivors,
 * skill variants, skins, text tokens) and that a played run spawns Escanor through its spawn state
 * into the main state. Test parallelization is switched off for the whole assembly, so tests that
 * read these static catalogs run one after another.
 */
using System.Linq;
using Example;
using RoR2;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Escanor.Tests
{
    public class LoadTests
    {
        [Fact]
        public void LoadingRegistersBodiesSurvivorsSkillsSkinsAndTokens()
        {
            Host.LoadPlugin();
            var escanor = BodyCatalog.FindBodyPrefab("EscanorBody");
            var theOne = BodyCatalog.FindBodyPrefab("TheOneBody");
            Assert.NotNull(escanor);
            Assert.NotNull(theOne);
            // ToDictionary throws on a repeated cachedName, so a survivor registered twice fails
            // the test here.
            var survivors = SurvivorCatalog.allSurvivorDefs.ToDictionary(s => s.cachedName);
            Assert.False(survivors["ESCANOR_NAME"].hidden);
            Assert.True(survivors["THEONE_NAME"].hidden);
            var skills = escanor.GetComponent<SkillLocator>();
            // Assert.Equal compares the sequences in order, so the variant order in each skill
            // family matters as well as the tokens.
            Assert.Equal(new[] { "ESCANOR_M2", "ESCANOR_M2Alt" }, skills.secondary.skillFamily.variants.Select(v => v.skillDef.skillNameToken));
            Assert.Equal(new[] { "ESCANOR_UTIL", "ESCANOR_UTILALT" }, skills.utility.skillFamily.variants.Select(v => v.skillDef.skillNameToken));
            Assert.Equal(2, BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("EscanorBody")).Length);
            Assert.Equal(2, BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex("TheOneBody")).Length);
            Assert.Equal("Escanor", Language.GetString("ESCANOR_NAME"));
            Assert.Equal("Sunshine", Language.GetString("ESCANOR_PASSIVE_NAME"));
        }

        [Fact]
        public void ARunSpawnsEscanorThroughItsSpawnStateIntoTheMainState()
        {
            var host = new Host();
            host.Play("run");
            var body = host.player;
            Assert.Equal("EscanorBody", body.name);
            Assert.Equal("EscanorSpawnState", body.GetComponent<EntityStateMachine>().state.GetType().Name);
            Assert.Equal(250f, body.healthComponent.health);
            Assert.Equal(12f, body.damage);
            // A tenth of a second is enough for the spawn state to hand over to the main state.
            host.Play("wait:0.1");
            Assert.Equal("GenericCharacterMain", body.GetComponent<EntityStateMachine>().state.GetType().Name);
        }
    }
}
