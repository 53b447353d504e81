/*
 * Data for one boss: its type, prefab path, HP, road sizes and a list of attack settings that
 * starts empty.
 */
using System.Collections.Generic;

public class BossTemplate {
	public BossType type;
	public string prefabPath;
	public int maxHP;
	public float halfRoadWidth;
	public float driveHeight;
	public List<BossAttributeTemplate> attributeList = new List<BossAttributeTemplate>();
}
