/*
 * Static helpers used while building content. They add a skill variant to a family, create and
 * register buffs and effects, attach scale and rotation components, clone display models, and
 * build sprites, skin definitions, hitboxes and materials. Several of them change the arrays or
 * components of the objects passed in, and return the new object for further setup. The two Find
 * methods search every loaded object by exact name.
 */
using EntityStates;
using Rewired.ComponentControls.Effects;
using UnityEngine;
using RoR2;
using R2API;
using BepInEx;
using System;
using System.Linq;
using RoR2.Skills;
using R2API.Networking.Interfaces;
using R2API.Networking;
using R2API.Utils;
using System.Reflection;
using RoR2.ConVar;
using RoR2.Projectile;
using RoR2.HudOverlay;
using RoR2.UI;
using KinematicCharacterController;
using UnityEngine.Networking;
using Rewired.Utils;
using System.Runtime.CompilerServices;

namespace Escanor
{
    internal class Utils
    {
        /// <summary>
        /// The variants array is grown by one and the new variant is written into the last slot, so
        /// the existing variants keep their order and indices.
        /// </summary>
        public static void AddAlt(SkillFamily skillFamily, SkillDef skillDef)
        {
            Array.Resize(ref skillFamily.variants, skillFamily.variants.Length + 1);
            skillFamily.variants[skillFamily.variants.Length - 1] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
        }

        public static BuffDef NewBuffDef(string name, bool stack, bool hidden, Sprite sprite, Color color)
        {
            // The buff is named, set up and registered through ContentAddition before it is
            // returned, so callers get a def that is already added.
            BuffDef buff = ScriptableObject.CreateInstance<BuffDef>();
            buff.name = name;
            buff.canStack = stack;
            buff.isHidden = hidden;
            buff.iconSprite = sprite;
            buff.buffColor = color;
            ContentAddition.AddBuffDef(buff);
            return buff;
        }

        /// <summary>
        /// The linear curve scales the target from zero to full size over timeMax seconds.
        /// </summary>
        public static ObjectScaleCurve AddScaleComponent(GameObject target, float timeMax)
        {
            ObjectScaleCurve scaleCurve = target.AddComponent<ObjectScaleCurve>();
            scaleCurve.useOverallCurveOnly = true;
            scaleCurve.timeMax = timeMax;
            scaleCurve.overallCurve = AnimationCurve.Linear(0, 0, 1, 1);
            return scaleCurve;
        }

        public static RotateAroundAxis AddRotationComponent(GameObject target, float speed, RotateAroundAxis.RotationAxis axis)
        {
            RotateAroundAxis rotationController = target.AddComponent<RotateAroundAxis>();
            // Speed is set to Fast so that fastRotationSpeed is the value used for the spin.
            rotationController.speed = RotateAroundAxis.Speed.Fast;
            rotationController.fastRotationSpeed = speed;
            rotationController.rotateAroundAxis = axis;
            return rotationController;
        }

        public static GameObject NewDisplayModel(GameObject model, string name)
        {
            // The clone is made with registerNetwork set to false. Its skin controller is then
            // removed and its second child is shrunk to 0.75, so the model must have at least two
            // children.
            GameObject displayModel = PrefabAPI.InstantiateClone(model, name, false);
            UnityEngine.Object.Destroy(displayModel.GetComponentInChildren<ModelSkinController>());
            displayModel.transform.GetChild(1).localScale = Vector3.one * 0.75f;
            return displayModel;
        }

        /// <summary>
        /// The sprite covers the whole texture, with a centered pivot and 128 pixels per unit.
        /// </summary>
        internal static Sprite CreateSprite(Texture2D tex) => Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 128f);

        /// <summary>
        /// rendererInfos needs at least two entries. The object of entry 1 is active when skin is
        /// false, and the object of the last entry is active when skin is true.
        /// </summary>
        internal static LoadoutAPI.SkinDefInfo CreateNewSkinDefInfo(GameObject rootObject,string skinName, CharacterModel.RendererInfo[] rendererInfos, bool skin, bool powerup = false, UnlockableDef unlock = null)
        {
            return new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
                GameObjectActivations = new SkinDef.GameObjectActivation[]
                {
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = rendererInfos[1].renderer.gameObject,
                        shouldActivate = !skin
                    },
                    new SkinDef.GameObjectActivation
                    {
                        gameObject = rendererInfos[rendererInfos.Length - 1].renderer.gameObject,
                        shouldActivate = skin
                    },
                },
                RendererInfos = rendererInfos,
                Icon = Assets.MainAssetBundle.LoadAsset<Sprite>(skinName.Contains("BODY_DEFAULT_SKIN_NAME") ? "texSkin" : "texMainSkin"),
                Name = skinName,
                NameToken = skinName,
                RootObject = rootObject,
                UnlockableDef = unlock
            };
        }
        
        /// <summary>
        /// The component is added using the original's runtime type, and every public field is
        /// copied by reflection. Properties and non-public fields are not copied, and reference
        /// fields end up shared with the original.
        /// </summary>
        internal static T CopyComponent<T>(T original, GameObject destination) where T : Component
        {
            Type type = original.GetType();
            Component copy = destination.AddComponent(type);
            var fields = type.GetFields();
            foreach (var field in fields)
            {
                field.SetValue(copy, field.GetValue(original));
            }
            return copy as T;
        }

        /// <summary>
        /// A null or destroyed texture gives null. Without a pixelsPerUnit argument, Sprite.Create
        /// uses its default of 100.
        /// </summary>
        public static Sprite CreateSpriteFromTexture(Texture2D texture)
        {
            if (texture)
            {
                return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            return null;
        }

        public static GameObject FindInActiveObjectByName(string name)
        {
            // FindObjectsOfTypeAll also returns inactive objects and loaded assets, which is how
            // inactive objects are found. Objects with any hide flags are skipped, and the first
            // match is returned.
            Transform[] objs = Resources.FindObjectsOfTypeAll<Transform>();
            for (int i = 0; i < objs.Length; i++)
            {
                if (objs[i].hideFlags == HideFlags.None)
                {
                    if (objs[i].name == name)
                    {
                        return objs[i].gameObject;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Adds a hitbox to a group that already exists; the new object is named after the group
        /// and appended to its hitBoxes array.
        /// </summary>
        public static GameObject CreateHitbox(Transform parent, Vector3 scale, HitBoxGroup hitBoxGroup)
        {
            GameObject hitbox = new GameObject(hitBoxGroup.groupName);
            hitbox.transform.SetParent(parent);
            hitbox.transform.localPosition = Vector3.zero;
            hitbox.transform.localRotation = Quaternion.identity;
            hitbox.transform.localScale = scale;
            HitBox hitBox = hitbox.AddComponent<HitBox>();
            hitbox.layer = LayerIndex.projectile.intVal;
            Array.Resize(ref hitBoxGroup.hitBoxes, hitBoxGroup.hitBoxes.Length + 1);
            hitBoxGroup.hitBoxes[hitBoxGroup.hitBoxes.Length - 1] = hitBox;
            return hitbox;
        }

        /// <summary>
        /// A new HitBoxGroup is added to the parent on every call and returned through hitBoxGroup,
        /// with this hitbox as its only member.
        /// </summary>
        public static GameObject CreateHitbox(string name, Transform parent, Vector3 scale, out HitBoxGroup hitBoxGroup)
        {
            GameObject hitbox = new GameObject(name);
            hitbox.transform.SetParent(parent);
            hitbox.transform.localPosition = Vector3.zero;
            hitbox.transform.localRotation = Quaternion.identity;
            hitbox.transform.localScale = scale;
            hitBoxGroup = parent.gameObject.AddComponent<HitBoxGroup>();
            HitBox hitBox = hitbox.AddComponent<HitBox>();
            hitbox.layer = LayerIndex.projectile.intVal;
            hitBoxGroup.hitBoxes = new HitBox[] { hitBox };
            hitBoxGroup.groupName = name;
            return hitbox;
        }

        /// <summary>
        /// Behaves like the overload above but does not hand back the group.
        /// </summary>
        public static GameObject CreateHitbox(string name, Transform parent, Vector3 scale)
        {
            GameObject hitbox = new GameObject(name);
            hitbox.transform.SetParent(parent);
            hitbox.transform.localPosition = Vector3.zero;
            hitbox.transform.localRotation = Quaternion.identity;
            hitbox.transform.localScale = scale;
            HitBoxGroup hitBoxGroup = parent.gameObject.AddComponent<HitBoxGroup>();
            HitBox hitBox = hitbox.AddComponent<HitBox>();
            hitbox.layer = LayerIndex.projectile.intVal;
            hitBoxGroup.hitBoxes = new HitBox[] { hitBox };
            hitBoxGroup.groupName = name;
            return hitbox;
        }

        /// <summary>
        /// Any missing EffectComponent, DestroyOnTimer, NetworkIdentity or VFXAttributes is added.
        /// A DestroyOnTimer that is already present keeps its own duration, because the duration
        /// argument is only applied to a timer added here.
        /// </summary>
        internal static void RegisterEffect(GameObject effect, float duration, string soundName = "", bool parentToReferencedTransform = true, bool positionAtReferencedTransform = true)
        {
            var effectComponent = effect.GetComponent<EffectComponent>();
            if (!effectComponent)
            {
                effectComponent = effect.AddComponent<EffectComponent>();
            }
            if (!effect.GetComponent<DestroyOnTimer>())
            {
                var timer = effect.AddComponent<DestroyOnTimer>();
                timer.duration = duration;
            }
            if (!effect.GetComponent<NetworkIdentity>())
            {
                effect.AddComponent<NetworkIdentity>();
            }
            if (!effect.GetComponent<VFXAttributes>())
            {
                effect.AddComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
            }
            // The EffectComponent settings below are overwritten on every call, whether the
            // component was found or added.
            effectComponent.applyScale = false;
            effectComponent.effectIndex = EffectIndex.Invalid;
            effectComponent.parentToReferencedTransform = parentToReferencedTransform;
            effectComponent.positionAtReferencedTransform = positionAtReferencedTransform;
            effectComponent.soundName = soundName;
            ContentAddition.AddEffect(effect);
        }

        public static Material InstantiateMaterial(Texture tex)
        {
            // A copy of the loaded material is changed, so the shared original stays as it is. The
            // copy gets a white tint, the given texture, no emission and no normal map.
            Material material = UnityEngine.Object.Instantiate<Material>(Prefabs.Load<Material>("RoR2/Base/Commando/matCommandoDualies.mat"));
            if (material)
            {
                material.SetColor("_Color", Color.white);
                material.SetTexture("_MainTex", tex);
                material.SetColor("_EmColor", Color.black);
                material.SetFloat("_EmPower", 0f);
                material.SetTexture("_EmTex", null);
                material.SetFloat("_NormalStrength", 1f);
                material.SetTexture("_NormalTex", null);
                return material;
            }
            return material;
        }
        public static Material InstantiateMaterial(Color color, Texture tex, Color emColor, float emPower, Texture emTex, float normStr, Texture normTex)
        {
            // The base is a copy of the first renderer's default material from the Commando body
            // model, with the given colour, texture, emission and normal map applied.
            Material material = UnityEngine.Object.Instantiate<Material>(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody").GetComponentInChildren<CharacterModel>().baseRendererInfos[0].defaultMaterial);
            if (material)
            {
                material.SetColor("_Color", color);
                material.SetTexture("_MainTex", tex);
                material.SetColor("_EmColor", emColor);
                material.SetFloat("_EmPower", emPower);
                material.SetTexture("_EmTex", emTex);
                material.SetFloat("_NormalStrength", 1f);
                material.SetTexture("_NormalTex", normTex);
                return material;
            }
            return material;
        }

        public static Material FindMaterial(string name)
        {
            // Works like FindInActiveObjectByName, but looks through loaded materials: hidden ones
            // are skipped, the first exact name match is returned, and null if none.
            Material[] objs = Resources.FindObjectsOfTypeAll<Material>();
            for (int i = 0; i < objs.Length; i++)
            {
                if (objs[i].hideFlags == HideFlags.None)
                {
                    if (objs[i].name == name)
                    {
                        return objs[i];
                    }
                }
            }
            return null;
        }

    }
}
