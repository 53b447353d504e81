/// <summary>
/// Fields of one boss attack setting; BossTemplate keeps a list of these, and triggerEffect starts
/// empty.
/// </summary>
public class BossAttributeTemplate {
	public float keepDistance;
	public float generateRocketInterval;
	public string triggerEffect = string.Empty;
	public int attackMinComb;
	public int attackMaxComb;
	public float attackCD;
	public float attackCombInterval;
	public int ATK;
}
