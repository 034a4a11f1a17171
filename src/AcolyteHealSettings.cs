/*
 * Changes how the Acolyte survivor gains recoverable health and skill stocks by hooking game
 * methods. Awake sets up logging, binds the config entries and adds them to the in-game options
 * menu, then attaches the hooks, which read those static entries on every call. The damage hooks
 * replace the item behaviour's server handlers outright and scale healing and recoverable health
 * by the configured factors. The Litany and Sacrifice hooks top up primary, secondary and utility
 * stocks before the original runs. The exit and unswap hooks put back the recoverable health value
 * held before the original ran.
 */
using System;
using BepInEx;
using BepInEx.Configuration;
using EntityStates.Acolyte.Backpack;
using EntityStates.Acolyte.Weapon;
using RiskOfOptions;
using RiskOfOptions.Options;
using RiskOfOptions.OptionConfigs;
using RoR2;
using RoR2.Items;
using UnityEngine.Networking;

namespace AcolyteHealSettings
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency("com.rune580.riskofoptions", BepInDependency.DependencyFlags.HardDependency)]
    public partial class AcolyteHealSettings : BaseUnityPlugin
    {
        /// <summary>
        /// Sets how many stocks the refresh hooks add to each skill: none, at most one, or enough
        /// to fill it.
        /// </summary>
        public enum RefreshSkills
        {
            Disabled,
            OneStock,
            AllStocks
        }

        /// <summary>
        /// Const strings are joined at compile time, so the GUID is the author and plugin names
        /// with a dot between them, and declaring it before them is fine.
        /// </summary>
        public const string PluginGUID = PluginAuthor + "." + PluginName;
        public const string PluginAuthor = "obtetro";
        public const string PluginName = "AcolyteHealSettings";
        public const string PluginVersion = "1.0.0";

        /// <summary>
        /// Static entries shared by all hooks; they stay null until InitConfig binds them.
        /// </summary>
        public static ConfigEntry<float> damageDealtHealingFactor;
        public static ConfigEntry<float> damageRecievedHealingFactor;
        public static ConfigEntry<RefreshSkills> refreshSkillsOnAltLitany;
        public static ConfigEntry<RefreshSkills> refreshSkillsOnSacrifice;
        public static ConfigEntry<bool> dontTakeRecoveryOnUnswap;

        public void Awake()
        {
            Log.Init(Logger);
            // Config is bound before any hook is attached, so every hook finds its entry already
            // set.
            InitConfig();
            On.RoR2.Items.StealBackHealthBehaviour.OnDamageDealtServer += ModifyDamageDealtRecovery;
            On.RoR2.Items.StealBackHealthBehaviour.OnTakeDamageServer += ModifyDamageRecievedRecovery;
            On.EntityStates.Acolyte.Backpack.BackpackActivate.OnEnter += RefreshSkillCooldowns;
            On.EntityStates.Acolyte.Backpack.BackpackActivate.OnExit += DontTakeAwayMyRecoveryOnLitanyExit;
            On.EntityStates.Acolyte.Weapon.Sacrifice.FireOrb += RefreshSkillCooldownsSacrifice;
            On.RoR2.AcolyteBodySwapController.UnswapBodyInternal += DontTakeAwayMyRecoveryOnUnswap;
        }

        /// <summary>
        /// Reads recoverable health before the original exit and writes it back afterwards, which
        /// undoes any change the exit made. For example, 50 before and 0 after ends at 50. The
        /// write happens only on the server and only when the unswap setting is on; clients read
        /// the value but never use it.
        /// </summary>
        private void DontTakeAwayMyRecoveryOnLitanyExit(On.EntityStates.Acolyte.Backpack.BackpackActivate.orig_OnExit orig, BackpackActivate self)
        {
            float healthBefore = self.characterBody.healthComponent.NetworkregainableHealth;
            orig(self);
            if (NetworkServer.active && dontTakeRecoveryOnUnswap.Value)
            {
                self.characterBody.healthComponent.NetworkregainableHealth = healthBefore;
            }
        }

        /// <summary>
        /// Does the same capture and restore around the unswap, under the same setting as the
        /// Litany exit.
        /// </summary>
        private void DontTakeAwayMyRecoveryOnUnswap(On.RoR2.AcolyteBodySwapController.orig_UnswapBodyInternal orig, AcolyteBodySwapController self)
        {
            float healthBefore = self.body.healthComponent.NetworkregainableHealth;
            orig(self);
            if (NetworkServer.active && dontTakeRecoveryOnUnswap.Value)
            {
                self.body.healthComponent.NetworkregainableHealth = healthBefore;
            }
        }

        private void RefreshSkillCooldownsSacrifice(On.EntityStates.Acolyte.Weapon.Sacrifice.orig_FireOrb orig, Sacrifice self)
        {
            // The special slot is left out, so Sacrifice itself is never refilled. Disabled
            // matches neither branch, so only the original runs.
            GenericSkill[] skills = new GenericSkill[] { self.skillLocator.primary, self.skillLocator.secondary, self.skillLocator.utility };
            if (refreshSkillsOnSacrifice.Value == RefreshSkills.OneStock)
                RefreshOneStock(self, skills);
            else if (refreshSkillsOnSacrifice.Value == RefreshSkills.AllStocks)
            {
                RefreshAllStocks(self, skills);
            }
            // Stocks are added before the original fires the orb.
            orig(self);
        }

        private void RefreshSkillCooldowns(On.EntityStates.Acolyte.Backpack.BackpackActivate.orig_OnEnter orig, BackpackActivate self)
        {
            // Uses the same three slots, refilled before the original OnEnter runs.
            GenericSkill[] skills = new GenericSkill[] { self.skillLocator.primary, self.skillLocator.secondary, self.skillLocator.utility };
            if (refreshSkillsOnAltLitany.Value == RefreshSkills.OneStock)
                RefreshOneStock(self, skills);
            else if (refreshSkillsOnAltLitany.Value == RefreshSkills.AllStocks)
            {
                RefreshAllStocks(self, skills);
            }
            orig(self);
        }

        /// <summary>
        /// Only the authority instance adds stocks; other peers return at once. Each skill gains
        /// the gap to its maximum: with a maximum of 3 and 1 held it adds 2, and a full skill gets
        /// 0.
        /// </summary>
        public static void RefreshAllStocks(EntityStates.EntityState self, GenericSkill[] skills)
        {
            if (!self.isAuthority) return;
            foreach (var skill in skills)
            {
                skill.AddStocksSimulated(skill.maxStock - skill.stock);
            }
        }

        /// <summary>
        /// Adds the smaller of the gap and 1: with a maximum of 3 and 1 held it adds 1, and a full
        /// skill gets 0, so this call never pushes a skill past its maximum.
        /// </summary>
        public static void RefreshOneStock(EntityStates.EntityState self, GenericSkill[] skills)
        {
            if (!self.isAuthority) return;
            foreach (var skill in skills)
            {
                skill.AddStocksSimulated(Math.Min(skill.maxStock - skill.stock, 1));
            }
        }

        private void ModifyDamageDealtRecovery(On.RoR2.Items.StealBackHealthBehaviour.orig_OnDamageDealtServer orig, StealBackHealthBehaviour self, RoR2.DamageReport damageReport)
        {
            // As in the grant below, the original is never called.
            if ((!self.formController || !self.formController.inTransformation) && self.body.healthComponent.alive)
            {
                // Example: 100 damage dealt with the default factor of 0.065 heals 6.5 out of the
                // recoverable health, by no more than it holds.
                self.body.healthComponent.RegainHealthServer(damageReport.damageDealt * damageDealtHealingFactor.Value);
            }
        }

        /// <summary>
        /// Replaces the original handler. A missing form controller counts as not transforming, and
        /// a dead body gets nothing. The report's damageDealt is the size of the hit taken, so 200
        /// damage times the default 0.4 grants 80 recoverable health.
        /// </summary>
        private void ModifyDamageRecievedRecovery(On.RoR2.Items.StealBackHealthBehaviour.orig_OnTakeDamageServer orig, StealBackHealthBehaviour self, RoR2.DamageReport damageReport)
        {
            if ((!self.formController || !self.formController.inTransformation) && self.body.healthComponent.alive)
            {
                self.body.healthComponent.GrantRegainableHealthServer(damageReport.damageDealt * damageRecievedHealingFactor.Value);
            }
        }

        private void InitConfig()
        {
            // Each entry sits in the section named after the plugin. Bind returns the saved value
            // when the config file already has the key, and the default otherwise. The two float
            // entries are limited to 0–20 and 0–100.
            damageDealtHealingFactor = Config.Bind<float>(
                PluginName,
                "Damage Dealt Healing Factor",
                0.065f,
                new ConfigDescription("The factor in which Acolyte heals per hit dealt.",
                    new AcceptableValueRange<float>(0f, 20f)
                )
            );
            damageRecievedHealingFactor = Config.Bind<float>(
                PluginName,
                "Damage Recieved Healing Factor",
                0.4f,
                new ConfigDescription("The factor in which Acolyte heals per hit recieved.",
                    new AcceptableValueRange<float>(0f, 100f)
                )
            );
            // The enum entries take a plain description with no range.
            refreshSkillsOnAltLitany = Config.Bind<RefreshSkills>(
                PluginName,
                "Refresh Skills On Alt Litany",
                RefreshSkills.OneStock,
                "When activating Acolyte's Alt Litany, refresh her cooldowns. (Ignores Sacrifice for obvious reasons.)"
            );
            refreshSkillsOnSacrifice = Config.Bind<RefreshSkills>(
                PluginName,
                "Refresh Skills On Sacrifice",
                RefreshSkills.Disabled,
                "When activating Acolyte's Special, refresh her cooldowns. Intended to make her less reliant on her litany form. (Ignores Sacrifice for obvious reasons.)"
            );
            dontTakeRecoveryOnUnswap = Config.Bind<bool>(
                PluginName,
                "Keep Recoverable Health After Unswap",
                false,
                "After unswapping back into Acolyte, keep the Recoverable Health granted."
            );

            // The slider bounds repeat the bound ranges. The 0.001 step lets the 0.065 default be
            // set exactly.
            ModSettingsManager.AddOption(new StepSliderOption(damageDealtHealingFactor,
                new StepSliderConfig
                {
                    min = 0f,
                    max = 20f,
                    increment = 0.001f
                }));
            ModSettingsManager.AddOption(new StepSliderOption(damageRecievedHealingFactor,
                new StepSliderConfig
                {
                    min = 0f,
                    max = 100f,
                    increment = 0.01f
                }));
            // ChoiceOption lists the enum's three values. The checkbox toggles the bool that both
            // restore hooks check.
            ModSettingsManager.AddOption(new ChoiceOption(refreshSkillsOnAltLitany));
            ModSettingsManager.AddOption(new ChoiceOption(refreshSkillsOnSacrifice));
            ModSettingsManager.AddOption(new CheckBoxOption(dontTakeRecoveryOnUnswap));
        }
    }
}
