/*
 * Runs the plug-in outside the game. It calls Awake so the plug-in registers its settings, and
 * prints each one. It then builds one body with 500 health and three skills, and plays the events
 * named on the command line in order. After each event it prints health, the recoverable pool and
 * the skill stocks, so anything the plug-in's hooks change shows in the output.
 */
using System;
using System.Collections.Generic;
using EntityStates.Acolyte.Backpack;
using EntityStates.Acolyte.Weapon;
using RiskOfOptions;
using RoR2;
using RoR2.Items;
using UnityEngine.Networking;

namespace AcolyteHealSettings.Example
{
    // Plays the loader's and the game's part: loads the plug-in and replays the events given.
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Set first because the tests show that with the flag off, leaving the litany or
            // unswapping clears the pool even when keeping it is set.
            NetworkServer.active = true;
            new AcolyteHealSettings().Awake();
            foreach (var option in ModSettingsManager.Options)
                Console.WriteLine($"{option.GetType().Name}: {option.Setting.Key} = {option.Setting.BoxedValue}");

            var health = new HealthComponent { health = 500f };
            var body = new CharacterBody { healthComponent = health };
            // Stocks start at 0, so the refill events show in the printed counts.
            var skills = new SkillLocator { primary = new GenericSkill { maxStock = 1 }, secondary = new GenericSkill { maxStock = 2 }, utility = new GenericSkill { maxStock = 3 } };
            var behaviour = new StealBackHealthBehaviour { body = body };
            var litany = new BackpackActivate { isAuthority = true, characterBody = body, skillLocator = skills };
            var events = new Dictionary<string, Action<float>>
            {
                ["take"] = damage =>
                {
                    // Health is lowered here because the stubbed damage method does not lower it;
                    // the hook then runs with the reduced health.
                    health.health -= damage;
                    behaviour.OnTakeDamageServer(new DamageReport { damageDealt = damage });
                },
                ["deal"] = damage => behaviour.OnDamageDealtServer(new DamageReport { damageDealt = damage }),
                ["litany"] = _ => litany.OnEnter(),
                ["litany-end"] = _ => litany.OnExit(),
                ["sacrifice"] = _ => new Sacrifice { isAuthority = true, skillLocator = skills }.FireOrb(),
                ["unswap"] = _ => new AcolyteBodySwapController { body = body }.UnswapBodyInternal()
            };
            for (int i = 0; i < args.Length; i++)
            {
                string name = args[i];
                // The take and deal events use the next argument as their amount, so "take 200
                // litany" parses 200 and then runs litany; every other event gets 0. An unknown
                // name throws KeyNotFoundException, and a missing amount throws
                // IndexOutOfRangeException.
                events[name](name == "take" || name == "deal" ? float.Parse(args[++i]) : 0f);
                Console.WriteLine($"{name}: health {health.health}, pool {health.NetworkregainableHealth}, stocks {skills.primary.stock}/{skills.secondary.stock}/{skills.utility.stock}");
            }
        }
    }
}
