/*
 * Does nothing beyond being replaceable: when a new effect of the same type lands on the same
 * target, this one removes itself and leaves cancelApplication unset, so the newcomer takes its
 * place.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Protect_StoneBased : StatusEffect
{
		public StatusEffect_Protect_StoneBased ()
				: base ()
		{
		}

		public override void Init ()
		{
				base.Init ();
				BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
		}

		public override void Remove ()
		{
				base.Remove ();
				BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
		}

		protected override string IconId ()
		{
				return "iS29";
		}

		void OnStatusEffectAdded (BattleStatusEffectModel model, ref bool cancelApplication)
		{
				if (model.Type != Data.Type) {
						return;
				}
				if (model.Target != Data.Target) {
						return;
				}
				TargetCharacter.RemoveEffect (this);
		}
}
