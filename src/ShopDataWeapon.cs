/// <summary>
/// Pairs a weapon template with a weapon attribute template.
/// </summary>
public class ShopDataWeapon {
	public WeaponTemplate template;
	public WeaponAttributeTemplate attribute;
}
