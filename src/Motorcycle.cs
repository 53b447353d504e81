/*
 * Base bike component holding HP and a playing flag. BeAttacked lowers HP, clamped at 0, and when
 * a player is set plays a hurt reaction with the bike's velocity, then death and Stop on reaching
 * 0. Attack lets the player strike and passes the combo on to an AI target.
 */
using UnityEngine;

public class Motorcycle:MonoBehaviour {
	public int HP;
	public MotorcycleAttribute attribute = new MotorcycleAttribute ();
	public Player player;
	public int rank;
	public bool isPlaying { get; private set; }

	protected virtual void Awake(){
		// HP is set from maxHP once, on wake.
		HP = attribute.maxHP;
	}

	public virtual void Play(){
		isPlaying = true;
	}

	public virtual void Stop(){
		isPlaying = false;
	}

	public virtual void BeAttacked(int ATK){
		// Hits at 0 HP are ignored, so death runs only once.
		if (HP <= 0) return;
		HP = Mathf.Max (0, HP - ATK);
		if (!player) return;
		Rigidbody rig = GetComponent<Rigidbody> ();
		// Without a Rigidbody the reactions get zero velocity.
		Vector3 velocity = rig ? rig.velocity : Vector3.zero;
		// Integer Random.Range(0, 2) gives 0 or 1, so each variant is equally likely.
		player.Hurt (Random.Range (0, 2) == 0, velocity);
		if (HP == 0) {
			player.ExcuteDeath (velocity);
			Stop ();
		}
	}

	public void Attack(Motorcycle target){
		player.Attack (target, (int combo) => {
			MotorcycleAI ai = target as MotorcycleAI;
			if (ai) ai.NotifyBeAttacked (this, combo);
		});
	}
}
