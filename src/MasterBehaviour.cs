/*
 * Lives on the character master and runs the transformation timer along with a HUD bar that shows
 * it. It hooks HUD.Update, and when the HUD targets this master and no bar exists, it clones the
 * health bar into a powerup bar; a stage start clears the reference so the bar is rebuilt.
 * FixedUpdate fills the bar, counts the timer up while untransformed and down while transformed,
 * and asks EscanorBehaviour to swap bodies on the server at each end. behaviour and oneBehaviour
 * are set by the body-side components.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using R2API;
using On;
using R2API.Utils;
using UnityEngine.UI;

namespace Escanor
{
    class MasterBehaviour : MonoBehaviour
    {
        public float timer = 0;
        /// <summary>
        /// Length of the current phase in seconds: 360 to charge and 60 while transformed.
        /// </summary>
        public float maxTime { get => transformed ? 60 : 360; }
        public CharacterMaster master;
        public EscanorBehaviour behaviour;
        public TheOneBehaviour oneBehaviour;
        public CharacterBody body;
        public GameObject powerupBar;
        public TextMeshProUGUI currentPowerup;
        public Image barImage;
        public bool transformed = false;
        public bool justDetransformed = false;

        private void Start()
        {
            master = GetComponent<CharacterMaster>();
        }

        private void OnEnable()
        {
            // The hook and the event are static, so OnDisable removes them to keep them from
            // firing for a disabled component.
            On.RoR2.UI.HUD.Update += HUD_Update;
            Stage.onStageStartGlobal += Stage_onStageStartGlobal;
        }

        private void OnDisable()
        {
            On.RoR2.UI.HUD.Update -= HUD_Update;
            Stage.onStageStartGlobal -= Stage_onStageStartGlobal;
        }

        private void Stage_onStageStartGlobal(Stage stage)
        {
            // The old bar belongs to the previous stage's HUD. Clearing the reference lets
            // HUD_Update build a new one.
            powerupBar = null;
        }

        private void HUD_Update(On.RoR2.UI.HUD.orig_Update orig, RoR2.UI.HUD self)
        {
            orig(self);
            // The hook runs for every HUD, so it acts only on the one showing this master.
            if (master && self.targetMaster && self.targetMaster == master)
            {
                if (self.mainUIPanel && !powerupBar)
                {
                    RoR2.UI.HealthBar healthBar = self.mainUIPanel.GetComponentInChildren<RoR2.UI.HealthBar>();

                    if (healthBar)
                    {
                        Image[] bars = healthBar.gameObject.GetComponentsInChildren<Image>();
                        // AddBar keeps images[0] and images[3], so the clone is made only when the
                        // health bar has exactly five images. It is also made only for the client
                        // with authority over the body.
                        if (bars.Length == 5 && self.targetBodyObject && Util.HasEffectiveAuthority(self.targetBodyObject))
                        {
                            AddBar(healthBar.gameObject);
                        }
                    }
                }
            }
        }

        private void AddBar(GameObject healthBar)
        {
            // The clone is placed as a sibling of the health bar. Its HealthBar component is
            // removed so it stops updating the copy.
            powerupBar = GameObject.Instantiate(healthBar, healthBar.transform.parent);
            powerupBar.name = "PowerupBar";
            GameObject.Destroy(powerupBar.GetComponent<RoR2.UI.HealthBar>());
            TextMeshProUGUI[] texts = powerupBar.GetComponentsInChildren<TextMeshProUGUI>();
            for (int i = 0; i < texts.Length; i++)
            {
                if (texts[i] && texts[i].gameObject)
                {
                    if (texts[i].gameObject.name == "CurrentHealthText")
                    {
                        texts[i].transform.localPosition = new Vector2(30, 15);
                        currentPowerup = texts[i];
                        currentPowerup.text = "0%";
                        texts[i].transform.parent.GetComponent<TextMeshProUGUI>().text = "";
                    }
                    if (texts[i].gameObject.name == "FullHealthText")
                    {
                        GameObject.Destroy(texts[i].gameObject);
                    }
                }
            }
            Image[] images = powerupBar.GetComponentsInChildren<Image>();
            for (int i = 0; i < images.Length; i++)
            {
                if (images[i] && images[i].gameObject)
                {
                    // The array was taken before any Destroy, and Destroy only takes effect at the
                    // end of the frame, so images[0] and images[3] stay valid throughout the loop.
                    if (images[i] != images[3] && images[i] != images[0])
                    {
                        Destroy(images[i].gameObject);
                    }
                    if (images[i] == images[3])
                    {
                        barImage = images[i];
                        // RGB bytes divided by 255 give the 0–1 range that Color expects.
                        barImage.color = new Color(255f/255f, 203f/255f, 24f/255f);
                        // A horizontal fill lets the fillAmount set in FixedUpdate control the
                        // visible width.
                        barImage.type = Image.Type.Filled;
                        barImage.fillMethod = Image.FillMethod.Horizontal;
                        barImage.fillCenter = false;
                    }
                }
            }
        }

        private void FixedUpdate()
        {
            // At 180 s into the 360 s charge this is 0.5, which shows 50%. While transformed, the
            // bar shows the remaining share of 60 s and the text is empty.
            var barAmount = timer / maxTime;
            
            if (barImage)
            {
                barImage.fillAmount = barAmount;
            }

            if (currentPowerup)
            {
                string currentValue = Mathf.Clamp(Mathf.FloorToInt(barAmount * 100.0f), 0, 100) + "%";
                currentPowerup.text = transformed ? "" : currentValue;
            }

            if (master && !body)
            {
                body = master.GetBody();
            }
            
            // Only player-controlled bodies advance the timer.
            if (master && body && body.isPlayerControlled)
            {
                if (!transformed && timer < maxTime)
                {
                    timer += Time.fixedDeltaTime;
                }
                if (timer >= maxTime)
                {
                    if (!transformed && behaviour && behaviour.canExecute)
                    {   
                        // Reaching 360 sets the timer to 60. Since maxTime then becomes 60, the
                        // bar starts full, and the block below counts it down starting in this
                        // same step.
                        timer = 60;
                        transformed = true;
                        if (body && body.hasEffectiveAuthority)
                        {
                            // Only the client with authority sends the command, while transformed
                            // is set locally in any case.
                            behaviour.CmdTransformBody("TheOneBody");
                        }
                    }
                }

                if (transformed)
                {
                    timer -= Time.fixedDeltaTime;
                    // Detransforming waits until TheOneBehaviour allows it, so a transformed body
                    // can last past 60 s while the timer keeps dropping below zero. The timer is
                    // then reset to 0 to start a new 360 s charge.
                    if (timer <= 0 && oneBehaviour && oneBehaviour.canExecute && behaviour)
                    {
                        timer = 0;
                        transformed = false;
                        justDetransformed = true;
                        if (body && body.hasEffectiveAuthority)
                        {
                            behaviour.CmdTransformBody("EscanorBody");
                        }
                    }
                }
            }
        }
    }
}
