// Stand-in for the engine, the game and its hook assembly (On): a hooked method runs its hook, else
// the original, which only takes the recoverable pool away where the game lowers it.
using System;
using RoR2;
using Litany = EntityStates.Acolyte.Backpack.BackpackActivate;
using Report = RoR2.DamageReport;
using SacrificeState = EntityStates.Acolyte.Weapon.Sacrifice;
using StealBack = RoR2.Items.StealBackHealthBehaviour;
using SwapController = RoR2.AcolyteBodySwapController;

namespace UnityEngine
{
    public class Object
    {
        // Here only null counts as a missing object.
        public static implicit operator bool(Object exists) => !ReferenceEquals(exists, null);
    }

    public class MonoBehaviour : Object
    {
    }
}

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        /// <summary>
        /// This is a settable field here, whereas in Unity's networking it is a read-only property
        /// that is true while a server runs.
        /// </summary>
        public static bool active;
    }
}

namespace RoR2
{
    public class DamageReport
    {
        public float damageDealt;
    }

    public class CharacterBody
    {
        public HealthComponent healthComponent;
    }

    public class HealthComponent
    {
        public float health;

        public bool alive => health > 0f;

        public float NetworkregainableHealth { get; set; }

        public void GrantRegainableHealthServer(float amount) => NetworkregainableHealth += amount;

        public void RegainHealthServer(float amount)
        {
            float healed = Math.Min(amount, NetworkregainableHealth);
            health += healed;
            NetworkregainableHealth -= healed;
        }
    }

    public class GenericSkill
    {
        public int stock;
        public int maxStock;

        public void AddStocksSimulated(int count) => stock += count;
    }

    public class SkillLocator
    {
        public GenericSkill primary;
        public GenericSkill secondary;
        public GenericSkill utility;
    }

    public class FormController : UnityEngine.MonoBehaviour
    {
        public bool inTransformation;
    }

    public class AcolyteBodySwapController
    {
        public CharacterBody body;

        public void UnswapBodyInternal() =>
            (On.RoR2.AcolyteBodySwapController.UnswapBodyInternal ?? ((orig, self) => orig(self)))(self => self.body.healthComponent.NetworkregainableHealth = 0f, this);
    }
}

namespace RoR2.Items
{
    public class StealBackHealthBehaviour
    {
        public CharacterBody body;
        public FormController formController;

        public void OnDamageDealtServer(DamageReport damageReport) =>
            On.RoR2.Items.StealBackHealthBehaviour.OnDamageDealtServer?.Invoke(delegate { }, this, damageReport);

        public void OnTakeDamageServer(DamageReport damageReport) =>
            On.RoR2.Items.StealBackHealthBehaviour.OnTakeDamageServer?.Invoke(delegate { }, this, damageReport);
    }
}

namespace EntityStates
{
    public class EntityState
    {
        public bool isAuthority;
        public CharacterBody characterBody;
        public SkillLocator skillLocator;
    }
}

namespace EntityStates.Acolyte.Backpack
{
    public class BackpackActivate : EntityState
    {
        public void OnEnter() =>
            On.EntityStates.Acolyte.Backpack.BackpackActivate.OnEnter?.Invoke(delegate { }, this);

        public void OnExit() =>
            (On.EntityStates.Acolyte.Backpack.BackpackActivate.OnExit ?? ((orig, self) => orig(self)))(self => self.characterBody.healthComponent.NetworkregainableHealth = 0f, this);
    }
}

namespace EntityStates.Acolyte.Weapon
{
    public class Sacrifice : EntityState
    {
        public void FireOrb() =>
            On.EntityStates.Acolyte.Weapon.Sacrifice.FireOrb?.Invoke(delegate { }, this);
    }
}

namespace On.RoR2
{
    public static class AcolyteBodySwapController
    {
        public delegate void orig_UnswapBodyInternal(SwapController self);

        /// <summary>
        /// Each hook point is a single static field here, so assigning one replaces any earlier
        /// hook; in the game's hook assembly they are events, and each += adds another hook.
        /// </summary>
        public static Action<orig_UnswapBodyInternal, SwapController> UnswapBodyInternal;
    }
}

namespace On.RoR2.Items
{
    public static class StealBackHealthBehaviour
    {
        public delegate void orig_OnDamageDealtServer(StealBack self, Report damageReport);

        public delegate void orig_OnTakeDamageServer(StealBack self, Report damageReport);

        public static Action<orig_OnDamageDealtServer, StealBack, Report> OnDamageDealtServer;
        public static Action<orig_OnTakeDamageServer, StealBack, Report> OnTakeDamageServer;
    }
}

namespace On.EntityStates.Acolyte.Backpack
{
    public static class BackpackActivate
    {
        public delegate void orig_OnEnter(Litany self);

        public delegate void orig_OnExit(Litany self);

        public static Action<orig_OnEnter, Litany> OnEnter;
        public static Action<orig_OnExit, Litany> OnExit;
    }
}

namespace On.EntityStates.Acolyte.Weapon
{
    public static class Sacrifice
    {
        public delegate void orig_FireOrb(SacrificeState self);

        public static Action<orig_FireOrb, SacrificeState> FireOrb;
    }
}
