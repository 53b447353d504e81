/// <summary>
/// Settings MotorcycleAI.Create reads to build one AI; weapon level defaults to 1.
/// </summary>
public class AITemplate {
	public MotorcycleTemplate motorcycle;
	public string skin;
	public SuitTemplate suit;
	public HatTemplate hat;
	public WeaponTemplate weapon;
	public int weaponLevel = 1;
}
