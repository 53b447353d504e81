/*
 * AI bike built from an AITemplate: the template's prefab gets this component and a player with
 * skin, suit, hat and weapon, then the map registers it. NotifyBeAttacked hands itself, the
 * aggressor and the combo to onBeAttacked listeners.
 */
using System;

public class MotorcycleAI:Motorcycle {
	public static MotorcycleAI Create(GameWorldMap map, AITemplate template){
		MotorcycleAI ai = YHUtils.Instantiate (template.motorcycle.prefabPath, map.transform).AddComponent<MotorcycleAI> ();
		ai.player = Player.Create (ai.transform, template.skin);
		ai.player.suit = template.suit;
		ai.player.hat = template.hat;
		ai.player.SetWeapon (template.weapon, template.weaponLevel);
		map.AddPlayer (ai);
		return ai;
	}

	public MotorcycleHost host;
	public event Action<Motorcycle, Motorcycle, int> onBeAttacked;

	public void NotifyBeAttacked(Motorcycle aggressor, int combo){
		if (onBeAttacked != null)
			onBeAttacked (this, aggressor, combo);
	}
}
