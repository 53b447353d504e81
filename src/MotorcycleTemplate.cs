/// <summary>
/// Data for a motorcycle: the prefab path MotorcycleAI.Create instantiates.
/// </summary>
public class MotorcycleTemplate {
	public string prefabPath;
}
