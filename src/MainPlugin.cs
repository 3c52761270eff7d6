/*
 * Registers a playable Risk of Rain 2 survivor as a BepInEx plugin built on R2API, plus a second,
 * hidden powered-up body. Awake runs every setup step once, in a fixed order. It loads assets and
 * unlockables, then builds the normal body by cloning the Commando body and grafting a bundled
 * model onto it. Next it registers entity states and builds that body's skills. It then builds the
 * powered-up body through the same CreatePrefab path and overrides its stats and skills. Finally
 * it registers both survivors and installs hooks. The two static prefab fields are the shared
 * state: each skill setup reads one of them and RegisterCharacter reads both, so they must be
 * assigned before those calls run.
 */
using BepInEx;
using BepInEx.Configuration;
using EntityStates;
using KinematicCharacterController;
using R2API;
using R2API.Networking;
using R2API.Networking.Interfaces;
using R2API.Utils;
using RoR2;
using RoR2.Skills;
using RoR2.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Permissions;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using static R2API.ContentAddition;

[module: UnverifiableCode]
#pragma warning disable CS0618

namespace Escanor
{
    /// <summary>
    /// BepInEx refuses to load this plugin unless each HardDependency module is present, and loads
    /// those modules first. EveryoneMustHaveMod makes R2API require the mod on every player in a
    /// multiplayer lobby, while DifferentModVersionsAreOk lets their versions differ.
    /// </summary>
    [BepInDependency("com.bepis.r2api.language", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.loadout", BepInDependency.DependencyFlags.HardDependency)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.DifferentModVersionsAreOk)]
    [BepInDependency("com.bepis.r2api.content_management", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.networking", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.damagetype", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin(MODUID, MODNAME, VERSION)]
    [BepInDependency("com.bepis.r2api.prefab", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.recalculatestats", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.sound", BepInDependency.DependencyFlags.HardDependency)]
    public class MainPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// MODUID is the BepInPlugin GUID. Other plugins refer to this one by it, and BepInEx names
        /// the plugin's config file after it, so changing it breaks both.
        /// </summary>
        public const string MODUID = "com.Garterio.Escanor";
        public const string MODNAME = "Escanor";
        public const string VERSION = "1.0.0";

        public const string SURVIVORNAME = "Escanor";
        /// <summary>
        /// Prefix for this body's language tokens. CreatePrefab builds "ESCANOR_NAME" and
        /// "ESCANOR_SUBTITLE" from it, and RegisterCharacter and the skill setups register those
        /// same keys as literal strings, so the two must stay in step.
        /// </summary>
        public const string SURVIVORNAMEKEY = "ESCANOR";

        public const string BIGSURVIVORNAME = "The One";
        /// <summary>
        /// Prefix for the powered-up body's tokens. It also acts as a selector: CreatePrefab passes
        /// nameKey == BIGSURVIVORNAMEKEY into both skin definitions, and PrimarySetup picks
        /// OneSkillDef for any key other than SURVIVORNAMEKEY.
        /// </summary>
        public const string BIGSURVIVORNAMEKEY = "THEONE";

        /// <summary>
        /// RGB components in the 0 to 1 range, roughly a saturated yellow. The value is used for
        /// characterBody.bodyColor and as the primaryColor of both SurvivorDefs.
        /// </summary>
        private static readonly Color characterColor = new Color(1f, 0.79608f, 0.09412f);

        // Our character, our big personality
        public static GameObject characterPrefab;

        // Our 'King Form'
        public static GameObject characterPowerupPrefab;

        /// <summary>
        /// Unity calls this once when the plugin loads. Each step depends on the ones before it:
        /// CreatePrefab reads bundle assets and Achievements.masteryUnlock, the skill setups read
        /// characterPrefab, and RegisterCharacter reads both prefabs.
        /// </summary>
        private void Awake()
        {
            // Assets.MainAssetBundle is read throughout CreatePrefab and the skill setups for
            // models, sprites and portraits, so it has to be populated before any of them.
            Assets.PopulateAssets();

            // CreatePrefab reads Achievements.masteryUnlock when it builds the second skin, so
            // unlockables must be registered before either body is made.
            Achievements.RegisterUnlockables();

            Prefabs.CreatePrefabs();

            // "escanor" is both the asset name loaded from the bundle and the prefix for the
            // cloned object names ("escanorBody", "escanorMaster"). The bodyName argument later
            // renames the body object to "EscanorBody".
            characterPrefab = CreatePrefab("escanor", "EscanorBody", SURVIVORNAMEKEY);
            // CreatePrefab registers only the AI master, so each body is registered by its caller.
            // The powered-up body gets its own AddBody call in SetupPowerupBody.
            AddBody(characterPrefab);
            // GetComponent returns the first EntityStateMachine, which is the same machine
            // CreatePrefab gave GenericCharacterMain as its main state and used for death. This
            // body therefore starts in EscanorSpawnState, while the powered-up body is given
            // FastSpawnState instead.
            characterPrefab.GetComponent<EntityStateMachine>().initialStateType = new SerializableEntityStateType(typeof(EscanorSpawnState));

            // Register entity states
            RegisterStates();

            // Base Starting skills
            SkillSetup(); 

            // The One Skills
            SetupPowerupBody();


            // This must follow SetupPowerupBody, because both SurvivorDefs take their bodyPrefab
            // and display model from the two static prefabs.
            RegisterCharacter();

            // Runs last, after both bodies, their skills and the survivor registrations exist.
            Hook.Hooks();//hooks for this specific character
        }

        /// <summary>
        /// Builds one complete survivor body. It clones the Commando body to inherit its
        /// components, deletes Commando's model parts, and parents the bundled model under a new
        /// ModelBase. It then rewires each inherited component to the new transforms and sets the
        /// stats, skins, hurtbox, hitboxes and an AI master cloned from Merc. Both bodies go
        /// through here, so any change applies to both unless SetupPowerupBody overrides it
        /// afterwards.
        /// </summary>
        internal static GameObject CreatePrefab(string modelName, string bodyName, string nameKey)
        {
            // Clone the base body of the commando
            GameObject commandoPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion();

            // The true argument asks PrefabAPI to register the clone for networking so it can be
            // spawned in multiplayer. The object name comes out as modelName + "Body", for example
            // "escanorBody".
            var body = PrefabAPI.InstantiateClone(commandoPrefab, modelName + "Body", true);
            body.AddComponent<EscanorBehaviour>();
            // localPlayerAuthority lets the owning client, rather than only the server, have
            // authority over this body's networked state.
            body.GetComponent<NetworkIdentity>().localPlayerAuthority = true;

            // Destroy the cloned model base, camera pivot and aim origin; our own are built below
            Destroy(body.transform.Find("ModelBase").gameObject);
            Destroy(body.transform.Find("CameraPivot").gameObject);
            Destroy(body.transform.Find("AimOrigin").gameObject);


            // The bundle object itself receives components here and later (CharacterModel,
            // HurtBoxGroup, AimAnimator, FootstepHandler, ModelSkinController). Its ChildLocator
            // must expose a child named "collider" that carries a CapsuleCollider, which is read
            // further down.
            var model = Assets.MainAssetBundle.LoadAsset<GameObject>(modelName);
            model.AddComponent<AnimationEventBehaviour>();
            var childLocator = model.GetComponent<ChildLocator>();

            // The new ModelBase sits 0.94 units below the body origin, and the model's own root is
            // placed at the ModelBase origin. SetupPowerupBody later scales this object by 1.25
            // for the larger form.
            var modelBase = new GameObject("ModelBase");
            modelBase.transform.parent = body.transform;
            modelBase.transform.localPosition = new Vector3(0f, -0.94f, 0.0f);
            modelBase.transform.localRotation = Quaternion.identity;
            modelBase.transform.localScale = Vector3.one;

            // Define our aim origin
            var aimOrigin = new GameObject("AimOrigin");
            aimOrigin.transform.parent = modelBase.transform;
            // The aim origin is a child of ModelBase, so its height from the body origin is 2 -
            // 0.94 = 1.06. The powered-up body moves it to 2.7 inside a ModelBase scaled by 1.25,
            // which gives 2.7 * 1.25 - 0.94 = 2.435.
            aimOrigin.transform.localPosition = new Vector3(0f, 2f, 0f);
            aimOrigin.transform.localRotation = Quaternion.identity;
            aimOrigin.transform.localScale = Vector3.one;

            // modelTransform is what ModelLocator, every hitbox and the skin definitions are
            // anchored to, so it is placed flush with ModelBase with no offset, scale change or
            // rotation.
            var modelTransform = model.transform;
            modelTransform.parent = modelBase.transform;
            modelTransform.localPosition = Vector3.zero;
            modelTransform.localScale = Vector3.one;
            modelTransform.localRotation = Quaternion.identity;

            // CharacterDirection turns targetTransform (the new ModelBase) toward the move
            // direction at 720 degrees per second, so a half-turn of 180 degrees takes 0.25 s.
            // driveFromRootRotation is off, so animation does not steer that rotation.
            CharacterDirection characterDirection = body.GetComponent<CharacterDirection>();
            characterDirection.moveVector = Vector3.zero;
            characterDirection.targetTransform = modelBase.transform;
            characterDirection.overrideAnimatorForwardTransform = null;
            characterDirection.rootMotionAccumulator = null;
            characterDirection.modelAnimator = model.GetComponentInChildren<Animator>();
            characterDirection.driveFromRootRotation = false;
            characterDirection.turnSpeed = 720f;

            var characterBody = body.GetComponent<CharacterBody>();
            // Setting a component's name renames its GameObject, so the clone called "escanorBody"
            // becomes the bodyName passed in, "EscanorBody" for the normal body.
            characterBody.name = bodyName;
            // The tokens are built from nameKey, for example "ESCANOR" + "_NAME", and must match
            // keys registered through LanguageAPI elsewhere in this class.
            characterBody.baseNameToken = nameKey + "_NAME";
            characterBody.subtitleNameToken = nameKey + "_SUBTITLE";
            // This is a plain assignment, not an OR, so any flags inherited from Commando are
            // replaced with ImmuneToExecutes alone.
            characterBody.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            characterBody.rootMotionInMainState = false;
            characterBody.mainRootSpeed = 0;
            // Each stat grows by its level value once per level beyond the first. Max health at
            // level 5 is 250 + 40 * 4 = 410, and damage at level 5 is 12 + 2.4 * 4 = 21.6.
            characterBody.baseMaxHealth = 250f;
            characterBody.levelMaxHealth = 40f;
            characterBody.baseRegen = 2.5f;
            characterBody.levelRegen = 0.25f;
            characterBody.baseMaxShield = 0f;
            characterBody.levelMaxShield = 0f;
            // Base speed 6 times the 1.45 sprint multiplier below gives 8.7 while sprinting.
            // levelMoveSpeed 0 keeps speed flat across levels.
            characterBody.baseMoveSpeed = 6;
            characterBody.levelMoveSpeed = 0f;
            characterBody.baseAcceleration = 110f;
            characterBody.baseJumpPower = 15f;
            characterBody.levelJumpPower = 0f;
            characterBody.baseDamage = 12f;
            characterBody.levelDamage = 2.4f;
            characterBody.baseAttackSpeed = 1f;
            characterBody.levelAttackSpeed = 0f;
            characterBody.baseCrit = 1f;
            characterBody.levelCrit = 0f;
            characterBody.baseArmor = 15f;
            characterBody.levelArmor = 1f;
            characterBody.baseJumpCount = 1;
            characterBody.sprintingSpeedMultiplier = 1.45f;
            characterBody.wasLucky = false;
            characterBody.hideCrosshair = false;
            characterBody.aimOriginTransform = aimOrigin.transform;
            characterBody.hullClassification = HullClassification.Human;
            // portraitIcon takes a Texture, so the sprite named "portrait" is loaded and its
            // underlying texture is used.
            characterBody.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("portrait").texture;
            characterBody.isChampion = false;
            characterBody.currentVehicle = null;
            characterBody.skinIndex = 0u;
            characterBody.bodyColor = characterColor;
            characterBody._defaultCrosshairPrefab = Prefabs.Load<GameObject>("RoR2/Base/UI/SimpleDotCrosshair.prefab");

            CharacterMotor characterMotor = body.GetComponent<CharacterMotor>();
            characterMotor.walkSpeedPenaltyCoefficient = 1f;
            characterMotor.characterDirection = characterDirection;
            characterMotor.muteWalkMotion = false;
            // CharacterMotor.mass is set to 160 while the Rigidbody mass further down is 100;
            // these are two separate fields on two components.
            characterMotor.mass = 160f;
            characterMotor.airControl = 0.25f;
            characterMotor.disableAirControlUntilCollision = false;
            characterMotor.generateParametersOnAwake = true;

            InputBankTest inputBankTest = body.GetComponent<InputBankTest>();
            inputBankTest.moveVector = Vector3.zero;

            CameraTargetParams cameraTargetParams = body.GetComponent<CameraTargetParams>();
            // The camera uses the game's standard melee camera parameters. A null
            // cameraPivotTransform means no explicit pivot is supplied here, since the cloned
            // CameraPivot was removed.
            cameraTargetParams.cameraParams = Prefabs.Load<CharacterCameraParams>("RoR2/Base/Common/ccpStandardMelee.asset");
            cameraTargetParams.cameraPivotTransform = null;
            cameraTargetParams.recoil = Vector2.zero;
            cameraTargetParams.dontRaycastToPivot = false;

            ModelLocator modelLocator = body.GetComponent<ModelLocator>();
            // Every transform reference is repointed at the newly built ModelBase and model,
            // because the cloned values referred to the Commando objects removed above.
            modelLocator.modelTransform = modelTransform;
            modelLocator.modelBaseTransform = modelBase.transform;
            modelLocator.dontReleaseModelOnDeath = false;
            modelLocator.autoUpdateModelTransform = true;
            modelLocator.dontDetatchFromParent = false;
            modelLocator.noCorpse = false;
            modelLocator.normalizeToFloor = false;
            modelLocator.preserveModel = false;

            CharacterModel characterModel = model.AddComponent<CharacterModel>();
            // The model must contain at least one MeshRenderer, or mainRenderer.material below
            // throws. Only the first one found becomes the main renderer entry.
            MeshRenderer mainRenderer = model.GetComponentInChildren<MeshRenderer>();
            SkinnedMeshRenderer[] skinnedRenderers = model.GetComponentsInChildren<SkinnedMeshRenderer>();
            List<CharacterModel.RendererInfo> rendererInfos = new List<CharacterModel.RendererInfo>();

            // The main mesh renderer ignores overlays, while the skinned renderers added below
            // accept them. Temporary overlay effects therefore show only on the skinned parts.
            rendererInfos.Add(new CharacterModel.RendererInfo
            {
                renderer = mainRenderer,
                defaultMaterial = Utils.InstantiateMaterial(mainRenderer.material.mainTexture),
                defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                ignoreOverlays = true
            });

            foreach (var item in skinnedRenderers)
            {
                // Contains is case-sensitive. A renderer named "armOutline" still passes this test
                // and gets a renderer info; only names with lowercase "outline" are skipped and
                // keep their bundle materials.
                if (!item.name.Contains("outline"))
                {
                    rendererInfos.Add(new CharacterModel.RendererInfo
                    {
                        renderer = item,
                        defaultMaterial = Utils.InstantiateMaterial(item.material.mainTexture),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false
                    });
                }
            }

            // This one array is used both as the CharacterModel's base renderer infos and in both
            // skin definitions below, so its order and contents must stay consistent with them.
            var rendererInfoArray = rendererInfos.ToArray();
            characterModel.body = characterBody;
            characterModel.baseRendererInfos = rendererInfoArray;
            characterModel.autoPopulateLightInfos = true;
            characterModel.invisibilityCount = 0;
            characterModel.temporaryOverlays = new List<TemporaryOverlay>();
            // SetFieldValue (R2API.Utils) writes the private mainSkinnedMeshRenderer field by
            // reflection. Index 0 requires the model to have at least one SkinnedMeshRenderer, or
            // this line throws.
            characterModel.SetFieldValue("mainSkinnedMeshRenderer", model.GetComponentsInChildren<SkinnedMeshRenderer>()[0]);

            var skinController = model.AddComponent<ModelSkinController>();

            // No separator comes between the key and "BODY", so the tokens are
            // "ESCANORBODY_DEFAULT_SKIN_NAME" and, for the other body,
            // "THEONEBODY_DEFAULT_SKIN_NAME".
            LanguageAPI.Add(nameKey + "BODY_DEFAULT_SKIN_NAME", "Default");
            LanguageAPI.Add(nameKey + "BODY_HOLY_SKIN_NAME", "Holy Knight");

            // The default skin comes first, to match skinIndex 0 set above. Only the holy skin
            // carries Achievements.masteryUnlock; the default has no unlockable. The fifth
            // argument is true only when this call builds the powered-up body.
            skinController.skins = new SkinDef[]
            {
                LoadoutAPI.CreateNewSkinDef(Utils.CreateNewSkinDefInfo(model, nameKey + "BODY_DEFAULT_SKIN_NAME", rendererInfoArray, false, nameKey == BIGSURVIVORNAMEKEY, null)),
                LoadoutAPI.CreateNewSkinDef(Utils.CreateNewSkinDefInfo(model, nameKey + "BODY_HOLY_SKIN_NAME", rendererInfoArray, true, nameKey == BIGSURVIVORNAMEKEY, Achievements.masteryUnlock))
            };

            var healthComponent = body.GetComponent<HealthComponent>();
            // Starting health is set to the level-1 maximum, 250 here. SetupPowerupBody raises it
            // to its own 750.
            healthComponent.health = characterBody.baseMaxHealth;
            healthComponent.shield = 0f;
            healthComponent.barrier = 0f;
            healthComponent.magnetiCharge = 0f;
            healthComponent.body = null;
            healthComponent.dontShowHealthbar = false;
            healthComponent.globalDeathEventChanceCoefficient = 1f;

            var interactor = body.GetComponent<Interactor>();
            interactor.maxInteractionDistance = 3f;

            var interactionDriver = body.GetComponent<InteractionDriver>();
            interactionDriver.highlightInteractor = true;

            var sfxLocator = body.GetComponent<SfxLocator>();
            // The empty strings clear the bark, open and alive-loop sounds inherited from
            // Commando, leaving only the death, landing and fall-damage sounds.
            sfxLocator.deathSound = "Play_ui_player_death";
            sfxLocator.barkSound = "";
            sfxLocator.openSound = "";
            sfxLocator.landingSound = "Play_char_land";
            sfxLocator.fallDamageSound = "Play_char_land_fall_damage";
            sfxLocator.aliveLoopStart = "";
            sfxLocator.aliveLoopStop = "";

            // The Rigidbody is kinematic with gravity off, so it is moved by the
            // KinematicCharacterMotor rather than by physics forces.
            Rigidbody rigidbody = body.GetComponent<Rigidbody>();
            rigidbody.mass = 100f;
            rigidbody.drag = 0f;
            rigidbody.angularDrag = 0f;
            rigidbody.useGravity = false;
            rigidbody.isKinematic = true;
            rigidbody.interpolation = RigidbodyInterpolation.None;
            rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            rigidbody.constraints = RigidbodyConstraints.None;

            // The capsule comes from the bundled model through its ChildLocator, so movement
            // collision and the hurtbox both use the model's own shape.
            CapsuleCollider mainCapsule = childLocator.FindChild("collider").GetComponent<CapsuleCollider>();
            mainCapsule.isTrigger = false;
            mainCapsule.material = null;

            KinematicCharacterMotor kinematicCharacterMotor = body.GetComponent<KinematicCharacterMotor>();
            // These references replace the Commando clone's capsule and controller wiring with
            // this body's motor, the model capsule and the Rigidbody configured above.
            kinematicCharacterMotor.CharacterController = characterMotor;
            kinematicCharacterMotor.Capsule = mainCapsule;
            kinematicCharacterMotor.Rigidbody = rigidbody;
            kinematicCharacterMotor.DetectDiscreteCollisions = false;
            kinematicCharacterMotor.GroundDetectionExtraDistance = 0f;
            kinematicCharacterMotor.MaxStepHeight = 0.2f;
            kinematicCharacterMotor.MinRequiredStepDepth = 0.1f;
            // Slopes up to 55 degrees count as stable ground, and the same limit applies to the
            // angle change between adjacent ground surfaces.
            kinematicCharacterMotor.MaxStableSlopeAngle = 55f;
            kinematicCharacterMotor.MaxStableDistanceFromLedge = 0.5f;
            kinematicCharacterMotor.PreventSnappingOnLedges = false;
            kinematicCharacterMotor.MaxStableDenivelationAngle = 55f;
            kinematicCharacterMotor.RigidbodyInteractionType = RigidbodyInteractionType.None;
            kinematicCharacterMotor.PreserveAttachedRigidbodyMomentum = true;
            kinematicCharacterMotor.HasPlanarConstraint = false;
            kinematicCharacterMotor.PlanarConstraintAxis = Vector3.up;
            kinematicCharacterMotor.StepHandling = StepHandlingMethod.None;
            kinematicCharacterMotor.LedgeHandling = true;
            kinematicCharacterMotor.InteractiveRigidbodyHandling = true;
            kinematicCharacterMotor.SafeMovement = false;

            HurtBoxGroup hurtBoxGroup = model.AddComponent<HurtBoxGroup>();
            // The only hurtbox sits on the movement capsule, on the entityPrecise layer.
            // indexInGroup 0 and bullseyeCount 1 match the single-entry group below, whose one box
            // has isBullseye set.
            HurtBox mainHurtbox = mainCapsule.gameObject.AddComponent<HurtBox>();
            mainHurtbox.gameObject.layer = LayerIndex.entityPrecise.intVal;
            mainHurtbox.healthComponent = healthComponent;
            mainHurtbox.isBullseye = true;
            mainHurtbox.damageModifier = HurtBox.DamageModifier.Normal;
            mainHurtbox.hurtBoxGroup = hurtBoxGroup;
            mainHurtbox.indexInGroup = 0;

            hurtBoxGroup.hurtBoxes = new HurtBox[]
            {
                mainHurtbox
            };
            hurtBoxGroup.mainHurtBox = mainHurtbox;
            hurtBoxGroup.bullseyeCount = 1;

            // The aim animator follows aim within 50 degrees either way in pitch and in yaw.
            AimAnimator aimAnimator = model.AddComponent<AimAnimator>();
            aimAnimator.inputBank = inputBankTest;
            aimAnimator.directionComponent = characterDirection;
            aimAnimator.pitchRangeMax = 50f;
            aimAnimator.pitchRangeMin = -50f;
            aimAnimator.yawRangeMin = -50f;
            aimAnimator.yawRangeMax = 50f;
            aimAnimator.pitchGiveupRange = 30f;
            aimAnimator.yawGiveupRange = 10f;
            aimAnimator.giveupDuration = 3f;

            FootstepHandler footstepHandler = model.AddComponent<FootstepHandler>();
            footstepHandler.baseFootstepString = "Play_player_footstep";
            footstepHandler.sprintFootstepOverrideString = "";
            footstepHandler.enableFootstepDust = true;
            // WaitForCompletion loads the asset synchronously, so the dust prefab is ready before
            // the plugin continues.
            footstepHandler.footstepDustPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Common/VFX/GenericFootstepDust.prefab").WaitForCompletion();

            EntityStateMachine entityStateMachine = characterBody.GetComponent<EntityStateMachine>();
            // Main state for the first EntityStateMachine, which is the machine Awake gives a
            // spawn state and the death behaviour uses.
            entityStateMachine.mainStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));

            CharacterDeathBehavior characterDeathBehavior = body.GetComponent<CharacterDeathBehavior>();
            // Death runs on that same first state machine, so dying replaces whatever state it
            // holds.
            characterDeathBehavior.deathStateMachine = body.GetComponent<EntityStateMachine>();
            characterDeathBehavior.deathState = new SerializableEntityStateType(typeof(GenericCharacterDeath));


            // Each hitbox is parented to modelTransform and then shifted in model space, so it
            // follows the model's rotation and any scale applied to ModelBase.
            Utils.CreateHitbox("Swing", modelTransform, new Vector3(4.5f, 4.5f, 4.8f)).transform.localPosition = new Vector3(0f, 1f, 1.1f);
            Utils.CreateHitbox("Dash", modelTransform, new Vector3(5f, 5f, 5.5f)).transform.localPosition = new Vector3(0f, 1f, 1.1f);

            Utils.CreateHitbox("Fire", modelTransform, new Vector3(8f, 12f, 12f)).transform.localPosition = new Vector3(0f, 5f, 5f);

            Utils.CreateHitbox("Heavy", modelTransform, new Vector3(1.5f, 6f, 7f)).transform.localPosition = new Vector3(0f, 1f, 1.5f);
            // The out parameter returns the HitBoxGroup of "HeavySides" so the next line can add a
            // second box to it.
            Utils.CreateHitbox("HeavySides", modelTransform, new Vector3(2.5f, 6f, 7f), out HitBoxGroup heavyHitboxes).transform.localPosition = new Vector3(-2f, 1, 1.5f);
            // The mirrored box at x = +2 joins the same group as the one at x = -2, so
            // "HeavySides" covers both flanks. The centred "Heavy" box stays a separate group.
            Utils.CreateHitbox(modelTransform, new Vector3(2.5f, 6f, 7f), heavyHitboxes).transform.localPosition = new Vector3(2f, 1f, 1.5f);

            // AI-controlled copies of this body use a master cloned from Merc's monster master.
            // The master object is named modelName + "Master", for example "escanorMaster", and is
            // registered here rather than by the caller.
            GameObject masterObject = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Merc/MercMonsterMaster.prefab").WaitForCompletion(), modelName + "Master", true);//AI is from Merc
            AddMaster(masterObject);

            CharacterMaster characterMaster = masterObject.GetComponent<CharacterMaster>();
            // This ties the new master to this body, so spawning the master spawns this body.
            characterMaster.bodyPrefab = body;

            return body;
        }
        /// <summary>
        /// Builds the powered-up body through CreatePrefab, so it carries everything the normal
        /// body has, including EscanorBehaviour. It then adds TheOneBehaviour, overrides stats,
        /// scale and spawn state, and replaces its skills with its own four.
        /// </summary>
        private void SetupPowerupBody()
        {
            // "theone" must name a model in the bundle. The body object is named "The OneBody"
            // here and renamed to "TheOneBody" a few lines below.
            characterPowerupPrefab = CreatePrefab("theone", "The OneBody", BIGSURVIVORNAMEKEY);
            characterPowerupPrefab.AddComponent<TheOneBehaviour>();
            AddBody(characterPowerupPrefab);



            // Matches the baseNameToken CreatePrefab built from BIGSURVIVORNAMEKEY, "THEONE" +
            // "_NAME".
            LanguageAPI.Add("THEONE_NAME", BIGSURVIVORNAME);

            var characterBody = characterPowerupPrefab.GetComponent<CharacterBody>();

            characterBody.name = "TheOneBody";

            characterBody.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            characterBody.rootMotionInMainState = false;
            characterBody.mainRootSpeed = 0;
            // Compared with the normal body, max health is 3 times higher (750 vs 250), regen 5
            // times (12.5 vs 2.5) and base damage 7 times (84 vs 12). Damage at level 5 is 84 +
            // 2.4 * 4 = 93.6.
            characterBody.baseMaxHealth = 750f;

            characterBody.levelMaxHealth = 40f;
            characterBody.baseRegen = 12.5f;
            characterBody.levelRegen = 0.25f;
            characterBody.baseMaxShield = 0f;
            characterBody.levelMaxShield = 0f;

            characterBody.baseMoveSpeed = 6;
            characterBody.levelMoveSpeed = 0f;
            characterBody.baseAcceleration = 110f;

            characterBody.baseJumpPower = 15f;
            characterBody.levelJumpPower = 0f;
            characterBody.baseDamage = 84f;
            characterBody.levelDamage = 2.4f;

            characterBody.baseAttackSpeed = 1f;
            characterBody.levelAttackSpeed = 0f;
            characterBody.baseCrit = 1f;
            characterBody.levelCrit = 0f;

            characterBody.baseArmor = 15f;
            characterBody.levelArmor = 1f;

            characterBody.baseJumpCount = 1;

            // A multiplier of 1 means sprinting adds no speed; movement stays at 6 either way.
            characterBody.sprintingSpeedMultiplier = 1f;
            characterBody.wasLucky = false;
            characterBody.hideCrosshair = false;
            characterBody.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("bigPortrait").texture;

            //scale
            characterBody.aimOriginTransform.parent.localScale = Vector3.one * 1.25f;
            // The aim origin's parent is ModelBase, so the scale line above enlarges the model and
            // every hitbox under it by 1.25. This position is measured inside that scaled space.
            characterBody.aimOriginTransform.localPosition = new Vector3(0f, 2.7f, 0f);

            // The SetStateOnHurt component inherited from Commando is kept, but this body can no
            // longer be frozen by it.
            characterBody.GetComponent<SetStateOnHurt>().canBeFrozen = false;

            var stateMachine = characterBody.GetComponent<EntityStateMachine>();
            // The powered-up body starts in FastSpawnState, while the normal body starts in
            // EscanorSpawnState.
            stateMachine.initialStateType = new SerializableEntityStateType(typeof(FastSpawnState));

            var healthComponent = characterPowerupPrefab.GetComponent<HealthComponent>();
            // Overwrites the 250 that CreatePrefab set, so this body spawns at its new maximum of
            // 750.
            healthComponent.health = characterBody.baseMaxHealth;

            // DestroyImmediate removes the cloned Commando skills right away. A deferred Destroy
            // would leave them attached while the new GenericSkill components are added below.
            var genericSkills = characterPowerupPrefab.GetComponents<GenericSkill>();
            foreach (var item in genericSkills)
            {
                DestroyImmediate(item);
            }

            // The "THEONE" key makes PrimarySetup create a OneSkillDef, and it registers tokens
            // "THEONE_M1" and "THEONE_M1_DESCRIPTION".
            PrimarySetup(characterPowerupPrefab, BIGSURVIVORNAMEKEY, "Swing Axe foward, dealing <style=cIsDamage>400% damage</style> to nearby enemies.", typeof(OnePrimary));
            OneSecondarySetup();
            OneUtilitySetup();
            OneSpecialSetup();
        }

        /// <summary>
        /// Registers the display tokens and two SurvivorDefs. The first is the selectable survivor;
        /// the second is marked hidden and shares the first one's description, outro and colour.
        /// </summary>
        private void RegisterCharacter()
        {//body flavor                                    
            // Every bullet begins with a cSub style tag and two CRLF pairs, and
            // Environment.NewLine joins the bullets, so each one appears as its own paragraph.
            string bodyDescription = "<style=cSub>\r\n\r\n< ! > Secondary Skills specialize in closing the gap, his pride places him in the midst of the fight!" + Environment.NewLine +
                "<style=cSub>\r\n\r\n< ! > Escanor is a close-quarters fighter, keep an eye out for airborne enemies!" + Environment.NewLine +
                "<style=cSub>\r\n\r\n< ! > Charge and Fire allows you to not only gain some air superiority over your enemies, but also Stun them, perfect for buying valuable time." + Environment.NewLine +
                "<style=cSub>\r\n\r\n< ! > Take advantage of his larger health pool and quicker regeneration to maximize his time in combat!";
            string outro = "..and so he left, standing at the pinnacle of all";
            string outroFailure = "..and so he vanished, the strongest takes his leave";

            // These keys must match the "ESCANOR" + "_NAME" and "_SUBTITLE" tokens CreatePrefab
            // set on the normal body.
            LanguageAPI.Add("ESCANOR_NAME", "Escanor");
            LanguageAPI.Add("ESCANOR_DESCRIPTION", bodyDescription);
            LanguageAPI.Add("ESCANOR_SUBTITLE", "Lion Sin of Pride");
            LanguageAPI.Add("ESCANOR_OUTRO", outro);
            LanguageAPI.Add("ESCANOR_FAIL", outroFailure);

            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.cachedName = "ESCANOR_NAME";
            survivorDef.unlockableDef = null;
            survivorDef.descriptionToken = "ESCANOR_DESCRIPTION";
            survivorDef.primaryColor = characterColor;
            survivorDef.bodyPrefab = characterPrefab;
            // The character-select display model is built from the body prefab's ModelBase, so it
            // shows the same model and scale as the playable body.
            survivorDef.displayPrefab = Utils.NewDisplayModel(characterPrefab.GetComponent<ModelLocator>().modelBaseTransform.gameObject, "EscanorDisplay");
            survivorDef.outroFlavorToken = "ESCANOR_OUTRO";
            // The value controls where this survivor sorts in the character-select list.
            survivorDef.desiredSortPosition = 11f;
            survivorDef.mainEndingEscapeFailureFlavorToken = "ESCANOR_FAIL";

            AddSurvivorDef(survivorDef);

            // The variable is reused for a new instance; the first SurvivorDef was already
            // registered, so it is unaffected.
            survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.cachedName = BIGSURVIVORNAMEKEY + "_NAME";
            survivorDef.unlockableDef = null;
            survivorDef.descriptionToken = "ESCANOR_DESCRIPTION";
            survivorDef.primaryColor = characterColor;
            survivorDef.bodyPrefab = characterPowerupPrefab;
            survivorDef.displayPrefab = Utils.NewDisplayModel(characterPowerupPrefab.GetComponent<ModelLocator>().modelBaseTransform.gameObject, "EscanorDisplay");
            survivorDef.outroFlavorToken = "ESCANOR_OUTRO";
            survivorDef.mainEndingEscapeFailureFlavorToken = "ESCANOR_FAIL";
            // Hidden keeps this entry out of character select, while still registering the
            // powered-up body as a survivor.
            survivorDef.hidden = true;

            AddSurvivorDef(survivorDef);
        }
        /// <summary>
        /// Registers each mod state type through ContentAddition so the game can look it up and
        /// send it over the network. This includes every activation state and both spawn states
        /// this class assigns. The out discard ignores whether each state was newly added.
        /// </summary>
        private void RegisterStates()
        {
            AddEntityState<Primary>(out _);

            AddEntityState<Secondary>(out _);
            AddEntityState<SecondaryFollowup>(out _);
            AddEntityState<SecondaryAltSelect>(out _);
            AddEntityState<SecondaryAlt>(out _);
            AddEntityState<SecondaryAltFollowup>(out _);

            AddEntityState<Utility>(out _);
            AddEntityState<UtilityAim>(out _);
            AddEntityState<UtilityFire>(out _);
            AddEntityState<UtilityAlt>(out _);

            AddEntityState<Special>(out _);
            AddEntityState<SpecialSwing>(out _);
            AddEntityState<SpecialEnd>(out _);
            AddEntityState<EscanorSpawnState>(out _);
            AddEntityState<FastSpawnState>(out _);

            AddEntityState<OnePrimary>(out _);
            AddEntityState<OneSecondary>(out _);
            AddEntityState<OneSecondaryFollowup>(out _);
            AddEntityState<OneUtility>(out _);
            AddEntityState<OneSpecial>(out _);
        }
        /// <summary>
        /// Strips the Commando skills from the normal body, then builds its passive and one skill
        /// slot at a time. It must run after characterPrefab is assigned.
        /// </summary>
        private void SkillSetup()
        {
            // DestroyImmediate removes the cloned skills immediately, so only the GenericSkill
            // components added by the setup calls below remain.
            var genericSkills = characterPrefab.GetComponents<GenericSkill>();
            foreach (var item in genericSkills)
            {
                DestroyImmediate(item);
            }

            PassiveSetup();
            PrimarySetup(characterPrefab, SURVIVORNAMEKEY, "Swing Axe forward, dealing <style=cIsDamage>300% damage</style> to nearby enemies.", typeof(Primary));

            SecondarySetup();

            UtilitySetup();

            SpecialSetup();
        }

        #region The One Skills
        /// <summary>
        /// Same construction as PrimarySetup, for the powered-up body's secondary slot. It runs on
        /// the "Body" state machine with one stock that recharges 7 s after the skill ends.
        /// </summary>
        private void OneSecondarySetup()
        {
            var skillLocator = characterPowerupPrefab.GetComponent<SkillLocator>();
            LanguageAPI.Add("THEONE_M2", "Super Slash");
            LanguageAPI.Add("THEONE_M2_DESCRIPTION", "Launch towards enemies with extreme might. After a short period, scorching flames erupt forward for <style=cIsDamage>750% damage</style>, applying a <style=cIsHealth>300% burn</style>.");

            var skillDef = ScriptableObject.CreateInstance<OneSkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(OneSecondary));
            skillDef.activationStateMachineName = "Body";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 7f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = false;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("SuperSlash");
            skillDef.skillDescriptionToken = "THEONE_M2_DESCRIPTION";
            skillDef.skillName = "THEONE_M2";
            skillDef.skillNameToken = "THEONE_M2";

            AddSkillDef(skillDef);

            // A fresh GenericSkill replaces the destroyed clone in the secondary slot of
            // SkillLocator.
            skillLocator.secondary = characterPowerupPrefab.AddComponent<GenericSkill>();

            var newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            

            // The private backing field is set by reflection because the family is not assigned
            // through a public setter. The property read back on the next line returns this same
            // newFamily, whose one empty variant is filled below.
            skillLocator.secondary.SetFieldValue("_skillFamily", newFamily);
            var secondaryFamily = skillLocator.secondary.skillFamily;

            secondaryFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            // The family is registered only after its variant is filled in.
            AddSkillFamily(secondaryFamily);

        }
        /// <summary>
        /// Builds the powered-up utility slot with the same pattern: one stock and an 8 s cooldown
        /// on the "Body" machine. Its keyword token "ESCANOR_OVERHEAT_KEYWORD" is registered in
        /// UtilitySetup, which runs earlier through SkillSetup.
        /// </summary>
        private void OneUtilitySetup()
        {
            var skillLocator = characterPowerupPrefab.GetComponent<SkillLocator>();
            LanguageAPI.Add("THEONE_UTIL", "Supernova");
            LanguageAPI.Add("THEONE_UTIL_DESCRIPTION", "Locks onto and lunges towards a single enemy, dealing <style=cIsDamage>1500% damage</style> in a fiery cone. Applies <style=cIsDamage>Overheat</style>.");

            var skillDef = ScriptableObject.CreateInstance<OneSkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(OneUtility));
            skillDef.activationStateMachineName = "Body";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 8f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = false;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("Supernova");
            skillDef.skillDescriptionToken = "THEONE_UTIL_DESCRIPTION";
            skillDef.skillName = "THEONE_UTIL";
            skillDef.skillNameToken = "THEONE_UTIL";
            skillDef.keywordTokens = new string[] { "ESCANOR_OVERHEAT_KEYWORD" };


            AddSkillDef(skillDef);

            skillLocator.utility = characterPowerupPrefab.AddComponent<GenericSkill>();

            var newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];


            skillLocator.utility.SetFieldValue("_skillFamily", newFamily);
            var utilityFamily = skillLocator.utility.skillFamily;

            utilityFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            AddSkillFamily(utilityFamily);

        }
        /// <summary>
        /// Builds the powered-up special slot with the same pattern, but its stock does not
        /// recharge over time.
        /// </summary>
        private void OneSpecialSetup()
        {
            var skillLocator = characterPowerupPrefab.GetComponent<SkillLocator>();
            LanguageAPI.Add("THEONE_SPEC", "Divine Sword Escanor");
            LanguageAPI.Add("THEONE_SPEC_DESCRIPTION", "Slices the very air before him with an open hand, scorching all enemies on stage, applying burn for <style=cIsDamage>50000% damage</style>.");

            var skillDef = ScriptableObject.CreateInstance<OneSkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(OneSpecial));
            skillDef.activationStateMachineName = "Body";
            skillDef.baseMaxStock = 1;

            // With both the recharge interval and rechargeStock at 0, the single stock never
            // refills over time. dontAllowPastMaxStocks keeps stock from going above baseMaxStock
            // 1.
            skillDef.baseRechargeInterval = 0;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = false;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = true;

            skillDef.rechargeStock = 0;
            skillDef.dontAllowPastMaxStocks = true;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("DivineSword");
            skillDef.skillDescriptionToken = "THEONE_SPEC_DESCRIPTION";
            skillDef.skillName = "THEONE_SPEC";
            skillDef.skillNameToken = "THEONE_SPEC";

            AddSkillDef(skillDef);

            skillLocator.special = characterPowerupPrefab.AddComponent<GenericSkill>();

            var newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];


            skillLocator.special.SetFieldValue("_skillFamily", newFamily);
            var specialFamily = skillLocator.special.skillFamily;

            specialFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            AddSkillFamily(specialFamily);
        }
        #endregion

        #region Escanor(human) Skills
        /// <summary>
        /// Only the normal body gets a passive. It fills SkillLocator's passive entry with a name,
        /// a description, the "Sunshine" icon and a keyword panel whose token is registered just
        /// above.
        /// </summary>
        private void PassiveSetup()
        {
            var skillLocator = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("THEONE_PASSIVE_KEYWORD", "<style=cKeywordName>The One</style><style=cSub></style>" + Environment.NewLine +
                                                        "<style=cIsDamage>+300% Max Health</style>" + Environment.NewLine +
                                                        "<style=cIsDamage>+700% Base Damage</style>" + Environment.NewLine +
                                                        "<style=cIsDamage>+500% Health Regeneration</style>" + Environment.NewLine +
                                                        "<style=cIsHealth>-1 Base Movement Speed</style>" + Environment.NewLine +
                                                        "<style=cIsHealth>0 Sprint Speed</style>");
            LanguageAPI.Add("ESCANOR_PASSIVE_NAME", "Sunshine");
            LanguageAPI.Add("ESCANOR_PASSIVE_DESCRIPTION", "Every passing moment, his strength rises alongside the sun, and at high noon, it reaches its peak. During that time, for just one minute, he becomes the Invincible Incarnation of Power; he becomes '<style=cIsDamage>The One</style>'.");

            skillLocator.passiveSkill.enabled = true;
            skillLocator.passiveSkill.skillNameToken = "ESCANOR_PASSIVE_NAME";
            skillLocator.passiveSkill.skillDescriptionToken = "ESCANOR_PASSIVE_DESCRIPTION";
            skillLocator.passiveSkill.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("Sunshine");
            skillLocator.passiveSkill.keywordToken = "THEONE_PASSIVE_KEYWORD";
        }

        /// <summary>
        /// Builds the primary slot for either body. Tokens come from nameKey, such as "ESCANOR_M1"
        /// or "THEONE_M1", and both show the name "Divine Axe Rhitta". The activation state is the
        /// type passed in. A new GenericSkill gets a one-variant SkillFamily, and the SkillDef and
        /// family are both registered.
        /// </summary>
        private void PrimarySetup(GameObject prefab, string nameKey, string description, Type type)
        {
            var skillLocator = prefab.GetComponent<SkillLocator>();

            LanguageAPI.Add(nameKey + "_M1", "Divine Axe Rhitta");
            LanguageAPI.Add(nameKey + "_M1_DESCRIPTION", description);

            SkillDef skillDef = null;

            // Exact string match: "ESCANOR" selects EscanorSkillDef, and any other key falls
            // through to OneSkillDef.
            if (nameKey == SURVIVORNAMEKEY)
            {
                skillDef = ScriptableObject.CreateInstance<EscanorSkillDef>();
            }
            else
            {
                skillDef= ScriptableObject.CreateInstance<OneSkillDef>();
            }

            skillDef.activationState = new SerializableEntityStateType(type);
            // The primary runs on the state machine named "Weapon", separate from the "Body"
            // machine used by the other skills, so the two can hold states at the same time.
            skillDef.activationStateMachineName = "Weapon";
            // Max, required and consumed stock are all 0, with no recharge, so the primary can
            // always activate without a cooldown. mustKeyPress false lets a held button keep
            // firing.
            skillDef.baseMaxStock = 0;
            skillDef.baseRechargeInterval = 0f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 0;
            skillDef.requiredStock = 0;
            skillDef.stockToConsume = 0;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("DivineAxeRhitta");
            skillDef.skillDescriptionToken = nameKey + "_M1_DESCRIPTION";
            skillDef.skillName = nameKey+"_M1";
            skillDef.skillNameToken = nameKey + "_M1";

            AddSkillDef(skillDef);

            skillLocator.primary = prefab.AddComponent<GenericSkill>();

            var newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
           

            skillLocator.primary.SetFieldValue("_skillFamily", newFamily);
            var primaryFamily = skillLocator.primary.skillFamily;

            primaryFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            AddSkillFamily(primaryFamily);
        }

        /// <summary>
        /// Builds the normal body's secondary family with two variants. "Blazing Sun" starts
        /// Secondary with a 6 s cooldown. "Elegant Blow" starts SecondaryAltSelect with a 7 s
        /// cooldown and is appended through Utils.AddAlt after the family has been registered.
        /// </summary>
        private void SecondarySetup()
        {
            var skillLocator = characterPrefab.GetComponent<SkillLocator>();
            LanguageAPI.Add("ESCANOR_M2", "Blazing Sun");
            LanguageAPI.Add("ESCANOR_M2_DESCRIPTION", "Burst forward with great speed, gaining <style=cIsDamage>60% movement speed</style> for a short duration, and dealing <style=cIsDamage>150% damage</style> to enemies, before calling upwards a plume of fire for <style=cIsDamage>250% damage</style>.");

            var skillDef = ScriptableObject.CreateInstance<EscanorSkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(Secondary));
            skillDef.activationStateMachineName = "Body";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 6f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = false;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("BlazingSun");
            skillDef.skillDescriptionToken = "ESCANOR_M2_DESCRIPTION";
            skillDef.skillName = "ESCANOR_M2";
            skillDef.skillNameToken = "ESCANOR_M2";
            // "KEYWORD_IGNITE" is not registered anywhere in this class, unlike the mod's own
            // keyword tokens.
            skillDef.keywordTokens = new string[]
            {
                "KEYWORD_IGNITE"
            };


            AddSkillDef(skillDef);

            skillLocator.secondary = characterPrefab.AddComponent<GenericSkill>();

            var newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            

            skillLocator.secondary.SetFieldValue("_skillFamily", newFamily);
            var secondaryFamily = skillLocator.secondary.skillFamily;

            secondaryFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            AddSkillFamily(secondaryFamily);

            LanguageAPI.Add("ESCANOR_M2Alt", "Elegant Blow");
            LanguageAPI.Add("ESCANOR_M2Alt_DESCRIPTION", "Launch into an Arc, landing with great force and dealing <style=cIsDamage>750% damage</style>. Gain <style=cIsDamage>Power Buff</style> for <style=cIsDamage>+50% damage</style>.");

            // The variable now holds a second SkillDef; the first one was already registered and
            // placed in variant 0.
            skillDef = ScriptableObject.CreateInstance<EscanorSkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(SecondaryAltSelect));
            skillDef.activationStateMachineName = "Body";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 7f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = false;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("ElegantBlow");
            skillDef.skillDescriptionToken = "ESCANOR_M2Alt_DESCRIPTION";
            skillDef.skillName = "ESCANOR_M2Alt";
            skillDef.skillNameToken = "ESCANOR_M2Alt";

            AddSkillDef(skillDef);
            Utils.AddAlt(secondaryFamily, skillDef);
        }

        /// <summary>
        /// Builds the normal body's utility family. "Charge and Fire" runs on the "Body" machine.
        /// The alternate "Cruel Sun" runs on the "Slide" machine and does not cancel sprinting.
        /// Both have isCombatSkill false. This method also registers the Overheat keyword token
        /// that OneUtilitySetup reuses.
        /// </summary>
        private void UtilitySetup()
        {
            var skillLocator = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("ESCANOR_OVERHEAT_KEYWORD", "<style=cKeywordName>Overheat</style><style=cSub></style>" +
                                                        "<style=cIsHealth>Fire</style> damage received is <style=cIsDamage>doubled</style>.");

            LanguageAPI.Add("ESCANOR_UTIL", "Charge and Fire");
            LanguageAPI.Add("ESCANOR_UTIL_DESCRIPTION", "Leap vertically into the air, charge a <style=cIsDamage>stunning</style> blast for <style=cIsDamage>200% damage</style>. Applies <style=cIsDamage>Overheat</style>.");

            var skillDef = ScriptableObject.CreateInstance<EscanorSkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(Utility));
            skillDef.activationStateMachineName = "Body";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 6f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = false;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = false;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("ChargeAndFire");
            skillDef.skillDescriptionToken = "ESCANOR_UTIL_DESCRIPTION";
            skillDef.skillName = "ESCANOR_UTIL";
            skillDef.skillNameToken = "ESCANOR_UTIL";
            skillDef.keywordTokens = new string[] { "ESCANOR_OVERHEAT_KEYWORD" };

            

            

            AddSkillDef(skillDef);

            skillLocator.utility = characterPrefab.AddComponent<GenericSkill>();

            var newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];


            skillLocator.utility.SetFieldValue("_skillFamily", newFamily);
            var utilityFamily = skillLocator.utility.skillFamily;

            utilityFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            AddSkillFamily(utilityFamily);

            // Keyword panel text for the alternate utility, referenced by its keywordTokens below.
            LanguageAPI.Add("ESCANOR_WEAKNESS_KEYWORD", "<style=cKeywordName>Weakness</style><style=cSub>" + Environment.NewLine +
                                                        "<style=cIsHealth>-20 Armor</style>" + Environment.NewLine +
                                                        "<style=cIsHealth>-40% Movement Speed</style>" + Environment.NewLine +
                                                        "<style=cIsHealth>-40% Damage</style></style>");

            LanguageAPI.Add("ESCANOR_UTILALT", "Cruel Sun");
            LanguageAPI.Add("ESCANOR_UTILALT_DESCRIPTION", "Charge and Toss a miniature star for <style=cIsDamage>600% damage</style>, applying <style=cIsDamage>Weakness</style>.");

            skillDef = ScriptableObject.CreateInstance<EscanorSkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(UtilityAlt));
            // The alternate runs on the state machine named "Slide", so it can overlap states
            // running on the "Body" machine.
            skillDef.activationStateMachineName = "Slide";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 8f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = false;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = false;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = false;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("CruelSun");
            skillDef.skillDescriptionToken = "ESCANOR_UTILALT_DESCRIPTION";
            skillDef.skillName = "ESCANOR_UTILALT";
            skillDef.skillNameToken = "ESCANOR_UTILALT";
            skillDef.keywordTokens = new string[] { "ESCANOR_WEAKNESS_KEYWORD" };


            AddSkillDef(skillDef);
            // The alternate is added to utilityFamily after the family was registered at the
            // AddSkillFamily call above, the same order SecondarySetup uses.
            Utils.AddAlt(utilityFamily, skillDef);
        }
        /// <summary>
        /// Builds the normal body's special slot with the same pattern: one stock on the "Body"
        /// machine, recharging 20 s after the skill ends.
        /// </summary>
        private void SpecialSetup()
        {
            var skillLocator = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("ESCANOR_SPEC", "Game Over");
            LanguageAPI.Add("ESCANOR_SPEC_DESCRIPTION", "Strike down all immediate enemies with incredible force, dealing <style=cIsDamage>6000% damage</style> to enemies hit <style=cIsHealth>directly in front</style>, which otherwise deals <style=cIsDamage>2000% damage</style>.");

            var skillDef = ScriptableObject.CreateInstance<EscanorSkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(Special));
            skillDef.activationStateMachineName = "Body";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 20f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = false;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("GameOver");
            skillDef.skillDescriptionToken = "ESCANOR_SPEC_DESCRIPTION";
            skillDef.skillName = "ESCANOR_SPEC";
            skillDef.skillNameToken = "ESCANOR_SPEC";

            AddSkillDef(skillDef);

            skillLocator.special = characterPrefab.AddComponent<GenericSkill>();

            var newFamily = ScriptableObject.CreateInstance<SkillFamily>();
            newFamily.variants = new SkillFamily.Variant[1];
            

            skillLocator.special.SetFieldValue("_skillFamily", newFamily);
            var specialFamily = skillLocator.special.skillFamily;

            specialFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            AddSkillFamily(specialFamily);
        }
        #endregion


    }
}
