// The host's part: BepInEx's loading of the plugin, and the game's run, driven by the tokens of README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BepInEx;
using RoR2;
using RoR2.UI;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Builds a scripted Risk of Rain 2 run for the Escanor mod and plays it one token at a time.
    /// The BepInEx plugin is loaded once and shared by every Host. Play splits a token into a name
    /// and an argument. Most tokens drive the world through Step, which feeds the held keys and the
    /// aim point to the player's input bank before each engine step, and StartRun resets that
    /// state. After each token, Report prints the time, the player, the monsters and any sounds
    /// posted since the last report.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// Static so that the plugin's GameObject is created once, whatever the number of Host
        /// instances; LoadPlugin uses it as its guard.
        /// </summary>
        private static GameObject manager;
        private readonly Action<string> print;
        /// <summary>
        /// How many entries of AkSoundEngine.posted earlier reports have already printed, so each
        /// report lists only the newer ones.
        /// </summary>
        private int soundsPrinted;
        /// <summary>
        /// Null means the player aims straight along +z.
        /// </summary>
        private Vector3? aimPoint;
        /// <summary>
        /// Names of the skill keys (m1, m2, util, spec) that Step reports as down.
        /// </summary>
        private readonly HashSet<string> held = new HashSet<string>();
        /// <summary>
        /// The last controller made by the teleport token, which PlayerDetails checks to print the
        /// glow state.
        /// </summary>
        private TeleportOutController teleport;

        public CharacterMaster playerMaster;
        public readonly List<CharacterBody> monsters = new List<CharacterBody>();
        public HUD hud;
        public CharacterBody player => playerMaster ? playerMaster.GetBody() : null;

        public Host(Action<string> print = null)
        {
            // With no printer given, reports are discarded.
            this.print = print ?? (_ => { });
            LoadPlugin();
        }

        /// <summary>As BepInEx does: finds the BepInPlugin class of the mod's assembly and adds it to a GameObject, whose Awake loads the mod.</summary>
        public static void LoadPlugin()
        {
            if (manager) return;
            GameAssets.Init();
            manager = new GameObject("BepInEx_Manager");
            // The plugin is the first type of the mod's assembly that derives from BaseUnityPlugin
            // and carries BepInPlugin; First throws if there is none.
            var plugin = typeof(Escanor.MainPlugin).Assembly.GetTypes().First(t => typeof(BaseUnityPlugin).IsAssignableFrom(t) && t.GetCustomAttribute<BepInPlugin>() != null);
            manager.AddComponent(plugin);
        }

        public void Play(string token)
        {
            // Splits at the first colon: "m1:0.5" gives name "m1" and arg "0.5", while "run" and
            // "enemy@3,4" have no colon and get a null arg.
            var (name, arg) = token.Contains(':') ? (token.Substring(0, token.IndexOf(':')), token.Substring(token.IndexOf(':') + 1)) : (token, null);
            // Any token other than run starts a default run first if no player master exists yet.
            if (!playerMaster && name != "run") StartRun("");
            switch (name)
            {
                case "run": StartRun(arg ?? ""); break;
                // A skill key with no argument is held for one fixed step, and "m2:1" holds it for
                // one second.
                case "m1": case "m2": case "util": case "spec": Hold(name, arg == null ? Time.fixedDeltaTime : Parse(arg)); break;
                case "wait": Steps(Parse(arg)); break;
                case "clear": Run.instance.BeginGameOver(new GameEndingDef { isWin = true }); break;
                case "teleport":
                    teleport = Object.Instantiate(GameAssets.Get<GameObject>("RoR2/Base/Teleporters/TeleportOutController.prefab")).GetComponent<TeleportOutController>();
                    teleport.Networktarget = player.gameObject;
                    teleport.OnStartClient();
                    break;
                case "mithrix": new GameObject("BrotherEncounter, Phase 4").AddComponent<BossGroup>().OnDefeatedServer(); break;
                // Burns the first monster, so at least one enemy token must come before this one.
                case "burn": DotController.InflictDot(player.gameObject, monsters[0].gameObject, DotController.DotIndex.Burn, 4f, 1f); break;
                default:
                    // The numbers after '@' are split on commas: "enemy@3,4,5" gives a level 5
                    // monster at (3, 0, 4), and "aim@1,2,3" aims at (1, 2, 3).
                    var v = token.Substring(token.IndexOf('@') + 1).Split(',').Select(Parse).ToArray();
                    if (name.StartsWith("enemy@")) AddMonster(new Vector3(v[0], 0, v[1]), v.Length > 2 ? v[2] : 1);
                    else if (name.StartsWith("aim@")) aimPoint = new Vector3(v[0], v[1], v[2]);
                    else throw new ArgumentException($"unknown token '{token}'");
                    break;
            }
            // Every token, including run, ends with a report.
            Report();
        }

        /// <summary>
        /// The invariant culture makes "0.5" parse the same on any system locale.
        /// </summary>
        private static float Parse(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>A new run on Monsoon: the player's Escanor at the origin facing +z, on a flat stage.</summary>
        public void StartRun(string picks)
        {
            Engine.ClearScene(manager);
            monsters.Clear();
            aimPoint = null;
            held.Clear();
            // A fixed seed, so that runs given the same tokens roll the same numbers.
            RoR2Application.rng = new Xoroshiro128Plus(0);
            var run = new GameObject("Run");
            run.AddComponent<Run>().selectedDifficulty = DifficultyIndex.Hard;
            run.AddComponent<GlobalEventManager>();
            run.AddComponent<Stage>();
            var sceneInfo = run.AddComponent<SceneInfo>();
            sceneInfo.groundNodes = ScriptableObject.CreateInstance<RoR2.Navigation.NodeGraph>();
            // 81 ground nodes on a 9 by 9 grid spaced 10 apart: i = 0 gives (-40, 0, -40), i = 40
            // gives the origin and i = 80 gives (40, 0, 40).
            sceneInfo.groundNodes.nodes = Enumerable.Range(0, 81).Select(i => new RoR2.Navigation.NodeGraph.Node { position = new Vector3(i % 9 * 10 - 40, 0, i / 9 * 10 - 40) }).ToArray();

            var survivor = SurvivorCatalog.allSurvivorDefs.First(s => s.cachedName == "ESCANOR_NAME");
            playerMaster = Object.Instantiate(GameAssets.Get<GameObject>("RoR2/Base/Core/PlayerMaster.prefab")).GetComponent<CharacterMaster>();
            playerMaster.bodyPrefab = survivor.bodyPrefab;
            var bodyIndex = BodyCatalog.FindBodyIndex(survivor.bodyPrefab);
            var user = LocalUserManager.GetFirstLocalUser();
            // Picks are comma separated, and empty entries are skipped so that "" selects none;
            // skill slot 1 is the secondary, slot 2 the utility, and variant 1 is the alternative
            // to the default 0.
            foreach (var pick in picks.Split(',').Where(p => p.Length > 0))
            {
                if (pick == "m2alt") playerMaster.loadout.bodyLoadoutManager.SetSkillVariant(bodyIndex, 1, 1);
                else if (pick == "utilalt") playerMaster.loadout.bodyLoadoutManager.SetSkillVariant(bodyIndex, 2, 1);
                else if (pick == "holy") playerMaster.loadout.bodyLoadoutManager.SetSkinIndex(bodyIndex, 1);
                else throw new ArgumentException($"unknown pick '{pick}'");
            }
            // The loadout check runs against the first local user's profile before the body is
            // spawned, so a locked choice never reaches the body.
            playerMaster.loadout.EnforceUnlockables(user.userProfile);
            // A requested holy skin that is back at index 0 after the check shows that it was
            // locked.
            if (picks.Split(',').Contains("holy") && playerMaster.loadout.bodyLoadoutManager.GetSkinIndex(bodyIndex) == 0)
                print("refused: the Holy Knight skin is locked");
            user.SetMaster(playerMaster);
            hud = Object.Instantiate(GameAssets.Get<GameObject>("RoR2/Base/UI/HUDSimple.prefab")).GetComponent<HUD>();
            hud.targetMaster = playerMaster;
            // Spawns at the origin, then sets the body's feet, rather than its centre, on the
            // origin.
            TeleportHelper.TeleportBody(playerMaster.SpawnBody(Vector3.zero, Quaternion.identity), Vector3.zero);
            Step();
        }

        public CharacterBody AddMonster(Vector3 position, float level)
        {
            var master = Object.Instantiate(GameAssets.Get<GameObject>("RoR2/Base/Lemurian/LemurianMaster.prefab")).GetComponent<CharacterMaster>();
            // The master's level is copied to the body at spawn, so it has to be set before
            // SpawnBody.
            master.level = level;
            var body = master.SpawnBody(position, Quaternion.identity);
            monsters.Add(body);
            return body;
        }

        /// <summary>Holds a key for the given seconds (one step at least); it is released by the steps that follow.</summary>
        private void Hold(string key, float seconds)
        {
            held.Add(key);
            // Even a zero or negative time holds the key for one step.
            Steps(Mathf.Max(seconds, Time.fixedDeltaTime));
            // The key is dropped here, but the input bank only sees the release when the next Step
            // pushes the states again.
            held.Remove(key);
        }

        public void Steps(float seconds)
        {
            // The time is rounded to a whole number of fixed steps: 0.1 s at 0.02 s per step gives
            // 5 steps, and any time under half a step gives none.
            for (int i = Mathf.RoundToInt(seconds / Time.fixedDeltaTime); i > 0; i--) Step();
        }

        /// <summary>One step of 0.02 s: the player's inputs, as the game reads them from the keys, then the world.</summary>
        private void Step()
        {
            var body = player;
            if (body)
            {
                var input = body.inputBank;
                // Pushing a state on every step keeps wasDown one step behind, so justPressed
                // holds only on the first step a key is down.
                input.skill1.PushState(held.Contains("m1"));
                input.skill2.PushState(held.Contains("m2"));
                input.skill3.PushState(held.Contains("util"));
                input.skill4.PushState(held.Contains("spec"));
                input.moveVector = Vector3.zero;
                // The aim points from the body's aim origin toward aimPoint, or along +z when no
                // aim token has been given.
                input.aimDirection = aimPoint.HasValue ? aimPoint.Value - body.aimOrigin : Vector3.forward;
            }
            Engine.Step();
        }

        private void Report()
        {
            print($"time {Time.time:0.00}");
            var body = player;
            if (body) print("player " + Describe(body) + PlayerDetails(body));
            foreach (var m in monsters) print("monster " + Describe(m) + (m.healthComponent.alive ? " alive" : " dead"));
            // Only the sounds posted since the last report are listed, each as its field name or
            // raw id, followed by the name of its target or "?".
            var sounds = AkSoundEngine.posted.Skip(soundsPrinted).Select(s => SoundName(s.eventId) + "@" + (s.target ? s.target.name : "?")).ToList();
            soundsPrinted = AkSoundEngine.posted.Count;
            print("sounds " + (sounds.Count == 0 ? "-" : string.Join(" ", sounds)));
        }

        private static string Describe(CharacterBody b)
        {
            // A timed buff shows its remaining seconds, as in "bdOnFire(3.50s)", and a buff with
            // no timer shows its name alone.
            var buffs = b.activeBuffs.Select(d => d.name + (b.GetTimedBuffRemaining(d) > 0 ? $"({b.GetTimedBuffRemaining(d):0.00}s)" : "")).ToList();
            var burn = b.GetComponent<BurnEffectController>();
            // "on" only when every flame instance has its particle shape enabled, which includes
            // the case of no instances at all; bodies without a burn controller print nothing
            // here.
            var flames = burn ? $" burnShape {(burn.burnEffectInstances.All(f => f.GetComponent<ParticleSystem>().shape.enabled) ? "on" : "off")}" : "";
            return $"{b.name} pos {b.transform.position} hp {b.healthComponent.health:0.##}/{b.maxHealth:0.##} buffs [{string.Join(" ", buffs)}]{flames}";
        }

        private string PlayerDetails(CharacterBody b)
        {
            // Each state machine of the body, printed as its custom name, an equals sign and the
            // name of its current state's type.
            var machines = string.Join(" ", b.GetComponents<EntityStateMachine>().Select(m => $"{m.customName}={m.state?.GetType().Name}"));
            var s = b.skillLocator;
            var stocks = $"m1 {s.primary.stock} m2 {s.secondary.stock} util {s.utility.stock} spec {s.special.stock}";
            var model = b.modelLocator.modelTransform;
            var worn = string.Join(",", model.GetComponentsInChildren<SkinnedMeshRenderer>().Select(r => r.name));
            // The text named CurrentHealthText whose grandparent is PowerupBar, printed as "" when
            // the HUD has none.
            var bar = hud.GetComponentsInChildren<TextMeshProUGUI>().FirstOrDefault(t => t.name == "CurrentHealthText" && t.transform.parent.parent.name == "PowerupBar");
            var tracker = b.GetComponent<HuntressTracker>();
            var target = tracker && tracker.trackingTarget ? tracker.trackingTarget.healthComponent.body.name + " " + tracker.trackingTarget.healthComponent.body.transform.position : "none";
            var line = $" {machines} stocks [{stocks}] skin {b.skinIndex} ({worn}) sunshine \"{(bar ? bar.text : "")}\" target {target}";
            // The glow state is printed only for the body that the last teleport controller
            // targets.
            if (teleport && teleport.Networktarget == b.gameObject) line += $" glowShape {(teleport.bodyGlowParticles.shape.enabled ? "on" : "off")}";
            return line;
        }

        /// <summary>
        /// Maps each public static field of Escanor.Sounds by its value; every field has to hold a
        /// uint, and two fields with the same value make ToDictionary throw.
        /// </summary>
        private static readonly Dictionary<uint, string> soundNames = typeof(Escanor.MainPlugin).Assembly.GetType("Escanor.Sounds").GetFields(BindingFlags.Static | BindingFlags.Public)
            .ToDictionary(f => (uint)f.GetValue(null), f => f.Name);
        /// <summary>
        /// Ids that are not uints or are not in the map print as their own ToString.
        /// </summary>
        public static string SoundName(object id) => id is uint u && soundNames.TryGetValue(u, out var n) ? n : id.ToString();
    }
}
