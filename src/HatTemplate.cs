/// <summary>
/// Data for a hat: only the path of its prefab.
/// </summary>
public class HatTemplate {
	public string prefabPath;
}
