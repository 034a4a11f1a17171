/*
 * Checks the plug-in against the stubbed game. A static constructor writes a .cfg, runs Awake once
 * and records the registered settings' values. Each test instance then builds a fresh health
 * component, litany state and three skills. The tests set the plug-in's static config entries and
 * call stubbed game methods, which reach the plug-in through its hooks. The entries and hooks are
 * shared across tests, so a value one test sets stays for later tests unless another test resets
 * it.
 */
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using EntityStates.Acolyte.Backpack;
using EntityStates.Acolyte.Weapon;
using RiskOfOptions;
using RiskOfOptions.Options;
using RoR2;
using RoR2.Items;
using UnityEngine.Networking;
using Xunit;
using static AcolyteHealSettings.AcolyteHealSettings;

namespace AcolyteHealSettings.Tests
{
    public class PluginTests
    {
        /// <summary>
        /// Captured once, right after Awake, so later changes to the entries do not alter it; its
        /// order is the order in which options were added.
        /// </summary>
        private static readonly object[] valuesAtLoad;
        private readonly HealthComponent health = new HealthComponent();
        private readonly BackpackActivate litany = new BackpackActivate();
        /// <summary>
        /// Stocks start at 0, 0 and 1 under maxima 1, 2 and 3, so each refresh rule gives a
        /// distinct result: OneStock 1 1 2, AllStocks 1 2 3, none 0 0 1.
        /// </summary>
        private readonly GenericSkill[] skills = { new GenericSkill { maxStock = 1 }, new GenericSkill { maxStock = 2 }, new GenericSkill { stock = 1, maxStock = 3 } };

        static PluginTests()
        {
            // As the loader does, Awake runs once; the .cfg sets the dealt factor out of range.
            Directory.CreateDirectory("BepInEx/config");
            // Written before the plug-in is constructed, because the base constructor reads the
            // file; the section and key must match the Bind call for the 50 to be read.
            File.WriteAllText("BepInEx/config/" + PluginGUID + ".cfg", "[AcolyteHealSettings]\nDamage Dealt Healing Factor = 50");
            new AcolyteHealSettings().Awake();
            valuesAtLoad = ModSettingsManager.Options.Select(option => option.Setting.BoxedValue).ToArray();
        }

        public PluginTests()
        {
            litany.characterBody = new CharacterBody { healthComponent = health };
            litany.skillLocator = new SkillLocator { primary = skills[0], secondary = skills[1], utility = skills[2] };
            // Reset for each test because the flag is static and one test turns it off.
            NetworkServer.active = true;
        }

        [Fact]
        public void LoadingShowsTheSettingsInOrderHeldToTheSlidersRanges()
        {
            // The .cfg's 50 is held to 20; the rest are defaults.
            Assert.Equal(new object[] { 20f, 0.4f, RefreshSkills.OneStock, RefreshSkills.Disabled, false }, valuesAtLoad);
            foreach (var slider in ModSettingsManager.Options.OfType<StepSliderOption>())
            {
                var range = (AcceptableValueRange<float>)slider.Setting.Description.AcceptableValues;
                // The menu range must equal the entry's accepted range, or the slider could offer
                // values that the entry would clamp.
                Assert.Equal((range.MinValue, range.MaxValue), (slider.Config.min, slider.Config.max));
            }
        }

        // 200 taken adds 80 to the pool; a hit dealt heals 0.065 of it, capped by the pool.
        [Theory]
        [InlineData(false, 500f, 0f, 100f, 506.5f, 73.5f)]
        [InlineData(false, 500f, 0f, 2000f, 580f, 0f)]
        [InlineData(true, 500f, 80f, 100f, 500f, 80f)]
        [InlineData(false, 0f, 80f, 100f, 0f, 80f)]
        public void HitsTakenFillThePoolAndHitsDealtHealOutOfItUnlessTransformingOrDead(bool transforming, float healthBefore, float poolBefore, float dealt, float healthAfter, float poolAfter)
        {
            // Set here because the static entry still holds the 20 read at load. In row one, the
            // pool holds 80 and 100 dealt heals 6.5, giving 506.5 health and a pool of 73.5. In
            // row two, 2000 dealt would heal 130, which is capped at the 80 in the pool.
            damageDealtHealingFactor.Value = 0.065f;
            var behaviour = new StealBackHealthBehaviour { body = litany.characterBody, formController = new FormController { inTransformation = transforming } };
            health.health = healthBefore;
            health.NetworkregainableHealth = poolBefore;
            // This call does not lower health, so the dead row stays at 0. In that row and the
            // transforming row the pool stays at 80, which shows that neither the fill nor the
            // heal ran.
            behaviour.OnTakeDamageServer(new DamageReport { damageDealt = 200f });
            behaviour.OnDamageDealtServer(new DamageReport { damageDealt = dealt });
            Assert.Equal((healthAfter, poolAfter), (health.health, health.NetworkregainableHealth));
        }

        [Theory]
        [InlineData(RefreshSkills.OneStock, true, "1 1 2")]
        [InlineData(RefreshSkills.AllStocks, true, "1 2 3")]
        [InlineData(RefreshSkills.Disabled, true, "0 0 1")]
        [InlineData(RefreshSkills.AllStocks, false, "0 0 1")]
        public void AltLitanyRefillsStocksAsSetOnTheAuthority(RefreshSkills setting, bool authority, string stocks)
        {
            refreshSkillsOnAltLitany.Value = setting;
            litany.isAuthority = authority;
            litany.OnEnter();
            Assert.Equal(stocks, string.Join(" ", skills.Select(skill => skill.stock)));
        }

        [Fact]
        public void SacrificeRefillsStocksByItsOwnSetting()
        {
            // The litany's setting differs, so reading it instead would show.
            refreshSkillsOnAltLitany.Value = RefreshSkills.OneStock;
            refreshSkillsOnSacrifice.Value = RefreshSkills.AllStocks;
            // Sacrifice shares the litany's skill locator, so it refills the same three skills.
            new Sacrifice { isAuthority = true, skillLocator = litany.skillLocator }.FireOrb();
            Assert.Equal("1 2 3", string.Join(" ", skills.Select(skill => skill.stock)));
        }

        [Theory]
        [InlineData(true, true, 80f)]
        [InlineData(false, true, 0f)]
        [InlineData(true, false, 0f)]
        public void LeavingTheLitanyAndUnswappingKeepThePoolOnlyWhenSetOnTheServer(bool keep, bool server, float pool)
        {
            dontTakeRecoveryOnUnswap.Value = keep;
            NetworkServer.active = server;
            health.NetworkregainableHealth = 80f;
            // Unless keeping is set and the server is active, the stub's original clears the pool
            // to 0.
            litany.OnExit();
            Assert.Equal(pool, health.NetworkregainableHealth);

            // Refilled because the litany exit may have cleared it; unswapping must then give the
            // same result by itself.
            health.NetworkregainableHealth = 80f;
            new AcolyteBodySwapController { body = litany.characterBody }.UnswapBodyInternal();
            Assert.Equal(pool, health.NetworkregainableHealth);
        }
    }
}
