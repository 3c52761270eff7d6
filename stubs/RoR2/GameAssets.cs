// Stand-in for the game's own assets, served by Addressables and LegacyResourcesAPI by their paths: each is built
// plainly, with just the components and children that the mod reads. An unknown path fails, as in the game.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using KinematicCharacterController;
using R2API;
using RoR2.Projectile;
using RoR2.Skills;
using RoR2.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace RoR2
{
    public static class GameAssets
    {
        private static readonly Dictionary<string, Object> built = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Func<Object>> factories = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase)
        {
            ["RoR2/Base/Commando/CommandoBody.prefab"] = CommandoBody,
            ["Prefabs/CharacterBodies/CommandoBody"] = () => Get<GameObject>("RoR2/Base/Commando/CommandoBody.prefab"),
            ["RoR2/Base/Lemurian/LemurianBody.prefab"] = LemurianBody,
            ["RoR2/Base/Merc/MercMonsterMaster.prefab"] = () => Master("MercMonsterMaster", false),
            ["RoR2/Base/Lemurian/LemurianMaster.prefab"] = () => Master("LemurianMaster", false),
            ["RoR2/Base/Core/PlayerMaster.prefab"] = () => Master("PlayerMaster", true),
            ["RoR2/Base/Commando/matCommandoDualies.mat"] = () => new Material { name = "matCommandoDualies" },
            ["RoR2/Base/Common/ccpStandardMelee.asset"] = () => new CharacterCameraParams { name = "ccpStandardMelee" },
            ["RoR2/DLC1/VoidRaidCrab/ppLocalVoidRaidBossJointBreak.asset"] = () => new PostProcessProfile { name = "ppLocalVoidRaidBossJointBreak" },
            ["RoR2/Base/UI/SimpleDotCrosshair.prefab"] = () => Asset("SimpleDotCrosshair"),
            ["RoR2/Base/Common/VFX/GenericFootstepDust.prefab"] = () => Effect("GenericFootstepDust"),
            ["RoR2/Base/Common/VFX/OmniImpactVFXSlash.prefab"] = () => Effect("OmniImpactVFXSlash"),
            ["RoR2/Base/Merc/OmniImpactVFXSlashMerc.prefab"] = () => Effect("OmniImpactVFXSlashMerc"),
            ["RoR2/Base/Loader/OmniImpactVFXLoader.prefab"] = () => Effect("OmniImpactVFXLoader"),
            ["RoR2/Base/LemurianBruiser/OmniExplosionVFXLemurianBruiserFireballImpact.prefab"] = () => Effect("OmniExplosionVFXLemurianBruiserFireballImpact"),
            ["RoR2/Base/Parent/ParentSlamEffect.prefab"] = () => Effect("ParentSlamEffect"),
            ["RoR2/Base/Beetle/BeetleGuardGroundSlam.prefab"] = () => Effect("BeetleGuardGroundSlam"),
            ["RoR2/Base/Common/VFX/FireworkExplosion.prefab"] = () => Effect("FireworkExplosion"),
            ["RoR2/Base/Grandparent/GrandParentSunSpawn.prefab"] = () => Effect("GrandParentSunSpawn"),
            ["RoR2/Base/Mage/MuzzleflashMageFireLarge.prefab"] = () => Effect("MuzzleflashMageFireLarge"),
            ["RoR2/Base/Common/VFX/ScorchMarkProjector.prefab"] = ScorchMark,
            ["prefabs/effects/muzzleflashes/muzzleflashengigrenade"] = () => Effect("MuzzleflashEngiGrenade"),
            ["RoR2/Base/Lemurian/FlamebreathEffect.prefab"] = () => { var g = Asset("FlamebreathEffect"); g.AddComponent<ScaleParticleSystemDuration>(); Child(g, "Flames").AddComponent<ParticleSystem>(); return g; },
            ["RoR2/Base/Huntress/HuntressArrowRainIndicator.prefab"] = () => { var g = Asset("HuntressArrowRainIndicator"); Child(g, "Mesh").AddComponent<MeshRenderer>(); return g; },
            ["RoR2/Base/Huntress/HuntressTrackingIndicator.prefab"] = () => Asset("HuntressTrackingIndicator"),
            ["RoR2/Base/LemurianBruiser/LemurianBigFireball.prefab"] = () => Projectile("LemurianBigFireball", "RoR2/Base/LemurianBruiser/LemurianBigFireballGhost.prefab", 60f, true),
            ["RoR2/Base/LemurianBruiser/LemurianBigFireballGhost.prefab"] = () => Ghost("LemurianBigFireballGhost"),
            ["RoR2/Base/Grandparent/GrandparentMiniBoulder.prefab"] = () => Projectile("GrandparentMiniBoulder", "RoR2/Base/Grandparent/GrandparentMiniBoulderGhost.prefab", 40f, true),
            ["RoR2/Base/Grandparent/GrandparentMiniBoulderGhost.prefab"] = () => Ghost("GrandparentMiniBoulderGhost"),
            ["RoR2/Base/Brother/BrotherSunderWave.prefab"] = SunderWave,
            ["RoR2/Base/Brother/BrotherSunderWaveGhost.prefab"] = () => Ghost("BrotherSunderWaveGhost"),
            ["RoR2/Base/UI/HUDSimple.prefab"] = Hud,
            ["RoR2/Base/Teleporters/TeleportOutController.prefab"] = () => { var g = Asset("TeleportOutController"); var c = g.AddComponent<TeleportOutController>(); c.bodyGlowParticles = Child(g, "BodyGlowParticles").AddComponent<ParticleSystem>(); return g; },
        };

        /// <summary>Registers the game's assets with Addressables and its own bodies with the catalog, once.</summary>
        public static void Init()
        {
            if (Addressables.provider != null) return;
            Addressables.provider = path => Load(path);
            BodyCatalog.bodies.Add(Get<GameObject>("RoR2/Base/Commando/CommandoBody.prefab"));
            BodyCatalog.bodies.Add(Get<GameObject>("RoR2/Base/Lemurian/LemurianBody.prefab"));
        }

        public static T Get<T>(string path) where T : Object
        {
            Init();
            return Load(path) as T ?? throw new UnityEngine.AddressableAssets.InvalidKeyException(path);
        }

        private static Object Load(string path)
        {
            if (built.TryGetValue(path, out var asset)) return asset;
            if (!factories.TryGetValue(path, out var factory)) return null;
            return built[path] = factory();
        }

        private static GameObject Asset(string name) => new GameObject(name, true);
        private static GameObject Child(GameObject parent, string name, Vector3 localPosition = default)
        {
            var g = new GameObject(name, true);
            g.transform.SetParent(parent.transform, false);
            g.transform.localPosition = localPosition;
            return g;
        }

        private static GameObject Effect(string name)
        {
            var g = Asset(name);
            g.AddComponent<EffectComponent>();
            g.AddComponent<DestroyOnTimer>().duration = 2f;
            g.AddComponent<VFXAttributes>();
            Child(g, "Particles").AddComponent<ParticleSystem>();
            EffectCatalog.effects.Add(g);
            return g;
        }

        private static GameObject ScorchMark()
        {
            var g = Effect("ScorchMarkProjector");
            g.AddComponent<Projector>().material = new Material { name = "matScorchMark" };
            return g;
        }

        private static GameObject Ghost(string name)
        {
            var g = Asset(name);
            g.AddComponent<ProjectileGhostController>();
            Child(g, "Mesh").AddComponent<MeshRenderer>();
            return g;
        }

        private static GameObject Projectile(string name, string ghostPath, float speed, bool singleTarget)
        {
            var g = Asset(name);
            g.layer = LayerIndex.projectile.intVal;
            g.AddComponent<NetworkIdentity>();
            g.AddComponent<ProjectileController>().ghostPrefab = Get<GameObject>(ghostPath);
            g.AddComponent<ProjectileDamage>();
            g.AddComponent<ProjectileSimple>().desiredForwardSpeed = speed;
            var rb = g.AddComponent<Rigidbody>();
            rb.useGravity = false;
            g.AddComponent<SphereCollider>().radius = 0.5f;
            if (singleTarget) g.AddComponent<ProjectileSingleTargetImpact>();
            return g;
        }

        private static GameObject SunderWave()
        {
            var g = Projectile("BrotherSunderWave", "RoR2/Base/Brother/BrotherSunderWaveGhost.prefab", 30f, false);
            Object.DestroyImmediate(g.GetComponent<SphereCollider>());
            Object.DestroyImmediate(g.GetComponent<Rigidbody>());
            var box = Child(g, "Hitbox", new Vector3(0, 1, 0));
            box.transform.localScale = new Vector3(4, 3, 2);
            var group = g.AddComponent<HitBoxGroup>();
            group.groupName = "Wave";
            group.hitBoxes = new[] { box.AddComponent<HitBox>() };
            g.AddComponent<ProjectileOverlapAttack>();
            g.GetComponent<ProjectileSimple>().lifetime = 2f;
            return g;
        }

        private static GameObject Master(string name, bool player)
        {
            var g = Asset(name);
            g.AddComponent<NetworkIdentity>();
            var m = g.AddComponent<CharacterMaster>();
            m.teamIndex = player ? TeamIndex.Player : TeamIndex.Monster;
            if (player) g.AddComponent<PlayerCharacterMasterController>();
            else m.bodyPrefab = Get<GameObject>("RoR2/Base/Lemurian/LemurianBody.prefab");
            return g;
        }

        private static EntityStateMachine Machine(GameObject g, string name, Type initial, Type main)
        {
            var esm = g.AddComponent<EntityStateMachine>();
            esm.customName = name;
            esm.initialStateType = new SerializableEntityStateType(initial);
            esm.mainStateType = new SerializableEntityStateType(main);
            return esm;
        }

        private static GameObject CommandoBody()
        {
            var g = Asset("CommandoBody");
            g.AddComponent<NetworkIdentity>();
            var body = g.AddComponent<CharacterBody>();
            body.baseNameToken = "COMMANDO_BODY_NAME";
            body.baseMaxHealth = 110; body.levelMaxHealth = 33; body.baseDamage = 12; body.levelDamage = 2.4f; body.baseMoveSpeed = 7; body.baseAttackSpeed = 1; body.baseCrit = 1;
            g.AddComponent<TeamComponent>();
            g.AddComponent<HealthComponent>();
            g.AddComponent<InputBankTest>();
            g.AddComponent<CharacterMotor>();
            g.AddComponent<KinematicCharacterMotor>();
            Machine(g, "Body", typeof(GenericCharacterMain), typeof(GenericCharacterMain));
            Machine(g, "Weapon", typeof(Idle), typeof(Idle));
            Machine(g, "Slide", typeof(Idle), typeof(Idle));
            g.AddComponent<CharacterDirection>();
            g.AddComponent<Rigidbody>();
            g.AddComponent<CameraTargetParams>();
            g.AddComponent<Interactor>();
            g.AddComponent<InteractionDriver>();
            g.AddComponent<SfxLocator>();
            g.AddComponent<SetStateOnHurt>();
            g.AddComponent<CharacterDeathBehavior>();
            g.AddComponent<SkillLocator>();
            for (int i = 0; i < 4; i++)
            {
                var family = new SkillFamily { variants = new[] { new SkillFamily.Variant { skillDef = new SkillDef { activationStateMachineName = "Weapon", activationState = new SerializableEntityStateType(typeof(Idle)) } } } };
                g.AddComponent<GenericSkill>()._skillFamily = family;
            }
            var modelBase = Child(g, "ModelBase", new Vector3(0, -0.91f, 0));
            Child(g, "CameraPivot", new Vector3(0, 1.2f, 0));
            body.aimOriginTransform = Child(g, "AimOrigin", new Vector3(0, 0.5f, 0)).transform;
            var model = Child(modelBase, "mdlCommandoDualies");
            var renderer = Child(model, "CommandoMesh").AddComponent<SkinnedMeshRenderer>();
            var characterModel = model.AddComponent<CharacterModel>();
            characterModel.body = body;
            characterModel.baseRendererInfos = new[] { new CharacterModel.RendererInfo { renderer = renderer, defaultMaterial = Get<Material>("RoR2/Base/Commando/matCommandoDualies.mat") } };
            var locator = g.AddComponent<ModelLocator>();
            locator.modelTransform = model.transform;
            locator.modelBaseTransform = modelBase.transform;
            return g;
        }

        /// <summary>The game's Lemurian: 80 health and 24 more a level, armour 20, standing still.</summary>
        private static GameObject LemurianBody()
        {
            var g = Asset("LemurianBody");
            g.AddComponent<NetworkIdentity>();
            var body = g.AddComponent<CharacterBody>();
            body.baseNameToken = "LEMURIAN_BODY_NAME";
            body.baseMaxHealth = 80; body.levelMaxHealth = 24; body.baseDamage = 11; body.levelDamage = 2.2f; body.baseArmor = 20; body.baseMoveSpeed = 7; body.baseAttackSpeed = 1;
            body.radius = 1f;
            g.AddComponent<TeamComponent>();
            g.AddComponent<HealthComponent>();
            Machine(g, "Body", typeof(GenericCharacterMain), typeof(GenericCharacterMain));
            g.AddComponent<CharacterDeathBehavior>().deathStateMachine = g.GetComponent<EntityStateMachine>();
            g.GetComponent<CharacterDeathBehavior>().deathState = new SerializableEntityStateType(typeof(GenericCharacterDeath));
            var modelBase = Child(g, "ModelBase");
            var model = Child(modelBase, "mdlLemurian");
            Child(model, "LemurianMesh").AddComponent<SkinnedMeshRenderer>();
            model.AddComponent<CharacterModel>().body = body;
            var hurtbox = Child(model, "HurtBox", new Vector3(0, 1f, 0));
            hurtbox.layer = LayerIndex.entityPrecise.intVal;
            var capsule = hurtbox.AddComponent<CapsuleCollider>();
            capsule.radius = 1f; capsule.height = 2.5f;
            var hb = hurtbox.AddComponent<HurtBox>();
            hb.healthComponent = g.GetComponent<HealthComponent>();
            hb.isBullseye = true;
            var group = model.AddComponent<HurtBoxGroup>();
            group.hurtBoxes = new[] { hb };
            group.mainHurtBox = hb;
            hb.hurtBoxGroup = group;
            var locator = g.AddComponent<ModelLocator>();
            locator.modelTransform = model.transform;
            locator.modelBaseTransform = modelBase.transform;
            return g;
        }

        /// <summary>The HUD, with the health bar the way the game builds it: five images, and the health texts.</summary>
        private static GameObject Hud()
        {
            var g = Asset("HUDSimple");
            var hud = g.AddComponent<HUD>();
            var panel = Child(g, "MainContainer");
            hud.mainUIPanel = panel;
            var bar = Child(Child(panel, "BottomLeftCluster"), "HealthbarRoot");
            bar.AddComponent<HealthBar>();
            bar.AddComponent<Image>();
            foreach (var n in new[] { "BackgroundPanel", "DelayedFill", "HealthFill", "ShieldFill" }) Child(bar, n).AddComponent<Image>();
            var text = Child(bar, "HealthText");
            text.AddComponent<TextMeshProUGUI>().text = "/";
            Child(text, "CurrentHealthText").AddComponent<TextMeshProUGUI>();
            Child(text, "FullHealthText").AddComponent<TextMeshProUGUI>();
            return g;
        }
    }
}
