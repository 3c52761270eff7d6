// Stand-in for Risk of Rain 2's combat: overlap and blast attacks, bullseye searches, the Huntress tracker,
// effects, hit events and ignite, damage over time with its burn effect, and the stage's node graph.
using System;
using System.Collections.Generic;
using System.Linq;
using R2API;
using RoR2.Navigation;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RoR2
{
    public enum AttackerFiltering { Default, AlwaysHit, NeverHitSelf, AlwaysHitSelf }
    public enum EffectIndex { Invalid = -1 }

    internal static class Hits
    {
        /// <summary>The hurtboxes on the entityPrecise layer of enemies of the team, at most one per health component, that the test accepts.</summary>
        public static List<HurtBox> Enemies(TeamIndex team, GameObject attacker, Func<Collider, bool> test, HashSet<HealthComponent> ignored)
        {
            var found = new List<HurtBox>();
            foreach (var c in Physics.OverlapSphere(Vector3.zero, float.MaxValue, LayerIndex.entityPrecise.mask))
            {
                var hb = c.GetComponent<HurtBox>();
                if (!hb || !hb.healthComponent || !hb.healthComponent.alive || ignored.Contains(hb.healthComponent)) continue;
                if (hb.healthComponent.gameObject == attacker || hb.teamIndex == team || !test(c)) continue;
                ignored.Add(hb.healthComponent);
                found.Add(hb);
            }
            return found;
        }

        public static void Deal(DamageInfo info, HurtBox hb, object source)
        {
            DamageAPI.CopyModdedDamageTypes(source, info);
            hb.healthComponent.TakeDamage(info);
            GlobalEventManager.instance.OnHitEnemy(info, hb.healthComponent.gameObject);
            GlobalEventManager.instance.OnHitAll(info, hb.healthComponent.gameObject);
        }
    }

    public class OverlapAttack
    {
        public GameObject attacker, inflictor, hitEffectPrefab;
        public TeamIndex teamIndex;
        /// <summary>
        /// pushAwayForce is never read here, so a hit carries only forceVector; the game's overlap
        /// attack also pushes each victim away from the attacker by this amount.
        /// </summary>
        public float damage, procCoefficient = 1f, pushAwayForce;
        public Vector3 forceVector;
        public HitBoxGroup hitBoxGroup;
        public bool isCrit;
        public DamageType damageType;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;
        private readonly HashSet<HealthComponent> ignored = new HashSet<HealthComponent>();

        /// <summary>Hits each enemy hurtbox inside the group's hitbox volumes, once per attack.</summary>
        public bool Fire(List<HurtBox> hitResults = null)
        {
            if (!hitBoxGroup) return false;
            var boxes = hitBoxGroup.hitBoxes.Where(h => h && h.gameObject.activeInHierarchy).ToList();
            var hits = Hits.Enemies(teamIndex, attacker, c => boxes.Any(b => Inside(b.transform, c)), ignored);
            foreach (var hb in hits)
            {
                Hits.Deal(new DamageInfo
                {
                    attacker = attacker, inflictor = inflictor, damage = damage, crit = isCrit, force = forceVector, damageType = damageType,
                    damageColorIndex = damageColorIndex, procCoefficient = procCoefficient, procChainMask = procChainMask, position = hb.transform.position
                }, hb, this);
                if (hitEffectPrefab) EffectManager.SimpleImpactEffect(hitEffectPrefab, hb.transform.position, Vector3.up, true);
                hitResults?.Add(hb);
            }
            return hits.Count > 0;
        }

        public void ResetIgnoredHealthComponents() => ignored.Clear();

        private static bool Inside(Transform box, Collider c)
        {
            Vector3 center = box.position, half = box.lossyScale / 2;
            bool Contains(Vector3 p) { var l = Quaternion.Inverse(box.rotation) * (p - center); return Mathf.Abs(l.x) <= Mathf.Abs(half.x) && Mathf.Abs(l.y) <= Mathf.Abs(half.y) && Mathf.Abs(l.z) <= Mathf.Abs(half.z); }
            if (Contains(c.ClosestPoint(center))) return true;
            var l2 = Quaternion.Inverse(box.rotation) * (c.transform.position - center);
            var q = center + box.rotation * new Vector3(Mathf.Clamp(l2.x, -Mathf.Abs(half.x), Mathf.Abs(half.x)), Mathf.Clamp(l2.y, -Mathf.Abs(half.y), Mathf.Abs(half.y)), Mathf.Clamp(l2.z, -Mathf.Abs(half.z), Mathf.Abs(half.z)));
            return (c.ClosestPoint(q) - q).sqrMagnitude < 1e-4f;
        }
    }

    public class BlastAttack
    {
        public enum FalloffModel { None, Linear, SweetSpot }
        public struct Result { public int hitCount; }
        public GameObject attacker, inflictor;
        public float baseDamage, baseForce, procCoefficient = 1f, radius;
        public bool crit;
        public DamageType damageType;
        /// <summary>
        /// Never read: every target takes the full baseDamage, while the game's Linear and
        /// SweetSpot models lower the damage with distance from the blast's centre.
        /// </summary>
        public FalloffModel falloffModel;
        public Vector3 position;
        /// <summary>
        /// Never read: the attacker is always left out by Hits.Enemies, while the game's blast hits
        /// its own attacker under AlwaysHitSelf.
        /// </summary>
        public AttackerFiltering attackerFiltering;
        public TeamIndex teamIndex;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;

        /// <summary>Hits every enemy whose hurtbox lies within the radius, once each.</summary>
        public Result Fire()
        {
            var hits = Hits.Enemies(teamIndex, attacker, c => (c.ClosestPoint(position) - position).magnitude <= radius, new HashSet<HealthComponent>());
            // The DamageInfo gets no procChainMask, unlike the game's blast, which passes its mask
            // on to each hit.
            foreach (var hb in hits)
                Hits.Deal(new DamageInfo
                {
                    attacker = attacker, inflictor = inflictor, damage = baseDamage, crit = crit, damageType = damageType | DamageType.AOE, procCoefficient = procCoefficient,
                    force = (hb.transform.position - position).normalized * baseForce, position = hb.transform.position, damageColorIndex = damageColorIndex
                }, hb, this);
            return new Result { hitCount = hits.Count };
        }
    }

    public class BullseyeSearch
    {
        public enum SortMode { None, Distance, Angle, DistanceAndAngle }
        public TeamMask teamMaskFilter = TeamMask.all;
        /// <summary>
        /// Neither flag changes the results here: no line-of-sight raycast is made, while the
        /// game's search drops targets hidden behind geometry when filterByLoS is set.
        /// </summary>
        public bool filterByLoS = true, filterByDistinctEntity;
        public Vector3 searchOrigin, searchDirection;
        public float minDistanceFilter, maxDistanceFilter = float.PositiveInfinity, minAngleFilter, maxAngleFilter = 180f;
        public SortMode sortMode = SortMode.Distance;
        public GameObject viewer;
        private List<HurtBox> candidates = new List<HurtBox>();

        /// <summary>The main hurtboxes of living members of the teams in the mask, within the distance and angle of the search direction.</summary>
        public void RefreshCandidates()
        {
            candidates = TeamComponent.readonlyTeamsList.SelectMany((team, i) => teamMaskFilter.HasTeam((TeamIndex)i) ? team : Enumerable.Empty<TeamComponent>())
                .Select(t => t.body && t.body.healthComponent && t.body.healthComponent.alive && t.body.modelLocator && t.body.modelLocator.modelTransform
                    ? t.body.modelLocator.modelTransform.GetComponent<HurtBoxGroup>()?.mainHurtBox : null)
                .Where(h => h && (!viewer || h.healthComponent.gameObject != viewer))
                .Where(h =>
                {
                    var d = h.transform.position - searchOrigin;
                    float angle = Vector3.Angle(searchDirection, d);
                    return d.magnitude >= minDistanceFilter && d.magnitude <= maxDistanceFilter && angle >= minAngleFilter && angle <= maxAngleFilter;
                }).ToList();
            Func<HurtBox, float> dist = h => (h.transform.position - searchOrigin).magnitude, ang = h => Vector3.Angle(searchDirection, h.transform.position - searchOrigin);
            if (sortMode == SortMode.Distance) candidates = candidates.OrderBy(dist).ToList();
            else if (sortMode == SortMode.Angle) candidates = candidates.OrderBy(ang).ToList();
            else if (sortMode == SortMode.DistanceAndAngle) candidates = candidates.OrderBy(h => -Vector3.Dot(searchDirection.normalized, (h.transform.position - searchOrigin).normalized) * dist(h)).ToList();
        }
        public IEnumerable<HurtBox> GetResults() => candidates;
    }

    /// <summary>A visualizer that follows a target transform.</summary>
    public class Indicator
    {
        public GameObject owner, visualizerPrefab, visualizerInstance;
        public Transform targetTransform;
        private bool _active;
        public Indicator(GameObject owner, GameObject visualizerPrefab) { this.owner = owner; this.visualizerPrefab = visualizerPrefab; }
        public bool active
        {
            get => _active;
            set { _active = value; Refresh(); }
        }
        private void Refresh()
        {
            bool show = _active && targetTransform && visualizerPrefab;
            if (show && !visualizerInstance) visualizerInstance = Object.Instantiate(visualizerPrefab);
            if (!show && visualizerInstance) { Object.Destroy(visualizerInstance); visualizerInstance = null; }
            if (visualizerInstance) visualizerInstance.transform.position = targetTransform.position;
        }
        internal void SetTarget(Transform t) { targetTransform = t; Refresh(); }
    }

    /// <summary>Tracks the nearest enemy within range and angle of the body's aim.</summary>
    public class HuntressTracker : MonoBehaviour
    {
        public float maxTrackingDistance = 60f, maxTrackingAngle = 20f, trackerUpdateFrequency = 10f;
        public HurtBox trackingTarget;
        public Indicator indicator;
        protected CharacterBody characterBody;
        protected TeamComponent teamComponent;
        protected InputBankTest inputBank;
        private float trackerUpdateStopwatch;
        private readonly BullseyeSearch search = new BullseyeSearch();

        protected void Awake() => indicator = new Indicator(gameObject, GameAssets.Get<GameObject>("RoR2/Base/Huntress/HuntressTrackingIndicator.prefab"));
        protected void Start()
        {
            characterBody = GetComponent<CharacterBody>();
            inputBank = GetComponent<InputBankTest>();
            teamComponent = GetComponent<TeamComponent>();
        }
        protected void OnEnable() { if (indicator != null) indicator.active = true; }
        protected void OnDisable() { if (indicator != null) indicator.active = false; }
        protected void FixedUpdate()
        {
            trackerUpdateStopwatch += Time.fixedDeltaTime;
            if (trackerUpdateStopwatch >= 1f / trackerUpdateFrequency)
            {
                trackerUpdateStopwatch -= 1f / trackerUpdateFrequency;
                var aim = inputBank ? inputBank.GetAimRay() : new Ray(transform.position, transform.forward);
                search.teamMaskFilter = TeamMask.all;
                search.teamMaskFilter.RemoveTeam(teamComponent ? teamComponent.teamIndex : TeamIndex.None);
                search.searchOrigin = aim.origin;
                search.searchDirection = aim.direction;
                search.maxDistanceFilter = maxTrackingDistance;
                search.maxAngleFilter = maxTrackingAngle;
                search.sortMode = BullseyeSearch.SortMode.Distance;
                search.viewer = gameObject;
                search.RefreshCandidates();
                trackingTarget = search.GetResults().FirstOrDefault();
                indicator?.SetTarget(trackingTarget ? trackingTarget.transform : null);
            }
        }
    }

    public class EffectData
    {
        public Vector3 origin, start;
        public Quaternion rotation = Quaternion.identity;
        public float scale = 1f;
        public Color32 color;
        public GameObject rootObject;
    }
    public struct Color32 { public byte r, g, b, a; }

    public class EffectComponent : MonoBehaviour
    {
        public EffectIndex effectIndex = EffectIndex.Invalid;
        public bool applyScale, parentToReferencedTransform, positionAtReferencedTransform;
        public string soundName;
        public EffectData effectData;
        private void Start() { if (!string.IsNullOrEmpty(soundName)) Util.PlaySound(soundName, gameObject); }
    }

    public class DestroyOnTimer : MonoBehaviour
    {
        public float duration, age;
        private void FixedUpdate() { age += Time.fixedDeltaTime; if (age >= duration) Destroy(gameObject); }
    }

    public class VFXAttributes : MonoBehaviour
    {
        public enum VFXPriority { Low, Medium, Always }
        public VFXPriority vfxPriority;
    }

    public class ScaleParticleSystemDuration : MonoBehaviour { public float newDuration = 1f; }

    public static class EffectCatalog
    {
        internal static readonly List<GameObject> effects = new List<GameObject>();
        public static EffectIndex FindEffectIndexFromPrefab(GameObject prefab) => (EffectIndex)effects.IndexOf(prefab);
    }

    public static class EffectManager
    {
        /// <summary>Spawns a catalogued effect: an unknown prefab is refused with an error, as in the game.</summary>
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
        {
            if (EffectCatalog.FindEffectIndexFromPrefab(effectPrefab) == EffectIndex.Invalid)
            {
                Debug.LogError($"EffectManager.SpawnEffect: Unable to SpawnEffect from prefab named '{(effectPrefab ? effectPrefab.name : "null")}'");
                return;
            }
            // transmit is ignored, so the effect is spawned only locally; the game's EffectManager
            // also sends it to the network's clients when transmit is set.
            var instance = Object.Instantiate(effectPrefab, effectData.origin, effectData.rotation);
            var ec = instance.GetComponent<EffectComponent>();
            ec.effectData = effectData;
            if (ec.applyScale) instance.transform.localScale = Vector3.one * effectData.scale;
        }
        public static void SimpleEffect(GameObject effectPrefab, Vector3 position, Quaternion rotation, bool transmit) => SpawnEffect(effectPrefab, new EffectData { origin = position, rotation = rotation }, transmit);
        public static void SimpleImpactEffect(GameObject effectPrefab, Vector3 hitPos, Vector3 normal, bool transmit) => SpawnEffect(effectPrefab, new EffectData { origin = hitPos, rotation = normal == Vector3.zero ? Quaternion.identity : Util.QuaternionSafeLookRotation(normal) }, transmit);
    }

    public class GlobalEventManager : MonoBehaviour
    {
        public static GlobalEventManager instance;
        private void OnEnable() => instance = this;

        /// <summary>On-hit effects of the damage type: ignite burns the victim.</summary>
        public void OnHitEnemy(DamageInfo damageInfo, GameObject victim)
        {
            if (damageInfo.rejected || !damageInfo.attacker) return;
            // Only IgniteOnHit has an effect in this stub, while the game's OnHitEnemy also runs
            // every item's on-hit effects.
            if ((damageInfo.damageType & DamageType.IgniteOnHit) != 0) DotController.InflictDot(victim, damageInfo.attacker, DotController.DotIndex.Burn, 4f, 1f);
        }
        /// <summary>
        /// Empty in this stub; the game's OnHitAll runs the item effects that fire on any hit.
        /// </summary>
        public void OnHitAll(DamageInfo damageInfo, GameObject hitObject) { }
    }

    /// <summary>Damage over time on one victim: burn deals 0.1 x the attacker's damage x its multiplier every 0.2 s.</summary>
    public class DotController : MonoBehaviour
    {
        public enum DotIndex { None = -1, Bleed, Burn, Helfire, PercentBurn, Poison, Blight }
        public class DotStack { public DotIndex dotIndex; public GameObject attacker; public float timer, damageMultiplier, damage; }
        public readonly List<DotStack> dotStackList = new List<DotStack>();
        public GameObject victimObject;
        private float tick;
        private BurnEffectController burnEffect;

        /// <summary>
        /// maxStacksFromAttacker is ignored, so stacks from one attacker are never capped, unlike
        /// the game's.
        /// </summary>
        public static void InflictDot(GameObject victimObject, GameObject attackerObject, DotIndex dotIndex, float duration = 8f, float damageMultiplier = 1f, uint? maxStacksFromAttacker = null)
        {
            var hc = victimObject ? victimObject.GetComponent<HealthComponent>() : null;
            if (!hc || !hc.alive || !attackerObject) return;
            var dc = victimObject.GetComponent<DotController>() ?? victimObject.AddComponent<DotController>();
            dc.victimObject = victimObject;
            var attackerBody = attackerObject.GetComponent<CharacterBody>();
            // Every dot index, Bleed or Poison alike, gets burn's figures here, while the game
            // gives each kind its own damage coefficient and interval; for example, attacker
            // damage 12 with multiplier 1 gives 1.2 damage every 0.2 s.
            dc.dotStackList.Add(new DotStack { dotIndex = dotIndex, attacker = attackerObject, timer = duration, damageMultiplier = damageMultiplier, damage = 0.1f * (attackerBody ? attackerBody.damage : 0) * damageMultiplier });
            dc.Refresh();
        }

        public bool HasDotActive(DotIndex index) => dotStackList.Any(s => s.dotIndex == index);

        private void Refresh()
        {
            var body = GetComponent<CharacterBody>();
            bool burning = HasDotActive(DotIndex.Burn);
            if (body && burning != body.HasBuff(RoR2Content.Buffs.OnFire)) { if (burning) body.AddBuff(RoR2Content.Buffs.OnFire); else body.RemoveBuff(RoR2Content.Buffs.OnFire); }
            var model = body && body.modelLocator ? body.modelLocator.modelTransform : null;
            if (burning && !burnEffect && model)
            {
                burnEffect = gameObject.AddComponent<BurnEffectController>();
                burnEffect.target = model.gameObject;
            }
            if (!burning && burnEffect) { Destroy(burnEffect); burnEffect = null; }
        }

        private void FixedUpdate()
        {
            tick += Time.fixedDeltaTime;
            bool fire = tick >= 0.2f - 1e-4f;
            if (fire) tick -= 0.2f;
            var hc = GetComponent<HealthComponent>();
            foreach (var s in dotStackList.ToList())
            {
                if (fire && hc && hc.alive)
                    hc.TakeDamage(new DamageInfo { attacker = s.attacker, inflictor = s.attacker, damage = s.damage, damageType = DamageType.DoT, dotIndex = s.dotIndex, procCoefficient = 0, position = transform.position });
                s.timer -= Time.fixedDeltaTime;
                if (s.timer <= 1e-4f) dotStackList.Remove(s);
            }
            Refresh();
        }
    }

    /// <summary>The flames on a burning body's model: one particle effect per renderer.</summary>
    public class BurnEffectController : MonoBehaviour
    {
        public GameObject target;
        public List<GameObject> burnEffectInstances = new List<GameObject>();
        private void Start() => On.RoR2.BurnEffectController.InvokeStart(this, self =>
        {
            foreach (var r in self.target.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                var fx = new GameObject("FireEffect");
                fx.AddComponent<ParticleSystem>();
                fx.transform.SetParent(r.transform, false);
                self.burnEffectInstances.Add(fx);
            }
        });
        private void OnDestroy() { foreach (var fx in burnEffectInstances) if (fx) Destroy(fx); }
    }

    public class ObjectScaleCurve : MonoBehaviour
    {
        /// <summary>
        /// Never read, and curveX, curveY and curveZ are never evaluated, so only overallCurve
        /// scales the object; the game's component scales each axis by its own curve when this is
        /// false.
        /// </summary>
        public bool useOverallCurveOnly;
        public float timeMax = 5f, time;
        public AnimationCurve overallCurve, curveX, curveY, curveZ;
        private Vector3 baseScale;
        private void Awake() => baseScale = transform.localScale;
        private void OnEnable() { time = 0; Apply(); }
        private void Update() { time = Mathf.Min(timeMax, time + Time.deltaTime); Apply(); }
        private void Apply() { if (overallCurve != null) transform.localScale = baseScale * overallCurve.Evaluate(time / timeMax); }
    }

    /// <summary>A curved line from its transform to endTransform, its vertices computed each frame along the LineRenderer's positions.</summary>
    public class BezierCurveLine : MonoBehaviour
    {
        public Vector3[] vertexList = new Vector3[0];
        public Vector3 p1 = Vector3.up * 10f;
        public Vector3 v0, v1;
        public Transform endTransform;
        public LineRenderer lineRenderer => GetComponent<LineRenderer>();
        private void Awake() => UpdateBezier();
        private void LateUpdate() => UpdateBezier();
        public void UpdateBezier()
        {
            var lr = lineRenderer;
            if (!lr || !endTransform) return;
            if (vertexList.Length != lr.positionCount + 1) Array.Resize(ref vertexList, lr.positionCount + 1);
            Vector3 a = transform.position, b = endTransform.position, c = (a + b) / 2 + p1;
            for (int i = 0; i < vertexList.Length; i++)
            {
                float t = (float)i / (vertexList.Length - 1);
                vertexList[i] = (1 - t) * (1 - t) * a + 2 * (1 - t) * t * c + t * t * b;
                if (i < lr.positionCount) lr.SetPosition(i, vertexList[i]);
            }
        }
    }

    public class SceneInfo : MonoBehaviour
    {
        public static SceneInfo instance;
        public NodeGraph groundNodes, airNodes;
        private void OnEnable() => instance = this;
        public NodeGraph GetNodeGraph(MapNodeGroup.GraphType type) => type == MapNodeGroup.GraphType.Ground ? groundNodes : airNodes;
    }
}

namespace RoR2.Navigation
{
    public class MapNodeGroup : UnityEngine.MonoBehaviour { public enum GraphType { Ground, Air, Rail } }
    public class NodeGraph : UnityEngine.ScriptableObject
    {
        public struct Node { public UnityEngine.Vector3 position; }
        public Node[] nodes = new Node[0];
    }
}

namespace Rewired.ComponentControls.Effects
{
    public class RotateAroundAxis : UnityEngine.MonoBehaviour
    {
        public enum Speed { Stopped, Slow, Fast }
        public enum RotationAxis { X, Y, Z }
        public Speed speed;
        public float slowRotationSpeed = 5f, fastRotationSpeed = 30f;
        public RotationAxis rotateAroundAxis;
        private void Update()
        {
            float s = speed == Speed.Fast ? fastRotationSpeed : speed == Speed.Slow ? slowRotationSpeed : 0;
            var axis = rotateAroundAxis == RotationAxis.X ? UnityEngine.Vector3.right : rotateAroundAxis == RotationAxis.Y ? UnityEngine.Vector3.up : UnityEngine.Vector3.forward;
            transform.Rotate(axis, s * UnityEngine.Time.deltaTime);
        }
    }
}
namespace Rewired.Utils { internal class RewiredUtilsNamespace { } }
